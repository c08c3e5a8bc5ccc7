/*
 * Two card key kinds, stored as the raw values 0x00 and 0x04.
 */
namespace BridaNo
{
    public enum eKeyType:int
    {
        KeyA=0x00,
        KeyB=0x04
    }
}
