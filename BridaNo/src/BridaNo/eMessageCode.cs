namespace BridaNo
{
    /// <summary>
    /// Driver result; zero means success and non-zero values name a rejected read or write.
    /// </summary>
    public enum eMessageCode:int
    {
        SUCCESS=0x00,
        //驱动运行错误代码
        /// <summary>
        /// 非法读取
        /// </summary>
        INVALIED_READ=0x01,
        /// <summary>
        /// 非法写入
        /// </summary>
        INVALIED_WRITE=0x02, 
    }
}
