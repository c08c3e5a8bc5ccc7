/*
 * Seven scale steps from 0.001 to 1000, each index one power of ten higher.
 */
namespace BridaNo
{
    public enum eRateType : int
    {
        Rate_0_001 = 0,
        Rate_0_01 = 1,
        Rate_0_1 = 2,
        Rate_1 = 3,
        Rate_10 = 4,
        Rate_100 = 5,
        Rate_1000 = 6,
    }
}
