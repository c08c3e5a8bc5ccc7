using System.Collections.Generic;
using System.Linq;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This is the base class for all data packets that is sent from the user to the meter
    /// </summary>
    public abstract class UserDataPacket : UserPacket
    {
        /// <summary>
        /// This methods adds the prefix and postfix to any data packet that the user sends to the meter.
        /// You must add the data sent to the meter only
        /// </summary>
        /// <param name="DataBlock">(MSB First)</param>
        /// <returns></returns>
        public static byte[] AddDataPacketPrefixAndPostfix(byte[] DataBlock)
        {
            // Layout: STX, the data block, '!', CR, LF, ETX, then one BCC byte. Callers pass only
            // the block, starting with its own two-byte length.
            List<byte> blockList = DataBlock.ToList();

            blockList.Insert(0, (byte)0x02);
            blockList.Add((byte)0x21);
            blockList.Add((byte)'\r');
            blockList.Add((byte)'\n');
            blockList.Add((byte)0x03);

            byte bcc = 0;
            // The XOR starts at index 1, so the leading STX (0x02) is left out of the BCC while
            // everything after it, ETX included, is covered.
            for (int i = 1; i < blockList.Count; i++)
                bcc ^= blockList[i];
            // Bit 7 is cleared, so the BCC is always in 0x00–0x7F.
            bcc = (byte)(bcc & 0x7f);

            blockList.Add(bcc);

            byte[] dataPacket = blockList.ToArray();

            return dataPacket;
        }

        /// <summary>
        /// Same framing as AddDataPacketPrefixAndPostfix, but the last byte comes from CalculateBCC
        /// in "CRC" mode instead of the masked XOR.
        /// </summary>
        public static byte[] AddDataPacketPrefixAndPostfixbootloader(byte[] DataBlock)
        {
            List<byte> blockList = DataBlock.ToList();

            blockList.Insert(0, (byte)0x02);
            blockList.Add((byte)0x21);
            blockList.Add((byte)'\r');
            blockList.Add((byte)'\n');
            blockList.Add((byte)0x03);

            byte bcc = 0;
            for (int i = 1; i < blockList.Count; i++)
                bcc ^= blockList[i];
            bcc = (byte)(bcc & 0x7f);

            // The CRC runs over the framed packet from index 1 on, so it also skips STX and covers
            // ETX.
            blockList.Add(UserDataPacket.CalculateBCC(blockList.ToArray(), "CRC"));

            byte[] dataPacket = blockList.ToArray();

            return dataPacket;
        }
        /// <summary>
        /// This methods is used to calculate the BCC either as a checksum or as a CRC
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static byte CalculateBCC(byte[] Data, string type)
        {
            // Any type string other than "checksum" or "CRC" returns 0.
            byte bcc = 0;
            try
            {
                // An 8-bit CRC with generator 0x131. Since POLYNOM is 8, MASK is 0x80 and the
                // input shift (POLYNOM - 8) is zero.
                byte POLYNOM = 8;
                short GENERATOR = 0x0131;
                byte MASK = (byte)(1 << (POLYNOM - 1));
                ushort len = (ushort)Data.Length;

                switch (type)
                {
                    case "checksum":
                        // The checksum form XORs every byte from index 0 and does not mask bit 7,
                        // unlike the framing helper.
                        for (ushort i = 0; i < len; i++)
                            bcc = (byte)((byte)((byte)bcc) ^ Data[i]);
                        return (byte)bcc;

                    case "CRC":
                        //for crc
                        for (int j = 1; j < len; j++)
                        {
                            bcc ^= (byte)(Data[j] << (POLYNOM - 8));

                            for (int k = POLYNOM; k > 0; k--)
                            {
                                if ((bcc & MASK) > 0)
                                    bcc = (byte)((bcc << 1) ^ GENERATOR);
                                else
                                    bcc = (byte)(bcc << 1);
                            }
                        }
                        return (byte)bcc;
                }
            }
            catch (System.Exception)
            {
            }
            return bcc;
        }
    }
}
