namespace Prirovio.CardManager.Utility.Models
{
    /// <summary>
    /// The request's cardBuffer.meterProtocol: the meter protocols whose card buffers the write
    /// jobs accept, numbered from 1.
    /// </summary>
    public enum MeterProtocolType
    {
        X = 1,
        XBackup,
        _101Discount,
        _102Discount,
        _QNF,
        _P3,
        _3G
    }
}
