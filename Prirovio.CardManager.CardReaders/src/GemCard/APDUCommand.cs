namespace Prirovio.GemCard
{
    /// <summary>
    /// One command APDU. Le is the P3 byte: with Data it is sent as Lc = Data.Length, without Data
    /// as Le.
    /// </summary>
    public class APDUCommand
    {
        public byte Class { get; set; }
        public byte Ins { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }
        public byte Le { get; set; }
        public byte[] Data { get; set; }

        public byte[] ToBytes()
        {
            bool hasData = Data != null && Data.Length > 0;
            byte[] apdu = new byte[5 + (hasData ? Data.Length : 0)];
            apdu[0] = Class; apdu[1] = Ins; apdu[2] = P1; apdu[3] = P2;
            apdu[4] = hasData ? (byte)Data.Length : Le;
            if (hasData)
                Data.CopyTo(apdu, 5);
            return apdu;
        }
    }
}
