/*
 * Implements the abstract card calls over winscard. ListReaders and Connect create the PC/SC
 * context on first use, and every checked call goes through Check, which turns a nonzero PC/SC
 * code into an exception. The context, the card handle and the protocol chosen by SCardConnect are
 * fields shared by all methods. GetAttribute and Transmit use the card handle, so Connect must
 * succeed before they are called.
 */
using PCSC;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Prirovio.GemCard
{
    /// <summary>
    /// CardBase over winscard (the PC/SC calls of PCSC.PcscApi); one context and one card
    /// connection at a time. Failing calls throw with the PC/SC error code.
    /// </summary>
    public class CardNative : CardBase
    {
        private IntPtr context, card;
        private uint protocol;

        [DllImport("winscard.dll")]
        private static extern uint SCardGetAttrib(IntPtr hCard, uint dwAttrId, byte[] pbAttr, ref uint pcbAttrLen);

        private static void Check(uint result, string call)
        {
            if (result != 0)
                throw new Exception(string.Format("{0} failed: {1:X8}", call, result));
        }

        private void EstablishContext()
        {
            // The context is made once and then reused by later calls.
            if (context == IntPtr.Zero)
                Check(PcscApi.SCardEstablishContext(0, IntPtr.Zero, IntPtr.Zero, ref context), "SCardEstablishContext");
        }

        public override string[] ListReaders()
        {
            EstablishContext();
            uint length = 0;
            // The first call passes a null buffer to get only the length of the name list; the
            // second call fills a buffer of that length.
            Check(PcscApi.SCardListReaders(context, null, null, ref length), "SCardListReaders");
            byte[] names = new byte[length];
            Check(PcscApi.SCardListReaders(context, null, names, ref length), "SCardListReaders");
            // PC/SC returns the names as one NUL-separated list ending in an extra NUL, so
            // RemoveEmptyEntries drops the empty pieces the terminators leave.
            return Encoding.ASCII.GetString(names, 0, (int)length).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public override void Connect(string reader, SHARE share, PROTOCOL protocols)
        {
            EstablishContext();
            // An earlier connection is closed and its card unpowered first, so only one card
            // handle is open at a time.
            if (card != IntPtr.Zero)
                Disconnect(DISCONNECT.SCARD_UNPOWER_CARD);
            Check(PcscApi.SCardConnect(context, reader, (uint)share, (uint)protocols, ref card, ref protocol), "SCardConnect");
        }

        public override void Disconnect(DISCONNECT disposition)
        {
            if (card != IntPtr.Zero)
                PcscApi.SCardDisconnect(card, (uint)disposition);
            // The handle is cleared even when there was no card, and the SCardDisconnect result is
            // not checked.
            card = IntPtr.Zero;
        }

        public override byte[] GetAttribute(SCARD_ATTR_VALUE attribute)
        {
            uint length = 0;
            Check(SCardGetAttrib(card, (uint)attribute, null, ref length), "SCardGetAttrib");
            byte[] value = new byte[length];
            Check(SCardGetAttrib(card, (uint)attribute, value, ref length), "SCardGetAttrib");
            // The second call can report fewer bytes than the first did, so the buffer is cut to
            // the reported length.
            return value.Take((int)length).ToArray();
        }

        public override APDUResponse Transmit(APDUCommand command)
        {
            // 258 bytes holds up to 256 data bytes plus SW1 and SW2.
            byte[] apdu = command.ToBytes(), reply = new byte[258];
            uint length = (uint)reply.Length;
            // Uses the protocol that SCardConnect chose for this card.
            var pci = new PcscApi.SCARD_IO_REQUEST { dwProtocol = protocol, cbPciLength = 8 };
            Check(PcscApi.SCardTransmit(card, ref pci, apdu, (uint)apdu.Length, IntPtr.Zero, reply, ref length), "SCardTransmit");
            // length is now the number of bytes received, and APDUResponse reads its last two as
            // the status word.
            return new APDUResponse(reply, (int)length);
        }
    }
}
