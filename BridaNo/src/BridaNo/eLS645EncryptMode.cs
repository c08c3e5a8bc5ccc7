namespace BridaNo
{
    /// <summary>
    /// Selects how the data area of a frame is encrypted or encoded; None sends it as is.
    /// </summary>
    public enum eLS645EncryptMode : int
    {
        None = 0x00, //不需要加密
        /// <summary>
        /// 10进制STS域值
        /// </summary>
        STS = 0x01,//明文密字
        /// <summary>
        /// 10进制STS设置参数
        /// </summary>
        MelvoroSetParam = 0x02, //设置参数
        /// <summary>
        /// 10进制密钥 HEXSTRING
        /// HEX 反转序列
        /// </summary>   
        SolidResetMeterKey=0x03
    }
}
