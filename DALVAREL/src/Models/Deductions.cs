using System;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct Deductions
    {
        /// <summary>
        /// monthFees is a double, so fractional fees are kept.
        /// </summary>
        public double monthFees;
        public DateTime appDate;



        /// <summary>
        /// A byte holds 0 to 255; the range of valid month values is not checked here.
        /// </summary>
        public byte month;
    }
    // ReSharper restore InconsistentNaming


}
