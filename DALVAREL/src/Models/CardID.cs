/*
 * Holds card identity and dates as plain fields; a default instance has zero numbers and
 * DateTime.MinValue dates.
 */
using System;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct CardID
    {
        public byte CompID;
        public byte CardFun;
        public byte mode;
        public uint CardNo;
        public uint Min;
        public DateTime IssueDate;
        public DateTime LastTransDate;


    }
    // ReSharper restore InconsistentNaming



}
