namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct ThisCreditInfo
    {
        /// <summary>
        /// chargeNo is a uint, so it can reach 4294967295.
        /// </summary>
        public double chargeAmount;
        public byte cutOffWarnLmt;
        public uint chargeNo;



    }
    // ReSharper restore InconsistentNaming



}
