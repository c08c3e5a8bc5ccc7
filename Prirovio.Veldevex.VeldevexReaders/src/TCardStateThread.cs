/*
 * Polls one PC/SC reader on its own context, copying each reported card state into the parent
 * reader and calling its change handler; ThreadProc loops until Terminated is set or the wait is
 * cancelled.
 */
using System;
using PCSC;

namespace Prirovio.Veldevex.VeldevexReaders
{
	/// <summary>
	/// Represents the thread that checks if the card gets inserted or removed.
	/// </summary>
	public class TCardStateThread
	{
		/// <summary>
		/// Set to true to stop ThreadProc after its current wait; ThreadProc resets it to false on
		/// entry.
		/// </summary>
		public bool Terminated;
        public TCardStateThread(TReaderObject ParentReader)
		{
			this.mParentReader = ParentReader;
			this.mReaderName = ParentReader.ReaderName;
			this.mReaderState = new SCARD_READERSTATE();
			Terminated = false;

			PcscApi.SCardEstablishContext(0, IntPtr.Zero, IntPtr.Zero, ref mPCSCDeviceContext);
		}

		~TCardStateThread()
		{
			if (mPCSCDeviceContext != (IntPtr)0)
			{
				PcscApi.SCardReleaseContext(mPCSCDeviceContext);
				mPCSCDeviceContext = (IntPtr)0;
			}
		}

        public void ThreadProc()
		{
			uint res;

			this.mReaderState.cbAtr = 0;
			this.mReaderState.dwEventState = 0;
			this.mReaderState.dwCurrentState = 0;
			this.mReaderState.szReader = this.mReaderName;
			this.mReaderState.pvUserData = System.IntPtr.Zero;

			try
			{
				Terminated = false;
				while (!Terminated)
				{
					// Waits up to 250 ms for the single reader state to differ from
					// dwCurrentState.
					res = PcscApi.SCardGetStatusChange(this.mPCSCDeviceContext, 250, ref this.mReaderState, 1);
					// Only this result code ends the loop; other nonzero results are ignored and
					// polling continues.
					if (res == 0x80100002)
						Terminated = true;
					else
						if (res == 0)
						{
							// Recording the reported state as current makes the next wait report
							// only a further change.
							this.mReaderState.dwCurrentState = mReaderState.dwEventState;
							mParentReader.mSCardReaderState = this.mReaderState;
							mParentReader.DoCardStateChanged();

						}
					System.Threading.Thread.Sleep(20);
				}
			}
			finally
			{
				// Zeroing the handle after release stops the finalizer from releasing it again.
				if (mPCSCDeviceContext != (IntPtr)0)
				{
					PcscApi.SCardReleaseContext(this.mPCSCDeviceContext);
					this.mPCSCDeviceContext = (IntPtr)0;
				}
			}
		}

		private TReaderObject mParentReader;
		private string mReaderName;
		private IntPtr mPCSCDeviceContext;
		private SCARD_READERSTATE mReaderState;
	}
}
