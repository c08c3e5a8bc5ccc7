/*
 * Picks the system date layout or one of three fixed field orders.
 */
namespace BridaNo
{
    public enum eDateFormat:int
    {
        System = 0,
        yyyy_MM_dd = 1,
        MM_dd_yyyy = 2,
        dd_MM_yyyy = 3,
    }
}
