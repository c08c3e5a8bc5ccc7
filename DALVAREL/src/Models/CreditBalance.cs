/*
 * Holds credit amounts as doubles, plus a twelve-element usedMonthly array. The array's MarshalAs
 * size applies only to interop, so usedMonthly stays null until assigned.
 */
using System.Runtime.InteropServices;
using System;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct CreditBalance
    {
        public double remainCredit;
        public double overDraftCredit;
        public double consumedCredit;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public double[] usedMonthly;
        public double cumlativeCharge;
        public DateTime appDate;
    }
    // ReSharper restore InconsistentNaming



}
