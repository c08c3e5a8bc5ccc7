using System;
using System.Text;
using System.Threading;
using PCSC;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Watches the PC/SC reader list on its own context and raises ReaderListChanged when a
    /// reader comes or goes. It runs as a background thread for as long as the process lives.
    /// </summary>
    public class TReaderListThread
    {
        public event EventHandler ReaderListChanged;

        private IntPtr mPCSCDeviceContext;

        /// <summary>
        /// Lists the readers every quarter second; the first list that differs from the last one
        /// seen (at first: none) raises the event.
        /// </summary>
        public void ThreadProc()
        {
            Thread.CurrentThread.IsBackground = true;
            PcscApi.SCardEstablishContext(0, IntPtr.Zero, IntPtr.Zero, ref this.mPCSCDeviceContext);
            string last = "";
            while (true)
            {
                string readers = "";
                uint length = 0;
                if (PcscApi.SCardListReaders(this.mPCSCDeviceContext, null, null, ref length) == 0)
                {
                    byte[] buffer = new byte[length];
                    if (PcscApi.SCardListReaders(this.mPCSCDeviceContext, null, buffer, ref length) == 0)
                    {
                        readers = Encoding.ASCII.GetString(buffer, 0, (int)length);
                    }
                }
                if (readers != last)
                {
                    last = readers;
                    this.ReaderListChanged?.Invoke(this, EventArgs.Empty);
                }
                Thread.Sleep(250);
            }
        }
    }
}
