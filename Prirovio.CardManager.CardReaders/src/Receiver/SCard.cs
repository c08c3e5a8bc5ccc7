using Prirovio.CardManager.Core.Enums.Card;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    /// <summary>
    /// Finds the card to work on: in the first PC/SC reader holding one (winscard, 32-bit
    /// handles), else in the Decard reader (DCRF). What card it is comes from its ATR, what reader
    /// from the reader's name.
    /// </summary>
    public static class SCard
    {
        /// <summary>
        /// One '0'/'1' flag per reader family, in this order: OMNIKEY, Circle, the other PC/SC
        /// readers, the Decard reader. A family is skipped only when its flag is '0'; a missing
        /// flag (a shorter or null list) allows it, so "1111" allows every reader.
        /// </summary>
        public static string _readersSupportedList;

        private const int SCARD_STATE_PRESENT = 0x20;
        private const int DecardFamily = 3;

        /// <summary>
        /// The reader model of a PC/SC reader: that of the first pattern its name contains, else
        /// Unknown.
        /// </summary>
        private static readonly (string Pattern, CardReaderType Type)[] ReaderModels =
        {
            ("OMNIKEY CardMan 3x21", CardReaderType.OmniKey3x21),
            ("OMNIKEY 5422", CardReaderType.OEM_5422),
            ("uTrust 2700", CardReaderType.Identiv_uTrust_2700),
            ("SCR3311", CardReaderType.VELDEVEX_SCR3311),
            ("CLOUD 4500 F", CardReaderType.VELDEVEX_CLOUD4500F),
            ("SCR3310", CardReaderType.VELDEVEX_SDK_SCR3310),
            ("Circle CIR315 Dual", CardReaderType.Circle_CIR315Dual),
            ("Circle CIR125", CardReaderType.Circle_CIR125),
            ("ACR1281U-C1", CardReaderType.ACR1281U_C1)
        };

        /// <summary>
        /// The head of a PC/SC part 3 storage-card ATR; byte 12 names the standard (03: ISO 14443 A
        /// part 3, Mifare), bytes 13-14 the card (00 02: Mifare Classic 4K).
        /// </summary>
        private static readonly byte[] StorageCard = { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06 };

        [DllImport("winscard.dll")]
        public static extern int SCardEstablishContext(int dwScope, int pvReserved1, int pvReserved2, ref int phContext);

        [DllImport("winscard.dll")]
        public static extern int SCardReleaseContext(int hContext);

        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        private static extern int SCardListReaders(int hContext, string mszGroups, byte[] mszReaders, ref int pcchReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardGetStatusChangeA", CharSet = CharSet.Ansi)]
        private static extern int SCardGetStatusChange(int hContext, int dwTimeout, [In, Out] CardReaderState[] rgReaderStates, int cReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardConnectA", CharSet = CharSet.Ansi)]
        public static extern int SCardConnect(int hContext, string szReader, int dwShareMode, int dwPreferredProtocols, ref int phCard, ref int pdwActiveProtocol);

        [DllImport("winscard.dll")]
        public static extern int SCardDisconnect(int hCard, int dwDisposition);

        /// <summary>
        /// The PC/SC reader names in list order; empty when there is no reader.
        /// </summary>
        public static List<string> GetReadersList(int hContext)
        {
            int length = 0;
            if (SCardListReaders(hContext, null, null, ref length) != 0)
                return new List<string>();
            byte[] names = new byte[length];
            if (SCardListReaders(hContext, null, names, ref length) != 0)
                return new List<string>();
            return Encoding.ASCII.GetString(names, 0, length).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// The card in the first supported PC/SC reader that holds one (ReaderIndex: its place in
        /// the whole PC/SC list), else the card in the Decard reader; null when there is none.
        /// </summary>
        public static DataATR GetATR()
        {
            int context = 0;
            if (SCardEstablishContext(0, 0, 0, ref context) == 0)
            {
                try
                {
                    List<string> readers = GetReadersList(context);
                    CardReaderState[] states = readers.Select(r => new CardReaderState { cardReaderString = r, ATR = new byte[36] }).ToArray();
                    if (states.Length > 0 && SCardGetStatusChange(context, 0, states, states.Length) == 0)
                        for (int i = 0; i < states.Length; i++)
                            if ((states[i].eventState & SCARD_STATE_PRESENT) != 0 && states[i].atrLength > 0 && IsSupported(Family(readers[i])))
                                return FromATR(states[i].ATR.Take((int)states[i].atrLength).ToArray(), readers[i], i);
                }
                finally
                {
                    SCardReleaseContext(context);
                }
            }
            return IsSupported(DecardFamily) ? GetDecardCard() : null;
        }

        private static int Family(string reader)
        {
            return reader.Contains("OMNIKEY") ? 0 : reader.Contains("Circle CIR") ? 1 : 2;
        }

        private static bool IsSupported(int family)
        {
            return _readersSupportedList == null || _readersSupportedList.Length <= family || _readersSupportedList[family] != '0';
        }

        /// <summary>
        /// A PC/SC part 3 storage card of ISO 14443 A part 3 is a contactless Mifare Classic (1K
        /// unless it is named 4K); any other PC/SC part 3 contactless card (3B 8x 80 01 ..) an ISO
        /// 14443-4 card (DESFire class, 2K). A synchronous memory card (3B 04 H1 H2 H3 H4, ISO 7816-10
        /// header) is a memory card of the size H2 gives: 2^(n+6) units of 2^m bits (n: H2 bits 6-3,
        /// m: bits 2-0). Any other ATR is a processor card in the contact slot (2K).
        /// </summary>
        private static DataATR FromATR(byte[] atr, string reader, int index)
        {
            var data = new DataATR
            {
                ATR = BitConverter.ToString(atr).Replace("-", ""),
                ReaderName = reader,
                ReaderIndex = index,
                ReaderType = ReaderModels.FirstOrDefault(model => reader.Contains(model.Pattern)).Type,
                ConnectionType = CardConnectionType.MemoryCard,
                CardSize = CardSize.MifareDesFire2K
            };
            if (atr.Length >= 15 && atr.Take(StorageCard.Length).SequenceEqual(StorageCard))
            {
                data.ConnectionType = CardConnectionType.Contactless;
                data.CardSize = atr[12] != 0x03 ? default(CardSize) : atr[13] == 0x00 && atr[14] == 0x02 ? CardSize.MifareClassic4K : CardSize.MifareClassic1K;
            }
            else if (atr.Length >= 4 && atr[0] == 0x3B && (atr[1] & 0xF0) == 0x80 && atr[2] == 0x80 && atr[3] == 0x01)
                data.ConnectionType = CardConnectionType.Contactless;
            else if (atr.Length == 6 && atr[0] == 0x3B && atr[1] == 0x04)
                data.CardSize = (CardSize)((64 << ((atr[3] >> 3) & 0x0F)) * (1 << (atr[3] & 0x07)) / 8);
            return data;
        }

        /// <summary>
        /// The card in the Decard reader, by its serial number: contactless, DESFire class.
        /// </summary>
        private static DataATR GetDecardCard()
        {
            string reader = DCRF.GetDCRFReader();
            long serial = string.IsNullOrEmpty(reader) ? 0 : DCRF.GetCardSNV5V8();
            if (serial <= 0)
                return null;
            return new DataATR
            {
                ATR = serial.ToString("X8"),
                CardSize = CardSize.MifareDesFire2K,
                ConnectionType = CardConnectionType.Contactless,
                ReaderName = reader,
                ReaderType = CardReaderType.ACS4000U,
                ReaderIndex = 0
            };
        }
    }
}
