/*
 * Holds a price schedule: monthly fee and step fee arrays, per-meter fees, sewage percentage and
 * price, step prices with step maxima, and an application date; the arrays stay null until a
 * caller assigns them.
 */
using System;

namespace BridaNo
{
    public class PriceSched
    {
        public ushort[] monthFees;
        public ushort[] monthStepFees;
        public byte monthFeesOptions;
        public ushort perMeterFees;
        public ushort pricing;
        public byte swgPerCent;
        public ushort swgPrice;
        public DateTime appDate;

        public ushort[] aPrice;
        public ushort[] aStepMax;

        public byte noOfUnitsIncludedInCalc;
        public PriceSched() { }

    }
}
