/*
 * Each test fills a simulated card device with entries (reader name, ATR, memory or named files),
 * asks the card manager for a reader through Detect, and checks the reader's class and type before
 * driving its read, write, PIN and format calls. Results are checked both against what the reader
 * returns and against what the device holds afterwards, read back with Device.Read. Each device
 * lives inside a using block, so every test disposes it at the end. Where Connect is called, it
 * comes before the card operations, and Disconnect ends them.
 */
using Prirovio.CardManager.CardReaders;
using Prirovio.CardManager.CardReaders.Receiver;
using Prirovio.CardManager.CardReaders.Receiver.OmniKeySmartReader;
using Prirovio.CardManager.CardReaders.Receiver.SmartReaders;
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Models;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Xunit;

namespace Prirovio.Tests
{
    public class CardReadersTests
    {
        /// <summary>The reader for the card in the reader, as the card manager gets it.</summary>
        private static ICardReader Detect(string readersSupportedList = "1111")
        {
            // The default "1111" gives a reader for each test's card; with "0111" the OMNIKEY
            // Mifare card in NoCardOrNoSupportedReaderGivesNull gives null.
            return new CardReaderProvider { _readersSupportedList = readersSupportedList }.GetCardReaderInstance();
        }

        /// <summary>A card in the PC/SC reader (stubs/native/winscard.c).</summary>
        internal static Device PcscCard(string readerName, string atr, byte[] memory)
        {
            var device = new Device();
            device.Write("reader", readerName);
            device.Write("atr", atr);
            device.Write("memory", memory);
            return device;
        }

        /// <summary>A Mifare 1K card: serial A1B2C3D4 in block 0, transport keys, data block b ends with byte b.</summary>
        internal static Device MifareCard(string readerName)
        {
            var memory = new byte[1024];
            for (int block = 0; block < 64; block++)
                (block % 4 == 3 ? new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x07, 0x80, 0x69, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF } : new byte[15].Concat(new[] { (byte)block }).ToArray()).CopyTo(memory, block * 16);
            // Overwrites only the first five bytes of block 0, so its last byte keeps the block
            // number 0. The first nine bytes then read A1B2C3D40400000000.
            new byte[] { 0xA1, 0xB2, 0xC3, 0xD4, 0x04 }.CopyTo(memory, 0);
            return PcscCard(readerName, "3B 8F 80 01 80 4F 0C A0 00 00 03 06 03 00 01 00 00 00 00 6A", memory);
        }

        [Theory]
        [InlineData("OMNIKEY CardMan 3x21 0", CardReaderType.OmniKey3x21)]
        [InlineData("Identiv uTrust 2700 R Smart Card Reader 0", CardReaderType.Identiv_uTrust_2700)]
        public void MifareCardGivesBaseCardsReader(string readerName, CardReaderType readerType)
        {
            using (var device = MifareCard(readerName))
            {
                var reader = Assert.IsType<BaseCardsReader>(Detect());
                Assert.Equal((readerType, CardConnectionType.Contactless), (reader.CardReaderType, reader.CardConnectionType));
                reader.Connect();

                Assert.Equal("A1B2C3D40400000000", reader.GetRFIDUniqueIDFrame().Substring(0, 18));
                var data = reader.Read(1024);
                Assert.Equal(1024, data.Length);
                // Block 4's last byte is at 64 + 15 = 79 and block 5's at 95, so the reader
                // returns memory in card order.
                Assert.Equal(new byte[] { 4, 5 }, new[] { data[64 + 15], data[64 + 31] });   // sector 1, blocks 4 and 5
                Assert.False(reader.IsNewCard(out _));

                var image = device.Read("memory").Take(128).ToArray();   // sectors 0 and 1 with their trailers
                // Block 0 is skipped by starting at 16. Within each 64-byte sector only offsets
                // below 48 change, so both trailers keep their keys; e.g. byte 20 becomes 21 while
                // byte 50 stays FF.
                for (int i = 16; i < 128; i++)
                    image[i] = i % 64 < 48 ? (byte)(i + 1) : image[i];
                Assert.True(reader.Write(image));
                // Only bytes 16 to 127 are compared, the written data blocks and the unchanged
                // trailers.
                Assert.Equal(image.Skip(16), device.Read("memory").Skip(16).Take(112));

                Assert.True(reader.FormatCard(1));
                Assert.True(reader.IsNewCard(out _));
                // Block 6 (bytes 96 to 111) held 97 to 112 after the write and must read as zeros
                // after FormatCard(1).
                Assert.Equal(new byte[16], device.Read("memory").Skip(6 * 16).Take(16));
                reader.Disconnect();
            }
        }

        [Theory]
        [InlineData("Circle CIR315 Dual 0", typeof(CircleSmartReader), CardReaderType.Circle_CIR315Dual)]
        [InlineData("Identiv SCR3311 Smart Card Reader 0", typeof(VeldevexSmartReader), CardReaderType.VELDEVEX_SCR3311)]
        [InlineData("OMNIKEY CardMan 3x21 0", typeof(OmniKeySmartReader), CardReaderType.OEM_3321)]
        public void MemoryCardGivesSmartReader(string readerName, Type readerClass, CardReaderType readerType)
        {
            var memory = new byte[1024];
            // 0x3FD is 1021, so these are the last three bytes of the 1024.
            new byte[] { 0xFF, 0x12, 0x34 }.CopyTo(memory, 0x3FD);   // error counter, PIN
            using (var device = PcscCard(readerName, "3B 04 92 23 10 91", memory))
            {
                var reader = Detect();
                Assert.IsType(readerClass, reader);
                Assert.Equal(readerType, reader.CardReaderType);
                reader.Connect();

                Assert.False(reader.PresentPin("FFFF"));
                Assert.True(reader.PresentPin("1234"));
                // The Circle reader takes the key in a different text form from the other two
                // readers.
                reader.SetCardKey(reader is CircleSmartReader ? "EjQ=|EjQ=" : "1234|1234");
                // Values run 1 to 100 and repeat: byte 0 is 1, byte 99 is 100, byte 100 is 1
                // again.
                var buffer = Enumerable.Range(0, 1024).Select(i => (byte)(i % 100 + 1)).ToArray();
                Assert.True(reader.Write(buffer));
                var card = device.Read("memory");
                // Only bytes 4–5, 8–20 and 27–1018 are compared; bytes 0–3, 6–7 and 21–26 are left
                // unchecked.
                Assert.Equal(buffer.Skip(4).Take(2).Concat(buffer.Skip(8).Take(13)), card.Skip(4).Take(2).Concat(card.Skip(8).Take(13)));
                Assert.Equal(buffer.Skip(27).Take(992), card.Skip(27).Take(992));
                // 1021 bytes stops just before the error counter and PIN at 0x3FD.
                Assert.Equal(card.Take(1021), reader.Read(1024).Take(1021));
                reader.Disconnect();
            }
        }

        [Fact]
        public void DesfireCardGivesDualInterfaceCardReader()
        {
            using (var device = PcscCard("Virtual PC/SC Reader 0", "3B 81 80 01 80 80", new byte[4096]))
            {
                device.Write("files", "3040\n");
                var reader = Detect();
                Assert.Equal("DualInterfaceCardReader", reader.GetType().Name);

                var data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
                // This write and the read below come before Connect is called.
                Assert.True(reader.Write(data));
                Assert.Equal(data, device.Read("memory").Take(300));
                Assert.Equal(data, reader.Read(300));

                reader.Connect();
                // The record goes in under the key "1", and a result of 0 means success here.
                Assert.Equal(0, reader.Write((byte)33, 1, new Hashtable { ["1"] = "00112233445566778899AABBCCDDEEFF" }));
                Assert.Equal("00112233445566778899AABBCCDDEEFF", reader.Read((byte)33)["1"].ToString());   // offset 2048 + 256 + 16
                // The 17th frame passes the end of the file; the next write starts at 0 again.
                Assert.ThrowsAny<Exception>(() => reader.Write(Enumerable.Repeat(new ByteBuffer(new byte[255]), 17), true));
                // The failed write above: 16 frames of 255 bytes end at 4080, but the 17th would
                // run to 4335, past the 4096-byte memory. Here 150 bytes turn into 300 hex
                // characters.
                var hex = string.Concat(data.Take(150).Select(b => b.ToString("X2")));   // frames of hex text: 150 bytes, then 1
                reader.Write(new[] { new ByteBuffer(Encoding.ASCII.GetBytes(hex)), new ByteBuffer(Encoding.ASCII.GetBytes("FE")) }, false);
                // With false, each frame is hex text decoded to bytes and written after the
                // previous one from offset 0: 150 bytes at 0 to 149, then FE at 150. Byte 151 must
                // read 0.
                Assert.Equal(data.Take(150).Concat(new byte[] { 0xFE, 0 }), device.Read("memory").Take(152));
            }
        }

        /// <summary>A card in the Decard reader (stubs/native/decard.h) with its vendor identifier.</summary>
        internal static Device DecardCard(byte vendor)
        {
            var device = new Device();
            device.Write("dcrf", "");
            device.Write("uid", "A1B2C3D4");
            device.Write("atr", "3B 80 80 01 01");
            device.Write("45475948435757", "");
            // The vendor identifier is the first of four bytes in entry "5741".
            device.Write("5741", new byte[] { vendor, 0, 0, 0 });
            device.Write("315041592E5359532E4444463031", "");
            // A 600-byte file, EF01, that receives the written data.
            device.Write("EF01", new byte[600]);
            return device;
        }

        [Theory]
        [InlineData(10)]   // own V5 card: the raw water data
        [InlineData(12)]   // vendor 12's V7 card, through its templates: the check sum read
        public void DecardCardGivesDCRFReader(byte vendor)
        {
            using (var device = DecardCard(vendor))
            {
                var reader = Assert.IsType<DCRFReader>(Detect());
                Assert.Equal((CardReaderType.DCR_100F, CardConnectionType.Contactless), (reader.CardReaderType, reader.CardConnectionType));

                var data = Enumerable.Range(1, 300).Select(i => (byte)i).ToArray();
                // Low byte first: 44 + 1 × 256 = 300.
                data[0] = 44; data[1] = 1;   // the vendor data's length, 300
                Assert.True(reader.Write(data, "1", null));
                Assert.Equal(data, device.Read("EF01").Take(300));
                // Only the first 20 bytes of what Read(1) returns are compared.
                Assert.Equal(data.Take(20), reader.Read(1).Take(20));
            }
        }

        [Fact]
        public void NoCardOrNoSupportedReaderGivesNull()
        {
            using (var device = MifareCard("OMNIKEY CardMan 3x21 0"))
            {
                Assert.Null(Detect("0111"));
                // Removing the atr entry from the device folder leaves the reader with no card.
                System.IO.File.Delete(System.IO.Path.Combine(device.Folder, "atr"));
                Assert.Null(Detect());
                // A dcrf entry alone, without the uid, atr and files that DecardCard adds, still
                // gives no reader.
                device.Write("dcrf", "");
                Assert.Null(Detect());
            }
        }
    }
}
