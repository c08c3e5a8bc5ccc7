namespace Prirovio.GemCard
{
    /// <summary>
    /// A response APDU: its data and the status word SW1 SW2 (0x9000 on success).
    /// </summary>
    public class APDUResponse
    {
        public byte[] Data { get; }
        public ushort Status { get; }

        /// <summary>
        /// reply ends with the two status bytes; whatever stands before them is the data.
        /// </summary>
        public APDUResponse(byte[] reply, int length)
        {
            Status = (ushort)(reply[length - 2] << 8 | reply[length - 1]);
            if (length > 2)
            {
                Data = new byte[length - 2];
                System.Array.Copy(reply, Data, length - 2);
            }
        }
    }
}
