/*
 * Exercises the JSON message handler's optical-probe jobs. Each request is an anonymous object
 * serialized to JSON, passed to MessageHandler.HandleMessage, and the reply is parsed back for
 * checks. Tests that need a meter start the "meter" executable with PRIROVIO_DEVICE pointing at a
 * Device folder and take the port from its first output line. The files in that folder set up and
 * record the exchange. The last test checks data-packet framing and validation directly, without a
 * process.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Utility;
using Prirovio.CardManager.Utility.Protocol1107_Optical;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Prirovio.Tests
{
    /// <summary>The optical probe jobs on the stand-in meter (stubs/meter).</summary>
    public class OpticalTests
    {
        /// <summary>
        /// The round trip lets tests index reply fields such as "success" as JSON tokens, whatever
        /// the handler's result type.
        /// </summary>
        private static JObject Handle(object request) => JObject.Parse(MessageHandler.HandleMessage(JsonConvert.SerializeObject(request)));

        /// <summary>Runs a job against the stand-in meter of the device folder, on its port.</summary>
        private static JObject WithMeter(Device device, Func<string, object> request)
        {
            // UseShellExecute must be false for the output redirect and the environment variable
            // below to take effect.
            var start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "meter")) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["PRIROVIO_DEVICE"] = device.Folder;
            using (var meter = Process.Start(start))
            {
                try
                {
                    // ReadLine blocks until the process prints its first line, so the request is
                    // built with a port only after the process has announced it.
                    return Handle(request(meter.StandardOutput.ReadLine()));
                }
                finally
                {
                    // Kill runs even when the handler throws, so no meter process outlives the
                    // test.
                    meter.Kill();
                }
            }
        }

        [Fact]
        public void ReadMeterWithOpticalGivesTheMeterIdAndItsData()
        {
            using (var device = new Device())
            {
                device.Write("meter", "123456789");
                // The expected data shows the hex pairs being joined in order, with spaces and
                // line breaks dropped.
                device.Write("records.3", "0102 0304\n7F00\n");

                var reply = WithMeter(device, port => new { method = MethodType.ReadMeterWithOptical, comPort = port });

                Assert.True((bool)reply["success"], reply.ToString());
                Assert.Equal(123456789L, (long)reply["meterId"]);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 0x7F, 0 }, reply["data"].ToObject<byte[]>());
            }
        }

        [Theory]
        [InlineData("1")]   // a little-endian meter
        [InlineData("0")]   // a big-endian meter: the authentication's ids go big endian
        public void Write1107OpticalSendsTheCommandsInOrder(string endian)
        {
            using (var device = new Device())
            {
                device.Write("meter", "42");
                device.Write("meter.endian", endian);

                var reply = WithMeter(device, port => new { method = MethodType.Write1107, comPort = port, cardBuffer = new { emg1107BufferList = new { a = Convert.ToBase64String(new byte[] { 0x10, 0x20 }), b = Convert.ToBase64String(new byte[] { 0x30 }) } } });

                Assert.True((bool)reply["success"], reply.ToString());
                Assert.Equal(new[] { "1020", "30" }, File.ReadAllLines(Path.Combine(device.Folder, "commands")));
            }
        }

        [Fact]
        public void APortWithoutMeterGivesTheFailureReply()
        {
            foreach (var method in new[] { MethodType.ReadMeterWithOptical, MethodType.Write1107 })
            {
                // cardBuffer is passed empty so the Write1107 request still carries the field;
                // only the missing port should cause the failure.
                var reply = Handle(new { method, comPort = "/dev/no-such-port", cardBuffer = new { } });
                Assert.Equal((false, "General_Error"), ((bool)reply["success"], (string)reply["error"]));
            }
        }

        [Fact]
        public void DataPacketsNeedTheirBccLengthAndTypeEcho()
        {
            // STX, length 5 (little endian, counting itself), type 3, two data bytes, '!' CR LF ETX, BCC.
            byte[] Reply(byte length, byte type) => new byte[] { 2, length, 0, type, 0xAA, 0x55, (byte)'!', 13, 10, 3, (byte)((length ^ type ^ 0xAA ^ 0x55 ^ '!' ^ 13 ^ 10 ^ 3) & 0x7F) };
            // The good packet has type 3 and a packet with type 4 is refused, so ReadLivedata is
            // checked against a type-3 echo.
            bool Check(byte[] packet) => DataReplyWithDataPacket.CheckDataReplyWithDataPacket(packet, UserRequestMeterReplyDataPackets.ReadLivedata);
            // BCC for this packet: 5^3=0x06, ^0xAA=0xAC, ^0x55=0xF9, ^'!'=0xD8, ^CR=0xD5,
            // ^LF=0xDF, ^ETX=0xDC, masked with 0x7F gives 0x5C.
            var good = Reply(5, 3);

            Assert.True(Check(good));
            Assert.Equal(new byte[] { 0xAA, 0x55 }, new DataReplyWithDataPacket(good).GetPacketInnerData(good));
            // The five bytes after STX (length, type, data) must rebuild the whole packet, so STX,
            // the '!' CR LF ETX trailer and the BCC are all added.
            Assert.Equal(good, UserDataPacket.AddDataPacketPrefixAndPostfix(good.Skip(1).Take(5).ToArray()));
            Assert.False(Check(Reply(6, 3)));   // wrong length
            Assert.False(Check(Reply(5, 4)));   // the reply does not echo the request type
            // Flipping only the lowest bit of the BCC is enough for the check to fail.
            good[good.Length - 1] ^= 1;
            Assert.False(Check(good));          // wrong BCC
        }
    }
}
