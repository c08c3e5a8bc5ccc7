/*
 * Builds meter packets byte by byte and checks how the infrastructure validates and decodes them.
 * Frame wraps a data block in the STX, trailer and BCC layout that both MeterDataPacket and
 * DataNewDataListPacket expect. NewDataList fills a new data list block whose multi-byte fields
 * follow the byte-order flag in block[3]. The last test checks GeneralUtility's block numbering
 * for small and large Mifare sectors.
 */
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Core.Models.PacketModels;
using Prirovio.CardManager.Infrastructure;
using System.Linq;
using Xunit;

namespace Prirovio.Tests
{
    public class CoreInfrastructureTests
    {
        /// <summary>STX, block, '!', CR, LF, ETX, then the BCC over everything after STX.</summary>
        internal static byte[] Frame(byte[] block)
        {
            var packet = new[] { (byte)2 }.Concat(block).Concat(new byte[] { (byte)'!', 13, 10, 3 }).ToList();
            // The BCC is the XOR of every byte after STX, trailer included, masked to 7 bits. For
            // the block 05 00 09 41 42, the XOR is 0x2A, so the packet ends in 2A.
            packet.Add((byte)(packet.Skip(1).Aggregate(0, (bcc, b) => bcc ^ b) & 0x7f));
            return packet.ToArray();
        }

        /// <summary>A 53-byte new data list packet: length 47 (LE), type 30, then the fields.</summary>
        private static byte[] NewDataList(byte endian)
        {
            // block[0] gives the block length, 47, and block[2] its type, 30.
            var block = new byte[47];
            block[0] = 47; block[2] = 30;
            block[3] = endian;
            block[4] = 30; block[5] = 14; block[6] = 9; block[7] = 11; block[8] = 26;   // 14:30, 9.11.(20)26
            "1.265\0".Select(c => (byte)c).ToArray().CopyTo(block, 9);
            block[23] = 0x30; block[24] = 0x01;                                         // metering bits 12-13: 3 channels, bit 0: ABU
            block[26] = 0x10;                                                           // control bit 20: enclosure cover open
            block[36] = 5;                                                              // state records
            if (endian == 0) { block[37] = 0x01; block[38] = 0x02; }                    // 258 events, big endian
            else { block[37] = 0x02; block[38] = 0x01; }                                // 258 events, little endian
            block[39] = 7;                                                              // money transactions
            block[42] = 3;                                                              // configuration records
            return Frame(block);
        }

        [Theory]
        [InlineData(0, EndianTypes.BigEndian)]
        [InlineData(1, EndianTypes.LittleEndian)]
        public void NewDataListPacketDecodesFieldsInThePacketsByteOrder(byte endian, EndianTypes expected)
        {
            byte[] packet = NewDataList(endian);
            // 53 = 1 STX + 47 block + 4 trailer + 1 BCC.
            Assert.Equal(53, packet.Length);
            Assert.True(DataNewDataListPacket.CheckDataNewDataListPacket(packet));

            var decoded = new DataNewDataListPacket(packet);

            Assert.Equal(expected, decoded.EndianType);
            Assert.Equal((14, 30, 9, 11, 26), (decoded.Hour, decoded.Minute, decoded.Day, decoded.Month, decoded.Year));
            Assert.Equal("1.265", decoded.FirmwareVersion);
            Assert.True(decoded.IsNewFirmware);
            Assert.Equal(MeterModelCode.ABU, decoded.MeterType);
            Assert.Equal((3, true), (decoded.MTR_NUM_OF_CH, decoded.CTRL_ENCLOSURE_COVER_OPEN));
            Assert.Equal(34, decoded.MaxProfileRecordsPerPacket);
            Assert.Equal(5, decoded.BphRecords);
            // 258 is 0x0102: read big-endian from 01 02, or little-endian from 02 01. Getting 258
            // in both cases shows the decoder follows block[3].
            Assert.Equal(258, decoded.EventRecords);
            Assert.Equal(7, decoded.MoneyTransactionRecords);
            Assert.Equal(3, decoded.ConfigureMeterRecords);
        }

        [Fact]
        public void NewDataListPacketOfAnotherTypeIsRefused()
        {
            byte[] block = new byte[47];
            // The same layout with type 31, which the check must refuse.
            block[0] = 47; block[2] = 31;
            Assert.False(DataNewDataListPacket.CheckDataNewDataListPacket(Frame(block)));
        }

        [Fact]
        public void MeterDataPacketChecksTrailerAndBcc()
        {
            byte[] packet = Frame(new byte[] { 5, 0, 9, 0x41, 0x42 });
            Assert.True(MeterDataPacket.IsValidMeterDataPacket(packet));
            // The data block returned is the bytes between STX and the '!' of the trailer.
            Assert.Equal(new byte[] { 5, 0, 9, 0x41, 0x42 }, MeterDataPacket.GetMeterDataPacketDataBlock(packet));

            byte[] wrongBcc = (byte[])packet.Clone();
            // Flipping the low bit of the BCC is enough for the packet to be refused.
            wrongBcc[wrongBcc.Length - 1] ^= 1;
            Assert.False(MeterDataPacket.IsValidMeterDataPacket(wrongBcc));

            byte[] wrongTrailer = (byte[])packet.Clone();
            // Length − 5 is the '!' at the start of the trailer (! CR LF ETX BCC).
            wrongTrailer[wrongTrailer.Length - 5] = (byte)'?';
            Assert.False(MeterDataPacket.IsValidMeterDataPacket(wrongTrailer));
        }

        [Fact]
        public void SectorBlocksNumberSmallAndLargeSectors()
        {
            // Sector 1 of the small sectors is blocks 4 to 7, returned as two-digit hex strings.
            Assert.Equal(new[] { "04", "05", "06", "07" }, GeneralUtility.GetSectorBlocks(1).Cast<string>());
            // Sectors from 32 up have 16 blocks: 32 × 4 + 7 × 16 = 240, so sector 39 starts at
            // block F0.
            Assert.Equal(Enumerable.Range(0xF0, 16).Select(b => b.ToString("X2")), GeneralUtility.GetSectorBlocks(39).Cast<string>());
            // HexToDecimal("F0") gives 240, confirming the strings are hex.
            Assert.Equal(0xF0, GeneralUtility.HexToDecimal((string)GeneralUtility.GetSectorBlocks(39)[0]));
        }
    }
}
