namespace BridaNo
{
    /// <summary>
    /// Error byte reported in a reply frame; 0xFF covers any code not listed.
    /// </summary>
    public enum eLS645ErrorCode : int
    {
        /// <summary>
        /// 运行正常
        /// </summary>
        OK = 0x00,
        /// <summary>
        /// 非法数据标识
        /// </summary>
        InvalidDI = 0x01,
        /// <summary>
        /// 数据长度错误
        /// </summary>
        DataLengthError = 0x02,
        /// <summary>
        /// 非法加密方式 通讯帧数据域
        /// </summary>
        InvalidEncryptMode = 0x03,
        /// <summary>
        /// 非法加密方式 挂阀帧数据域
        /// </summary>
        InvalidCRC = 0x10,
        /// <summary>
        /// invalid event record
        /// </summary>
        InvalidEventRecord = 0x11,
        /// <summary>
        /// invalid timing command
        /// </summary>
        InvalidTimingCommand = 0x12,
        /// <summary>
        /// These two members share 0x13, so a received 0x13 cannot tell them apart and ToString may
        /// give either name.
        /// </summary>
        InvalidRandNumber = 0x13,
        UnmatchedRandNumber = 0x13,
        UnknownError=0xFF
    }
}
