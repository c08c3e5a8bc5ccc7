/*
 * Carries a card's identifying header, holding function, number, mode and action bytes, a command
 * count and three optional dates that start as null.
 */
using System;

namespace Template1.Water
{
    public class CardIdentifiersData
    {
        public byte CardFun { set; get; }
        public uint CardNo { set; get; }
        public uint Min { set; get; }
        public byte mode { set; get; }
        public DateTime? lastTransactionDate { set; get; }
        public DateTime? IssueDate { set; get; }
        public byte MeterActions { set; get; }
        public short commandsCount { set; get; }

        public DateTime? configurationDate { set; get; }
    }
}
