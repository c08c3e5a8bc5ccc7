/*
 * Tests the card-reader classes through BaseReader against a card described by files in a Device
 * folder. The "reader" file makes a PC/SC reader appear, "atr" puts a card in it, and "memory"
 * holds the card content that writes change. Each test connects exclusively, reads or writes,
 * checks both the reader's answer and the memory file, then disconnects. Other tests cover reader
 * listing and the results returned when no card is present.
 */
using Prirovio.Veldevex.VeldevexReaders;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Prirovio.Tests
{
    public class VeldevexReadersTests
    {
        private const string ReaderName = "Virtual PC/SC Reader 0";

        /// <summary>A Mifare card of 64 (1K) or 256 (4K) blocks: transport keys (FF..FF) in every fourth block, data block b ends with byte b.</summary>
        private static Device MifareCard(int blocks = 64)
        {
            var device = new Device();
            device.Write("reader", ReaderName);
            device.Write("atr", "3B 8F 80 01 80 4F 0C A0 00 00 03 06 03 00 01 00 00 00 00 6A");
            var memory = new byte[blocks * 16];
            for (int block = 0; block < blocks; block++)
            {
                // Blocks 3, 7, 11 and so on get the trailer bytes; every other block holds 15 zero
                // bytes and then its own number, so block 8 reads as thirty zeros followed by
                // "08".
                var content = block % 4 == 3
                    ? new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x07, 0x80, 0x69, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }
                    : new byte[15].Concat(new[] { (byte)block }).ToArray();
                content.CopyTo(memory, block * 16);
            }
            device.Write("memory", memory);
            return device;
        }

        [Theory]
        [InlineData(typeof(OmniKeyReader))]
        [InlineData(typeof(VeldevexReader))]
        [InlineData(typeof(CircleReader))]
        public void ReaderReadsASectorAndWritesABlock(Type readerType)
        {
            using (var device = MifareCard())
            {
                // Each reader type is built with the single int argument 0, the same one the
                // direct constructors below use.
                var reader = (BaseReader)Activator.CreateInstance(readerType, 0);
                Assert.True(reader.ConnectExclusive());

                // Sector 2 covers blocks 8 to 11, and the result is keyed by position inside the
                // sector, so "0" is block 8 and "2" is block 10.
                var sector = reader.ReadSector(2);
                Assert.Equal(new string('0', 30) + "08", sector["0"]);
                Assert.Equal(new string('0', 30) + "0A", sector["2"]);

                // Absolute block 9 is position "1" of sector 2; its second byte lands at memory
                // offset 9*16+1 = 145.
                Assert.True(reader.WriteBlock(2, 9, "00112233445566778899AABBCCDDEEFF"));
                Assert.Equal("00112233445566778899AABBCCDDEEFF", reader.ReadSector(2)["1"]);
                Assert.Equal(0x11, device.Read("memory")[9 * 16 + 1]);
                Assert.True(reader.Disconnect());
            }
            using (MifareCard(256))
            {
                var reader = (BaseReader)Activator.CreateInstance(readerType, 0);
                Assert.True(reader.ConnectExclusive());
                // On a 256-block card, sectors 0 to 31 take four blocks each (128 blocks) and the
                // later sectors take sixteen, so sector 33 starts at 128+16 = 144 = 0x90.
                Assert.Equal(new string('0', 30) + "90", reader.ReadSector(33)["0"]);   // block 144, the first of sector 33
                Assert.True(reader.Disconnect());
            }
        }

        [Fact]
        public void CircleReaderReadsAndWritesAMemoryCard()
        {
            using (var device = new Device())
            {
                device.Write("reader", ReaderName);
                device.Write("atr", "3B 04 92 23 10 91");
                // Bytes not set below read 0xFF; the PIN sits in the last two bytes, 0x3FE and
                // 0x3FF.
                var memory = Enumerable.Repeat((byte)0xFF, 1024).ToArray();
                new byte[] { 0xA0, 0xA1, 0xA2, 0xA3 }.CopyTo(memory, 0);
                new byte[] { 0x12, 0x34 }.CopyTo(memory, 0x3FE);                      // PIN
                device.Write("memory", memory);

                var reader = new CircleReader(0);
                Assert.True(reader.ConnectExclusive());
                Assert.Equal("A0A1A2A3", reader.DoReadCard(0, 4));
                var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReaderLog.txt");
                // The log length is taken before the PIN test, so only text written during it is
                // searched; "12-34" is the dash-separated hex form of the PIN bytes.
                long logged = File.Exists(log) ? new FileInfo(log).Length : 0;
                Assert.Equal(0, reader.DoPinTest("1234", 2));
                Assert.DoesNotContain("12-34", File.ReadAllText(log).Substring((int)logged));   // the PIN stays out of the reader log
                // A result of 0 from the write means success, as it does for the PIN test; reading
                // back offset 32 confirms it.
                Assert.Equal(0, reader.DoWriteCard(32, "B0B1B2"));
                Assert.Equal("B0B1B2", reader.DoReadCard(32, 3));
                Assert.True(reader.Disconnect());
            }
        }

        [Fact]
        public void GetReadersListListsTheReader()
        {
            using (var device = new Device())
            {
                // The list is empty until the "reader" file exists, so each call reads the current
                // state instead of a cached list.
                Assert.Empty(BaseReader.GetReadersList());
                device.Write("reader", ReaderName);
                Assert.Equal(new[] { ReaderName }, BaseReader.GetReadersList().Cast<string>());
            }
        }

        [Fact]
        public void WithoutACardAReadFails()
        {
            using (var device = new Device())
            {
                device.Write("reader", ReaderName);
                var reader = new OmniKeyReader(0);
                // With no "atr" or "memory" file there is no card, so the connect fails,
                // ReadSector returns null and DoPinTest returns 1.
                Assert.False(reader.ConnectExclusive());
                Assert.Null(reader.ReadSector(2));
                Assert.Equal(1, reader.DoPinTest("1234", 2));
                // An index of -1 must also give 1, not an exception.
                reader.SelectedReader = -1;
                Assert.Equal(1, reader.DoPinTest("1234", 2));
            }
        }
    }
}
