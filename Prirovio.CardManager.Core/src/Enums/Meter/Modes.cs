namespace Prirovio.CardManager.Core.Enums.Meter
{
    /// <summary>
    /// The mode digit of the option select. Mode 0 answers with the new data list packet, as
    /// Optical_1107.Test asks for it; ReadOnly gets the data readout.
    /// </summary>
    public enum Modes
    {
        ReadWrite = 0,
        ReadOnly = 1,
        WriteRestricted = 2
    }
}
