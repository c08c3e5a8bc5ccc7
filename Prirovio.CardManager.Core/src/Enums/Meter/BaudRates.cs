namespace Prirovio.CardManager.Core.Enums.Meter
{
    /// <summary>
    /// The IEC 62056-21 baud rate digit: the value is the digit the meter announces and the
    /// probe acknowledges, the name "br" followed by the baud rate.
    /// </summary>
    public enum BaudRates
    {
        br300 = 0,
        br600 = 1,
        br1200 = 2,
        br2400 = 3,
        br4800 = 4,
        br9600 = 5,
        br19200 = 6
    }
}
