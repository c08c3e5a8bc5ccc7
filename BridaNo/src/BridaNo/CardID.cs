using System;

namespace BridaNo
{
    public class CardID
    {
        public byte CompID;
        /// <summary>
        /// The card function codes listed here are the only values given meaning; others are not
        /// described.
        /// </summary>
        public byte CardFun;//0x81 – Initialisation Card; 0x82 - Vend Card; 0x83 – Read-only Card; 0x84 – Clear Card; 0x85 – Meter Check Card
        public byte mode;
        public uint CardNo;
        /// <summary>
        /// Min sits beside CardNo as part of the card's identity.
        /// </summary>
        public uint Min;
        public DateTime issueDate;
        public DateTime lastTransDate;
        public CardID() { }
    }
}
