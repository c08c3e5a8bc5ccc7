/*
 * Tests the card reader service both over a real WebSocket connection and by calling its private
 * Execute method through reflection. One CardReaderConnection is created and started in a static
 * field and shared by every test, so the server on port 7568 stays up for the whole class. The
 * WebSocket test expects the licence refusal, while the Execute tests check that known methods
 * reach their card jobs and that unknown methods or meter protocols get an error description.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Utility;
using Prirovio.CardReader;
using System;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Prirovio.Tests
{
    /// <summary>The service: its WebSocket server, its licence gate and the jobs behind the gate.</summary>
    public class ServiceTests
    {
        /// <summary>The program's server on port 7568, started once for every test here.</summary>
        private static readonly CardReaderConnection Service = Start();

        /// <summary>
        /// Called only by the static initializer, so StartServer runs once per test run and never
        /// per test.
        /// </summary>
        private static CardReaderConnection Start()
        {
            var service = new CardReaderConnection();
            service.StartServer();
            return service;
        }

        /// <summary>A job as the server runs it behind the licence gate (CardReaderConnection.Execute).</summary>
        private static JObject Execute(object job)
        {
            // Execute is a non-public instance method, so reflection is the only way in. The three
            // arguments must match its parameter list in order.
            var execute = typeof(CardReaderConnection).GetMethod("Execute", BindingFlags.NonPublic | BindingFlags.Instance);
            object[] arguments = { new Card(), JsonConvert.SerializeObject(job), false };
            // Invoke returns object, and the cast to string assumes Execute returns the JSON reply
            // text.
            return JObject.Parse((string)execute.Invoke(Service, arguments));
        }

        [Fact]
        public void AJobOverTheWebSocketGetsTheLicenceRefusal()
        {
            GC.KeepAlive(Service);   // the server listens once Service is first read
            var client = new WebSocketSharp.WebSocket("ws://127.0.0.1:7568");
            string reply = null;
            var replied = new ManualResetEvent(false);
            // The handler runs on the client's own thread, so the test waits on the event before
            // reading reply.
            client.OnMessage += (sender, e) => { reply = e.Data; replied.Set(); };
            client.Connect();
            client.Send(JsonConvert.SerializeObject(new { method = MethodType.ReadUniqueId }));
            // Fails after 10 seconds without a message rather than letting the parse below hit a
            // null reply.
            Assert.True(replied.WaitOne(10000));
            client.Close();

            var json = JObject.Parse(reply);
            Assert.False((bool)json["RESULT"]);
            Assert.Equal("", (string)json["DATA"]);
            Assert.Equal(new Card().Version.Minor, (int)json["VERSION"]);
            Assert.Equal("Invalid Card Reader Service License", (string)json["ERROR_DESC"]);
        }

        /// <summary>
        /// The outcome key differs by method: ReadUniqueId and ReadCard report "result", while
        /// ListComPorts and ResetCardReader report "success".
        /// </summary>
        [Theory]
        [InlineData(MethodType.ReadUniqueId, "result", "buffer")]
        [InlineData(MethodType.ReadCard, "result", "values")]
        [InlineData(MethodType.ListComPorts, "success", "comPorts")]
        [InlineData(MethodType.ResetCardReader, "success", "messageBoard")]
        public void ServiceMethodsReachTheirCardJobs(MethodType method, string outcome, string field)
        {
            using (CardReadersTests.MifareCard("OMNIKEY CardMan 3x21 0"))
            {
                // The anonymous object serializes to {"method": n}, with Newtonsoft writing the
                // enum as its number by default.
                var reply = Execute(new { method });
                // Passing the whole reply as the message shows every field when the outcome is
                // false.
                Assert.True((bool)reply[outcome], reply.ToString());
                Assert.NotNull(reply[field]);
            }
        }

        [Fact]
        public void UnknownMethodsAndMeterProtocolsAreRefused()
        {
            Assert.Equal("Unrecognized Operation", (string)Execute(new { method = 0 })["ERROR_DESC"]);
            // meterProtocol 2 is nested under cardBuffer, which is where the test expects the
            // protocol to be read.
            Assert.Equal("Unknown Meter Protocol", (string)Execute(new { method = MethodType.WriteCard, cardBuffer = new { meterProtocol = 2 } })["ERROR_DESC"]);
        }
    }
}
