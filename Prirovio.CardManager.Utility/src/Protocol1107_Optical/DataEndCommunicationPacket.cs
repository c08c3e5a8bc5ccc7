/*
 * Builds the type 0 data packet that ends communication with the meter, in two framings.
 * ComposePacket wraps a three-byte block (length, type) with AddDataPacketPrefixAndPostfix, ending
 * in an XOR check byte; ComposePacketbootloder adds the public CRC byte to the block and frames it
 * with the bootloader variant, whose last byte comes from CalculateBCC in its CRC mode.
 */
using System;
using System.Collections.Generic;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the user to abort communication with the smart meter
    /// </summary>
    public class DataEndCommunicationPacket : UserDataPacket
    {
        private const int Type = 0;
        public byte CRC = 0;
        public override byte[] ComposePacket()
        {
            List<byte> data = new List<byte>();

            //2 bytes
            int length = 3;
            // The length counts the whole block, itself included, low byte first: 3 gives 0x03,
            // 0x00.
            data.Add((byte)length);
            data.Add((byte)(length >> 8));

            //1 byte
            data.Add((byte)Type);

            byte[] packet = AddDataPacketPrefixAndPostfix(data.ToArray());
            return packet;
        }

        public  byte[] ComposePacketbootloder()
        {
            List<byte> data = new List<byte>();

            //2 bytes
            int length = 3+1;
            data.Add((byte)length);
            data.Add((byte)(length >> 8));

            //1 byte
            data.Add((byte)Type);
            data.Add((byte)CRC);

            byte[] packet = AddDataPacketPrefixAndPostfixbootloader(data.ToArray());
            return packet;
        }

    }
}
