/*
 * Tests the two template providers against a device folder laid out as a vendor card. VendorCard
 * writes the named files and a 40-byte EF01 record. Template1Provider reads and rewrites that
 * record, and Template2Provider parses the buffer that Template1Provider filled. An unknown vendor
 * code makes both providers throw an exception whose message is the method name.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using TemplatesProvider.Models;
using TemplatesProvider.Providers;
using Xunit;

namespace Prirovio.Tests
{
    public class TemplatesProviderTests
    {
        /// <summary>
        /// A vendor card in the Decard reader (vendor 12, see stubs/native/Template2.c): the
        /// vendor data, with its length in front, in the meter file EF01.
        /// </summary>
        private static Device VendorCard(byte cardFun, uint startConsumer)
        {
            // The first byte holds the record's own length, 40, so offsets 3 and 23 both fall
            // inside it.
            var data = new byte[40];
            data[0] = (byte)data.Length;
            data[3] = cardFun;
            // startConsumer takes four bytes at offsets 23 to 26, in the machine's byte order.
            BitConverter.GetBytes(startConsumer).CopyTo(data, 23);
            var device = new Device();
            device.Write("dcrf", "");
            device.Write("uid", "A1B2C3D4");
            device.Write("atr", "3B 80 80 01 01");
            device.Write("45475948435757", "");
            device.Write("5741", new byte[] { 12, 0, 0, 0 });
            device.Write("315041592E5359532E4444463031", "");
            device.Write("EF01", data);
            return device;
        }

        [Fact]
        public void Template1ReadsAndWritesTheVendorCard()
        {
            using (var device = VendorCard(3, 7))
            {
                var provider = new Template1Provider("12", "12");
                var buffer = new byte[500];

                Assert.Equal(0, provider.ReadBinary(ref buffer, "ReadAllData"));
                // Only the first 40 bytes of the 500-byte buffer are compared, which is the whole
                // record.
                Assert.Equal(device.Read("EF01"), buffer.Take(40));

                var written = Enumerable.Range(1, 300).Select(i => (byte)i).ToArray();
                // The first two bytes, low byte first, give 44 + 1×256 = 300, the array's length.
                // After the write, the file must equal all 300 bytes, not the old 40.
                written[0] = 44; written[1] = 1;  // 300 bytes
                IntPtr data = Marshal.AllocHGlobal(written.Length);
                Marshal.Copy(written, 0, data, written.Length);
                unsafe { Assert.Equal(0, provider.WriteBinary((byte*)data, "1", null)); }
                Marshal.FreeHGlobal(data);

                Assert.Equal(written, device.Read("EF01"));
            }
        }

        [Fact]
        public void Template2ReadsTheCardInfoTemplate1Read()
        {
            using (VendorCard(5, 4001))
            {
                var buffer = new byte[500];
                // The return code is not checked here. Only the buffer it fills matters to the
                // next step.
                new Template1Provider("12", "12").ReadBinary(ref buffer, "ReadCheckSum");

                var response = new Template2Provider("12", "12").ReadCardInfo(buffer, out CardID cardID, out var meters);

                Assert.Equal(Prirovio.DCRF.MsgCode.SUCCESS, response.ResponseMessage);
                Assert.Equal(5, cardID.CardFun);
                // 5 and 4001 are the values VendorCard placed at offsets 3 and 23, so both must
                // survive the read and the parse.
                Assert.Equal(4001u, meters.startConusmerID);
            }
        }

        [Fact]
        public void UnknownVendorFailsWithTheMethodName()
        {
            var buffer = new byte[20];
            Assert.Equal("ReadBinary", Assert.Throws<Exception>(() => new Template1Provider("99", "99").ReadBinary(ref buffer, "ReadCheckSum")).Message);
            Assert.Equal("ReadCardInfo", Assert.Throws<Exception>(() => new Template2Provider("99", "99").ReadCardInfo(buffer, out _, out _)).Message);
        }
    }
}
