namespace Prirovio.GemCard
{
    /// <summary>
    /// The variable part of a named command: P1, P2, Le (P3) and the data.
    /// </summary>
    public class APDUParam
    {
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public byte Le { get; set; }
        public byte[] Data { get; set; }

        public APDUParam Clone()
        {
            return new APDUParam { P1 = P1, P2 = P2, Le = Le, Data = (byte[])Data?.Clone() };
        }
    }
}
