/*
 * Holds a reading, twelve monthly consumption values marshaled inline, and a negative quantity
 * total.
 */
using System.Runtime.InteropServices;

namespace Template1.Models
{
    public struct ReadingsQty
    {
        public double reading;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public double[] monthConusmption;
        public double quantityTotalNeg;
    }
}
