/*
 * Holds tariff data: a two-element fee array, sixteen step fees, sixteen prices and sixteen step
 * maxima, plus sewage values, options and an application date. Prices are ushort, so each ranges
 * from 0 to 65535, and every array field stays null until assigned.
 */
using System.Runtime.InteropServices;
using System;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct PriceSched
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] monthFees;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] monthStepFees;
        public byte monthFeesOptions;
        public ushort perMeterFees;
        public ushort pricing;
        public byte swgPercent;
        public ushort swgPrice;
        public DateTime appDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] aPrice;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] aStepMax;
        public byte noOfUnitsIncludedInCalc;
       
    }
    // ReSharper restore InconsistentNaming



}
