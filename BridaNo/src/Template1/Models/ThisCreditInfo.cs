/*
 * Holds a charge amount, a cutoff warning limit byte and a charge number.
 */
using System;

namespace Template1.Models
{
    public struct ThisCreditInfo
    {
        public Double chargeAmount;
        public Byte cutOffWarnLmt;
        public uint chargeNo;
    }
}
