/*
 * Holds a reading, a twelve-element consumption array that stays null until assigned, and a
 * negative-quantity total.
 */
using System.Runtime.InteropServices;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct ReadingsQty
    {
        public double reading;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public double[] monthConusmption;
   
        public double quantityTotalNeg;
    }
    // ReSharper restore InconsistentNaming
}
