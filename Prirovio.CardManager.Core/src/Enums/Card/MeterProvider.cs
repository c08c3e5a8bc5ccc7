namespace Prirovio.CardManager.Core.Enums.Card
{
    /// <summary>
    /// The request's meterProvider, by name or number; -1 stands for "not given", so no member
    /// takes it.
    /// </summary>
    public enum MeterProvider
    {
        DefaultMeterProvider = 0,
        CcMeterProvider = 1,
        DcrMeterProvider = 2
    }
}
