using System;
using System.Runtime.InteropServices;

namespace Template1.Models
{
    /// <summary>
    /// Tariff and fee schedule record. Each array field must be allocated to its SizeConst length
    /// before marshalling, or the layout will not match.
    /// </summary>
    public struct PriceSched
    {
        // MONTHLY FEES AND OPTIONS
        // --------------------
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] monthFees; //[2];             /* USER DEF FEES AFTER MONTH 0:SM,1:DG */
        /// <summary>
        /// Sixteen entries, the same count as aPrice and aStepMax.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] monthStepFees; //[16];            /* FIXED STEP MONTH MONEY ABOVE STEP 0:SM,1:DG */
        /// <summary>
        /// The high nibble selects the counter start and the low nibble selects the fee type. For
        /// example, 0x12 means the hookup counter starts and fees are counted by category.
        /// </summary>
        public Byte monthFeesOptions;       /* AAAA | BBBB -
                                               AAAA = Start Counter:
                                               0 = HOOKUP, Activity, Category counter start.
                                               1 = HOOKUP counter start.
                                               2 = Activity, Category counter start.
                                               BBBB = USER DEF FEES AFTER[SM | DG]
                                               0 = NONE
                                               1 = Activity fees - count by Activity count.
                                               2 = Category fees - count by Category count.
                                               3 = Cust fees - count by Category and Activity count.
                                               4 = User Defined fees - count by Category and Activity count. */

        // Money for consumption (for all steps)
        // --------------------
        public ushort perMeterFees;         /* money for consumption linear  - CALCULATED by kWh (long)  */
        public ushort pricing;              /* definition which SWE and SWG has to use.                  */

        // Money added to the bill
        // -------------------
        public Byte swgPercent;             /* For EDC Extra consumption plus. - CALCULATED by kW (uint) */
        public ushort swgPrice;             /* for Client -                      CALCULATED by kW (uint) */

        //  Changes in the Tariff
        // ---------------------
        public DateTime appDate;            /* next date that prices are applied               */
        /// <summary>
        /// aPrice and aStepMax are parallel: entry i gives the price and the maximum for future
        /// step i.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] aPrice;             /*  16 future prices                               */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public ushort[] aStepMax;           /*  16 future Step Maximums                        */
        public Byte noOfUnitsIncludedInCalc;/* No of consumed units included in calc of one step */
    }
}
