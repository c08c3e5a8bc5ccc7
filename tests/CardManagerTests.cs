/*
 * Drives the card manager the way a client does: each test serializes an anonymous request object
 * to JSON, passes it through MessageHandler.HandleMessage, and asserts on fields of the parsed
 * reply. Card readers and cards come from the CardReadersTests helpers and from Device, and each
 * is disposed when its using block ends. Tests can therefore check the card's memory directly with
 * device.Read as well as through the read job. A few tests instead call Card or
 * MessageHandler.IsPrirovioCard without going through HandleMessage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Utility;
using Prirovio.CardManager.Utility.Models;
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace Prirovio.Tests
{
    /// <summary>The card manager's jobs as a client sends them to MessageHandler, on stand-in cards.</summary>
    public class CardManagerTests
    {
        /// <summary>The manager keeps the last reader it found: each test starts without one.</summary>
        public CardManagerTests() => Handle(new { method = MethodType.ResetCardReader });

        /// <summary>
        /// JObject.Parse throws if the reply is not a JSON object, so any reply of another shape
        /// fails the test at this point.
        /// </summary>
        private static JObject Handle(object request) => JObject.Parse(MessageHandler.HandleMessage(JsonConvert.SerializeObject(request)));

        /// <summary>The card's bytes, as the read job returns them under "CardBuffer".</summary>
        private static byte[] ReadCard()
        {
            // Single makes the test fail when the read job returns anything other than exactly one
            // value.
            var value = Handle(new { method = MethodType.Read })["values"].Single();
            Assert.Equal("CardBuffer", (string)value["Key"]);
            // ToObject<byte[]> decodes the base64 string that Json.NET writes for a byte array.
            return value["Value"].ToObject<byte[]>();
        }

        [Fact]
        public void CardUniqueIdGivesTheSerialFrame()
        {
            using (CardReadersTests.MifareCard("OMNIKEY CardMan 3x21 0"))
            {
                var reply = Handle(new { method = MethodType.CardUniqueID });
                // Comparing one tuple asserts the result flag and the buffer together, so a
                // failure message shows both.
                Assert.Equal((true, "A1B2C3D404000000"), ((bool)reply["result"], (string)reply["buffer"]));
            }
        }

        [Fact]
        public void GetCardInfoGivesSizeStateInterfaceAndSerial()
        {
            using (var device = CardReadersTests.MifareCard("OMNIKEY CardMan 3x21 0"))
            {
                var memory = device.Read("memory");
                // Bytes 32 to 47 are block 2 of sector 0. The reply's cardSerial is expected to
                // read back exactly these 16 ASCII characters.
                Encoding.ASCII.GetBytes("0123456789012345").CopyTo(memory, 32);
                device.Write("memory", memory);

                var reply = Handle(new { method = MethodType.GetCardInfo });
                var values = reply["values"].ToDictionary(v => (string)v["Key"], v => v["Value"].ToObject<byte[]>());
                // 1024 is 0x0400, which in little-endian order is the bytes 00 04 00 00.
                Assert.Equal(new byte[] { 0, 4, 0, 0 }, values["CardSize"]);
                Assert.Equal(new byte[] { 0 }, values["IsNewCard"]);
                Assert.Equal(new byte[] { (byte)CardConnectionType.Contactless }, values["CardInterface"]);
                Assert.Equal("0123456789012345", (string)reply["cardSerial"]);
            }
        }

        [Fact]
        public void WriteOnMifareCardWritesEachBufferInOrder()
        {
            using (var device = CardReadersTests.MifareCard("OMNIKEY CardMan 3x21 0"))
            {
                // Sector images with their trailers: data blocks filled, block 0 kept.
                string Image(int sectors, byte fill) => Convert.ToBase64String(device.Read("memory").Take(sectors * 64).Select((b, i) => i < 16 || i % 64 >= 48 ? b : fill).ToArray());
                // Image copies the card's first 64 × sectors bytes and fills each data block with
                // fill, keeping block 0 (i < 16) and each sector trailer (i % 64 >= 48). So a
                // covers sectors 0 to 2 and b covers sectors 0 to 1.
                var reply = Handle(new { method = MethodType.Write, cardBuffer = new { meterProtocol = MeterProtocolType.X, cardSize = 1024, cardConnectionType = 1, cardKey = "FFFFFFFFFFFF", emg1107BufferList = new { a = Image(3, 0x11), b = Image(2, 0x22) } } });

                Assert.True((bool)reply["success"], reply.ToString());
                var card = ReadCard();
                // b is written after a: byte 16 (sector 0, block 1) and byte 96 (sector 1, block
                // 2) hold b's 0x22. Byte 128 (sector 2, block 0) keeps a's 0x11, because b does
                // not reach that far.
                Assert.Equal(new byte[] { 0x22, 0x22, 0x11 }, new[] { card[16], card[64 + 32], card[128] });
                // Only the data blocks of the first three sectors are compared (i % 64 < 48),
                // checking that the read job returns what the card's memory holds.
                Assert.Equal(device.Read("memory").Take(192).Where((b, i) => i % 64 < 48), card.Take(192).Where((b, i) => i % 64 < 48));

                // A buffer reaching past the card's 16 sectors fails, though the one after it is written.
                string tooLong = Convert.ToBase64String(device.Read("memory").Concat(new byte[64]).ToArray());
                var partly = Handle(new { method = MethodType.Write, cardBuffer = new { meterProtocol = MeterProtocolType.X, cardSize = 1024, cardConnectionType = 1, cardKey = "FFFFFFFFFFFF", emg1107BufferList = new { a = tooLong, b = Image(2, 0x33) } } });
                Assert.False((bool)partly["success"], partly.ToString());
                // Byte 16 reads 0x33 even though the overall reply failed, so the failure of a did
                // not stop b from being written.
                Assert.Equal(0x33, ReadCard()[16]);
            }
        }

        [Fact]
        public void WriteOnDecardCardWritesTheBuffersAndTheVendorIdentifier()
        {
            using (var device = CardReadersTests.DecardCard(10))
            {
                // 300 bytes that repeat every 251, and 200 bytes in the range 1 to 7, so the two
                // buffers can be told apart wherever they overlap.
                var first = Enumerable.Range(0, 300).Select(i => (byte)(i % 251)).ToArray();
                var second = Enumerable.Range(0, 200).Select(i => (byte)(i % 7 + 1)).ToArray();
                // buffer carries the 200-byte array and buffer2 the 300-byte one; meterType and
                // companyCode go in as decimal strings.
                var reply = Handle(new { method = MethodType.Write, cardBuffer = new { meterProtocol = MeterProtocolType._QNF, cardType = "1", signature = "", buffer = Convert.ToBase64String(second), buffer2 = Convert.ToBase64String(first), meterType = "10", shapeType = "AS", companyCode = "258" } });

                Assert.True((bool)reply["success"], reply.ToString());
                // The first 200 bytes come from buffer and bytes 200 to 299 from buffer2, so
                // buffer lies over the start of buffer2.
                Assert.Equal(second.Concat(first.Skip(200)), ReadCard().Take(300));
                // At offset 26000 of EF01: meterType 10 as the little-endian pair 10 0, then
                // companyCode 258 (0x0102) as 02 01.
                Assert.Equal(new byte[] { 10, 0, 2, 1 }, device.Read("EF01").Skip(26000).Take(4));
            }
        }

        [Fact]
        public void WriteOnVeldevexReaderGoesThroughTheUnifiedCardLibrary()
        {
            var memory = new byte[1024];
            new byte[] { 0xFF, 0xFF, 0xFF }.CopyTo(memory, 0x3FD);   // error counter, transport PIN
            // The reader's contact slot is its second PC/SC reader.
            using (var device = CardReadersTests.PcscCard("Virtual Contactless Reader 0\nIdentiv SCR3311 Smart Card Reader 1", "3B 04 92 23 10 91", memory))
            {
                // The list holds a spaced hex string, an empty one and an unspaced one. The
                // expected bytes 01 02 03 7F 40 show that they are written one after another and
                // that the empty entry adds nothing.
                var reply = Handle(new { method = MethodType.Purchase, cardBuffer = new { meterProtocol = MeterProtocolType._3G, emg1107BufferList = new { a = "01 02 03", b = "", c = "7F40" } } });

                Assert.True((bool)reply["success"], reply.ToString());
                Assert.Equal(new byte[] { 1, 2, 3, 0x7F, 0x40, 0 }, device.Read("memory").Take(6));
                // The read job returns the whole memory of the contact card, not only the part
                // that was written.
                Assert.Equal(device.Read("memory"), ReadCard());
            }
        }

        [Fact]
        public void FormatChecksTheCardThenClearsIt()
        {
            using (var device = CardReadersTests.MifareCard("OMNIKEY CardMan 3x21 0"))
            {
                // The request claims a 4K card on a 1K card, so the format is refused with an
                // error that names the card type to use.
                var changed = Handle(new { method = MethodType.Format, cardBuffer = new { cardSize = 4096, cardConnectionType = 1 } });
                Assert.Equal((false, "Init_Card_Failed - Use Contactless MifareClassic4K"), ((bool)changed["success"], (string)changed["error"]));
                // Byte 95, the last byte of block 5, still reads 5 after the refusal.
                Assert.Equal(5, device.Read("memory")[5 * 16 + 15]);

                Assert.True((bool)Handle(new { method = MethodType.Format, cardBuffer = new { cardSize = 1024, cardConnectionType = 1 } })["success"]);
                // After the 1K format, block 5 (bytes 80 to 95) is all zero.
                Assert.Equal(new byte[16], device.Read("memory").Skip(5 * 16).Take(16));
            }
        }

        [Fact]
        public void ResetCardReaderAndGetComPortsSucceed()
        {
            Assert.True((bool)Handle(new { method = MethodType.ResetCardReader })["success"]);
            var reply = Handle(new { method = MethodType.GetComPorts });
            // Only the type of comPorts is checked, so the test passes even when no ports exist
            // and the array is empty.
            Assert.Equal((true, (int)MeterProtocolsEnum.List_Com_Ports, JTokenType.Array), ((bool)reply["success"], (int)reply["progressType"], reply["comPorts"].Type));
        }

        [Fact]
        public void ReadRetrievalWaterOldMeterGivesTheMassCheckRecords()
        {
            using (var device = CardReadersTests.DecardCard(10))
            {
                // A 16-byte header, then one 212-byte meter record.
                var data = new byte[16 + 212];
                data[0] = 10; data[1] = 9; data[2] = 1;   // standard generation, mass-check card, one record
                // The consumer ID sits at offset 2 of the record, which is byte 18 of EF01.
                BitConverter.GetBytes(4001u).CopyTo(data, 16 + 2);
                device.Write("EF01", data);

                // DataReadFromCard is itself a JSON string, so it is parsed a second time to get
                // the record list.
                var records = JArray.Parse((string)Handle(new { method = MethodType.ReadRetrievalWaterOldMeter })["DataReadFromCard"]);
                // Contains rather than an exact list, because the reply can also carry entries
                // that are not meter records.
                Assert.Contains(records, r => (uint)r["aConsumerID"] == 4001 && (int)r["ret"] == 1);
            }
        }

        [Fact]
        public void MakeMassCheckCardThenClearCard()
        {
            using (var device = CardReadersTests.DecardCard(10))
            {
                // Generation 10, card type 0, no records.
                device.Write("EF01", new byte[] { 10, 0, 0 });

                Assert.Equal("true", (string)Handle(new { method = MethodType.MakeMassCheckCard })["DataReadFromCard"]);
                // Byte 1 holds the card type, which is now 9.
                Assert.Equal(9, device.Read("EF01")[1]);
                // ClearCard is called on a new Card directly, not through HandleMessage.
                Assert.True(new Card().ClearCard());
                Assert.Equal(new byte[16], device.Read("EF01").Take(16));
            }
        }

        [Theory]
        [InlineData(10, true)]    // own V5 card
        [InlineData(12, false)]   // vendor 12's card
        public void IsPrirovioCardTellsOwnCardsByTheirVendor(byte vendor, bool own)
        {
            // IsPrirovioCard returns JSON text; only its isPrirovioCard flag is read.
            using (CardReadersTests.DecardCard(vendor))
                Assert.Equal(own, (bool)JObject.Parse(MessageHandler.IsPrirovioCard())["isPrirovioCard"]);
        }

        [Fact]
        public void SignatureJobsFailWithThePlaceholderKeys()
        {
            var request = JsonConvert.SerializeObject(new { VendorId = "V1", TerminalId = "T1", sessionKey = "AAAA" });
            // Both signature calls are checked the same way: each must report failure with an
            // empty sessionKey.
            foreach (var reply in new[] { new Card().GetMachineSignature(request), new Card().GetSignatureHash(request) }.Select(JObject.Parse))
                Assert.Equal((false, ""), ((bool)reply["isSucceed"], (string)reply["sessionKey"]));
        }

        [Fact]
        public void NoCardUnknownProtocolAndUnknownMethodGiveErrorReplies()
        {
            // A Device with nothing written to it leaves every job without a card.
            using (new Device())
            {
                Assert.Equal("CardHasBeenRemoved", (string)Handle(new { method = MethodType.CardUniqueID })["message"]);
                // meterProtocol 0 and method 0 match no known value, and each gets its own error
                // message.
                Assert.Equal("Unknown Meter Protocol", (string)Handle(new { method = MethodType.Write, cardBuffer = new { meterProtocol = 0 } })["message"]);
                Assert.Equal("Unrecognized Operation", (string)Handle(new { method = 0 })["message"]);
            }
        }
    }
}
