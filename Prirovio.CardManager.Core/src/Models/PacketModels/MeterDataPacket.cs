namespace Prirovio.CardManager.Core.Models.PacketModels
{
    /// <summary>
    /// A meter data packet: STX, data block, '!', CR, LF, ETX, BCC, where the BCC is the XOR of
    /// every byte after STX up to and including ETX, with bit 7 cleared.
    /// </summary>
    public class MeterDataPacket : MeterPacket
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const int FrameLength = 6;

        public MeterDataPacket(byte[] PacketArray) : base(PacketArray)
        {
        }

        public static bool IsValidMeterDataPacket(byte[] Packet)
        {
            if (Packet == null || Packet.Length <= FrameLength)
                return false;

            int length = Packet.Length;
            if (Packet[0] != STX || Packet[length - 5] != (byte)'!' || Packet[length - 4] != (byte)'\r'
                || Packet[length - 3] != (byte)'\n' || Packet[length - 2] != ETX)
                return false;

            byte bcc = 0;
            for (int i = 1; i < length - 1; i++)
                bcc ^= Packet[i];

            return (bcc & 0x7f) == Packet[length - 1];
        }

        /// <summary>
        /// The bytes between STX and the '!' of the trailer.
        /// </summary>
        public static byte[] GetMeterDataPacketDataBlock(byte[] Packet)
        {
            byte[] block = new byte[Packet.Length - FrameLength];
            System.Array.Copy(Packet, 1, block, 0, block.Length);
            return block;
        }
    }
}
