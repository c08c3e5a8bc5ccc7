namespace BridaNo
{
    /// <summary>
    /// 水表阀门操作类型
    /// </summary>
    public enum eMeterValveOperateType
    {
        /// <summary>
        /// 关阀
        /// </summary>
        CloseValve,
        /// <summary>
        /// 开阀
        /// </summary>
        OpenValve,
    }
}
