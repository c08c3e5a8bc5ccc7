namespace BridaNo
{
    /// <summary>
    /// 只读RO 只写WO 读写RW
    /// </summary>
    public enum eReadWriteMode
    {
        /// <summary>
        /// Access allowed on a data item; RW allows both.
        /// </summary>
        ReadOnly = 0,
        WriteOnly = 1,
        RW = 2,
    }
}
