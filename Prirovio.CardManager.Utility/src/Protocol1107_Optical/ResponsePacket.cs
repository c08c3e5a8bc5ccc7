/*
 * Validates the meter's four-byte reply: ACK byte 6, a status letter, then CR LF. With MustAccept
 * only 'A' passes; otherwise 'A' or 'R' passes, and the result does not say which one arrived, so
 * a caller needing that reads the second byte itself.
 */
using Prirovio.CardManager.Core.Models.PacketModels;


namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// Generic response packet sent from the smart meter to confirm any communication
    /// </summary>
    public class ResponsePacket : MeterPacket
    {
        public const int PacketSize = 4;

        public ResponsePacket(byte[] PacketArray) : base(PacketArray)
        {
        }

        public static bool CheckResponsePacket(byte[] Packet, bool MustAccept)
        {
            if (Packet.Length != PacketSize)
                return false;

            if (Packet[0] != (byte)6)
                return false;

            if (MustAccept)
            {
                if (Packet[1] != (byte)'A')
                    return false;
            }
            else
            {
                if (Packet[1] != (byte)'A' && Packet[1] != (byte)'R')
                    return false;
            }

            if (Packet[2] != (byte)'\r')
                return false;

            if (Packet[3] != (byte)'\n')
                return false;

            return true;
        }
    }
}
