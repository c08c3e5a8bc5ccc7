/*
 * Defines the full contract of a card reader by combining connect and disconnect, reading, writing
 * and logging with card-specific operations such as PIN handling, formatting, key setting and
 * meter card creation.
 */
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Reader;
using System.Collections;
using System.Collections.Generic;

namespace Prirovio.CardManager.Core.Abstractions
{
    public interface ICardReader : ICommunicate, IReadable, IWritable, IReaderLogger
    {
        bool IsOperationCompleted { get; set; }
        string CardATR { get; set; }
        byte[] KeyForEncrypt { get; set; }
        ReaderState CurrentState { get; set; }
        CardReaderType CardReaderType { get; set; }
        CardConnectionType CardConnectionType { get; set; }
        bool IsConnected { get; }
        string GetName();
        string GetRFIDUniqueIDFrame();
        /// <summary>
        /// Gives the card type both as the return value and through the ref argument, so callers
        /// must pass an initialized variable.
        /// </summary>
        int GetCardType(ref int cardType);
        string GetCardType();
        void SetCardKey(string cardKey);
        bool FormatCard(int CardSize);
        bool IsNewCard(out string block);
        bool PresentPin(string Pin);
        bool ChangePin(string OldPinst, string NewPinst);
        Hashtable IReadSectorZero();
        string GetApduLog();
        string ReadCardVendor();
        /// <summary>
        /// Extends the IWritable byte-array Write with a card type and signature key, and vendorId
        /// may be omitted.
        /// </summary>
        bool Write(byte[] dataBuffer, string cardType, byte[] Signaturekey, string vendorId = "");
        List<Models.WaterReadCard> ReadRetrivalCards(string meterNumber);
        bool MakeMassCheckCard(string meterNumber);
        bool ClearCard();
    }
}
