/*
 * Wraps a data reply from the meter whose data block starts with a two-byte little-endian length
 * and a one-byte reply type. CheckDataReplyWithDataPacket tests a received packet against the
 * reply type that was requested, and GetPacketInnerData then strips that three-byte header to
 * return only the payload.
 */
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Core.Models.PacketModels;
using System.Collections.Generic;
using System.Linq;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the smart meter as a reply to the user request with certain amount of data pointed to by a certain pointer
    /// </summary>
    public class DataReplyWithDataPacket : MeterDataPacket
    {
        public DataReplyWithDataPacket(byte[] PacketArray) : base(PacketArray)
        {
        }

        public byte[] GetPacketInnerData(byte[] PacketArray)
        {
            byte[] DataBlock = MeterDataPacket.GetMeterDataPacketDataBlock(PacketArray);
            List<byte> innerData = DataBlock.ToList();
            // Three removals at index 0 drop the two length bytes and the type byte.
            innerData.RemoveAt(0);
            innerData.RemoveAt(0);
            innerData.RemoveAt(0);
            byte[] InnerData = innerData.ToArray();
            return InnerData;
        }

        public static bool CheckDataReplyWithDataPacket(byte[] PacketContent, UserRequestMeterReplyDataPackets UserRequestMeterReplyDataPacket)
        {
            if (!MeterDataPacket.IsValidMeterDataPacket(PacketContent))
                return false;

            byte[] DataBlock = MeterDataPacket.GetMeterDataPacketDataBlock(PacketContent);

            // The length counts the entire data block, header included: a 10-byte block must carry
            // 0x0A, 0x00.
            int lengthNum = (DataBlock[0]) | (DataBlock[1] << 8);

            if (lengthNum != DataBlock.Length)
                return false;

            if (DataBlock[2] != (byte)UserRequestMeterReplyDataPacket)
                return false;

            return true;
        }
    }
}
