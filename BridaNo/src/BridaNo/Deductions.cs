/*
 * Holds one month's fees together with its month number and application date.
 */
using System;

namespace BridaNo
{
    public class Deductions
    {
        public double monthFees;
        public DateTime appDate;
        public byte month;
        public Deductions() { }
    }
}
