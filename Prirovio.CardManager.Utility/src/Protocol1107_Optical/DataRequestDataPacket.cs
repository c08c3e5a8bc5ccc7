/*
 * Builds the user's request for meter data of a given reply type. The five log types carry a
 * pointer, an index and a count, after the type; every other type sends only length and type. The
 * block is then framed by AddDataPacketPrefixAndPostfix.
 */
using Prirovio.CardManager.Core.Enums.Meter;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the user to request a certain amount of data with certain pointer
    /// </summary>
    public class DataRequestDataPacket : UserDataPacket
    {
        private int index;
        private int count;
        private EndianTypes endianType;
        private UserRequestMeterReplyDataPackets requestReplyWithDataPacket;

        public DataRequestDataPacket(UserRequestMeterReplyDataPackets RequestReplyWithDataPacket, EndianTypes EndianType, int index, int count)
        {
            this.index = index;
            this.count = count;
            this.endianType = EndianType;
            this.requestReplyWithDataPacket = RequestReplyWithDataPacket;
        }
        
        /// <summary>
        /// Leaves index and count at 0, so a log type built this way asks with both set to zero.
        /// </summary>
        public  DataRequestDataPacket(UserRequestMeterReplyDataPackets RequestReplyWithDataPacket, EndianTypes EndianType)
        {
            this.endianType = EndianType;
            this.requestReplyWithDataPacket = RequestReplyWithDataPacket;
        }
        /// <summary>
        /// This methods overrides the base class method
        /// </summary>
        /// <returns></returns>
        public override byte[] ComposePacket()
        {
            // Seven bytes are length 2, type 1, index 2 and count 2; without a pointer only length
            // and type remain.
            ushort withPointerLength = 2 + 1 + 2 + 2;
            ushort withoutPointerLength = 2 + 1;

            byte[] array;

            if (requestReplyWithDataPacket == UserRequestMeterReplyDataPackets.ProfitedUnitsLog || requestReplyWithDataPacket == UserRequestMeterReplyDataPackets.BalanceUpdateLog
                || requestReplyWithDataPacket == UserRequestMeterReplyDataPackets.TokenEntryLog || requestReplyWithDataPacket == UserRequestMeterReplyDataPackets.DailyConsumptionLog || requestReplyWithDataPacket == UserRequestMeterReplyDataPackets.SignificantMeterEventLog)
            {

                array = new byte[withPointerLength];

            }
            else
            {
                array = new byte[withoutPointerLength];
            }

            //2 bytes
            array[0] = (byte)array.Length;
            array[1] = (byte)(array.Length >> 8);

            //1 byte
            array[2] = (byte)requestReplyWithDataPacket;

            // Testing the block length keeps this step in line with the type test above. Only the
            // low 16 bits of index and count are sent, in the meter's byte order, while the length
            // stays low byte first; index 0x0102 gives 0x02, 0x01 at bytes 3 and 4 for little
            // endian and 0x01, 0x02 for big endian.
            if (array.Length == withPointerLength)
            {
                //2 bytes
                array[endianType == EndianTypes.LittleEndian ? 3 : 4] = (byte)index;
                array[endianType == EndianTypes.LittleEndian ? 4 : 3] = (byte)(index >> 8);

                //2 bytes
                array[endianType == EndianTypes.LittleEndian ? 5 : 6] = (byte)count;
                array[endianType == EndianTypes.LittleEndian ? 6 : 5] = (byte)(count >> 8);
            }

            byte[] packet = AddDataPacketPrefixAndPostfix(array);
            return packet;
        }
        
    }
}
