namespace BridaNo
{
    /// <summary>
    /// Direction for a DES operation; zero means decrypt.
    /// </summary>
    public enum eDESOperateType:int
    {
        /// <summary>
        /// 解密
        /// </summary>
        Decryption = 0x00,
        /// <summary>
        /// 加密
        /// </summary>
        Encryption = 0x01
    }
}
