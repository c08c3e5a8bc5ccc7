/*
 * Checks BaseReader against a Decard reader whose card is a folder of named files written through
 * Device. WaterCard lays out the reader, the card's UID and ATR, and its applications and files.
 * WaterData builds the contents of the meter file EF01. Each test then constructs a BaseReader,
 * which reads the card type when it is created, and calls BaseReader's static or instance methods
 * on that card.
 */
using Prirovio.CardManager.Core.Models;
using Prirovio.DCRF;
using System;
using System.Linq;
using Xunit;

namespace Prirovio.Tests
{
    public class DcrfTests
    {
        /// <summary>
        /// A Decard reader with a water card (stubs/native/decard.h): the vendor application
        /// "EGYHCWW" with its identifier file 5741, and "1PAY.SYS.DDF01" with the meter file EF01.
        /// </summary>
        private static Device WaterCard(byte[] meterFile)
        {
            var device = new Device();
            device.Write("dcrf", "");
            device.Write("uid", "A1B2C3D4");
            device.Write("atr", "3B 80 80 01 01");
            device.Write("45475948435757", "");
            device.Write("5741", new byte[4]);
            device.Write("315041592E5359532E4444463031", "");
            device.Write("EF01", meterFile);
            return device;
        }

        /// <summary>Water data: generation, card type, then the 212-byte meter records.</summary>
        private static byte[] WaterData(byte generation, byte cardType, params uint[] consumers)
        {
            // A 16-byte header, then 212 bytes for each consumer. Header byte 2 is the record
            // count, so at most 255 consumers fit.
            var data = new byte[16 + 212 * consumers.Length];
            data[0] = generation; data[1] = cardType; data[2] = (byte)consumers.Length;
            for (int i = 0; i < consumers.Length; i++)
            {
                int record = 16 + 212 * i;
                BitConverter.GetBytes(consumers[i]).CopyTo(data, record + 2);
                // QuantityTotal is at record offset 56 and MonthQuantity11 at offset 176. For
                // consumer 4002 these hold 1000.5 and 500.25.
                BitConverter.GetBytes(consumers[i] / 4.0).CopyTo(data, record + 8 + 8 * 6);  // QuantityTotal
                BitConverter.GetBytes(consumers[i] / 8.0).CopyTo(data, record + 8 + 8 * 21); // MonthQuantity11
                data[record + 195] = (byte)(i + 3);                                          // open-cover count
                // The date is stored as an OLE Automation double at record offset 196; record i is
                // dated day i + 1.
                BitConverter.GetBytes(new DateTime(2024, 5, i + 1).ToOADate()).CopyTo(data, record + 196);
            }
            return data;
        }

        [Theory]
        [InlineData("AS", 10, BaseReader.WaterCardType.V5, true)]
        [InlineData("AS", 11, BaseReader.WaterCardType.V6, false)]
        [InlineData("IS", 15, BaseReader.WaterCardType.V7, true)]
        public void WrittenVendorIdentifierSetsTheCardTypes(string vendor, short id, BaseReader.WaterCardType expected, bool vendorApplication)
        {
            using (var device = WaterCard(new byte[16]))
            {
                // Deleting the vendor application's file leaves a card without it, and the
                // expected type for id 11 is V6.
                if (!vendorApplication)
                    System.IO.File.Delete(System.IO.Path.Combine(device.Folder, "45475948435757"));
                Assert.Equal(0, BaseReader.WriteVendorIdentifier(id, vendor, 0x0102));

                var reader = new BaseReader(0);

                // The BaseReader constructor reads back the identifier that was just written.
                Assert.Equal(id, reader.cardType);
                Assert.Equal(expected, reader.waterCardType);
            }
        }

        [Theory]
        [InlineData("", 10)]
        [InlineData("11", 11)]
        public void ReadRetrivalCardsReturnsTheMassCheckRecords(string meterName, byte generation)
        {
            using (WaterCard(WaterData(generation, 9, 4001, 4002)))
            {
                var cards = new BaseReader(0).ReadRetrivalCards(meterName);

                // The standard branch also lists index 0, which carries only the record count.
                if (meterName != "11")
                {
                    // The count entry at index 0 has ret 1, aCount 2 and consumer 0.
                    Assert.Equal((1, 2, 0u), (cards[0].ret, cards[0].aCount, cards[0].aConsumerID));
                    cards.RemoveAt(0);
                }
                Assert.Equal(new uint[] { 4001, 4002 }, cards.Select(c => c.aConsumerID));
                Assert.All(cards, c => Assert.Equal(1, c.ret));
                // 4002 / 4 = 1000.5.
                Assert.Equal(4002 / 4.0, cards[1].QuantityTotal);
                Assert.Equal(4002 / 8.0, cards[1].MonthQuantity[11]);
                Assert.Equal(new DateTime(2024, 5, 2), cards[1].LastOpenDate);
                // The same byte 195 is read as aOpenBatteryTimes for meter "11" and as
                // aOpenCoverTimes otherwise; its value is 4 = 1 + 3.
                Assert.Equal(4, meterName == "11" ? cards[1].aOpenBatteryTimes : cards[1].aOpenCoverTimes);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("11")]
        public void MakeMassCheckCardThenClearCard(string meterName)
        {
            using (WaterCard(WaterData(10, 0)))
            {
                var reader = new BaseReader(0);
                var card = new WaterReadCard();

                Assert.True(reader.MakeMassCheckCard(meterName));
                BaseReader.ReadCardBuffer(ref card);
                Assert.Equal(9, card.CardType);
                // With no records, the standard branch still lists its count entry with ret 1,
                // while meter "11" lists none.
                Assert.Equal(meterName == "11" ? 0 : 1, reader.ReadRetrivalCards(meterName).Count(c => c.ret == 1));

                Assert.True(reader.ClearCard());
                card = new WaterReadCard();
                BaseReader.ReadCardBuffer(ref card);
                // After ClearCard, the buffer reads card type −1.
                Assert.Equal(-1, card.CardType);
                Assert.DoesNotContain(reader.ReadRetrivalCards(meterName), c => c.ret == 1);
            }
        }

        [Fact]
        public void WithNoReaderTheCallsFail()
        {
            using (new Device())
            {
                var reader = new BaseReader(0);

                // With no reader, cardType is −7 and waterCardType stays at V5.
                Assert.Equal((-7, BaseReader.WaterCardType.V5), (reader.cardType, reader.waterCardType));
                Assert.Equal(-10, BaseReader.WriteVendorIdentifier(10, "AS", 0));
                Assert.Equal(-10, BaseReader.WriteVendorIdentifier(15, "IS", 0));
                Assert.False(reader.MakeMassCheckCard(""));
                Assert.False(reader.ClearCard());
                Assert.Empty(reader.ReadRetrivalCards("11"));
                // Without a card, the standard branch still returns one entry, with ret 0, while
                // meter "11" returns an empty list.
                Assert.Equal(0, reader.ReadRetrivalCards("").Single().ret);
            }
        }
    }
}
