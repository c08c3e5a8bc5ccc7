/*
 * Holds remaining, overdraft and consumed credit, a per-month usage array, cumulative charge and
 * an application date.
 */
using System;

namespace BridaNo
{
    public class CreditBalance
    {
        public double remainCredit;
        public double overDraftCredit;
        public double consumedCredit;
        public double[] usedMonthly;

        public double cumlativeCharge;
        public DateTime appDate;

        public CreditBalance() { }
    }
}
