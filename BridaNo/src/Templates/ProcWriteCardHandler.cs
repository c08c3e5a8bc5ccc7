namespace Templates
{
    /// <summary>
    /// 操作卡的串口回调函数
    /// </summary>
    /// <param name="writeData"></param>
    /// <returns></returns>
    public delegate bool ProcWriteCardHandler(byte[] writeData);
}
