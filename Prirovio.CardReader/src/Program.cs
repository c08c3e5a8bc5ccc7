using System.Threading;

namespace Prirovio.CardReader
{
    internal static class Program
    {
        /// <summary>
        /// Starts the WebSocket service and keeps the process alive: StartServer returns once the
        /// server listens.
        /// </summary>
        private static void Main()
        {
            new CardReaderConnection().StartServer();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
