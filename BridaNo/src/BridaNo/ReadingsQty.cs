/*
 * Holds a reading, a per-month consumption array and a negative total quantity.
 */
namespace BridaNo
{
    public class ReadingsQty
    {
        public double reading;
        public double[] monthConusmption;
        public double quantityTotalNeg;
        public ReadingsQty() { }
    }
}
