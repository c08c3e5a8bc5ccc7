/*
 * Frame handling results: OK is zero, and each other value names one failure.
 */
namespace BridaNo
{
    public enum eFrameError :int
    {
        OK= 0x00,
        InvalidFrame=0x01,
        ErrorCtrlCode= 0x02,
        InvalidDI=0x03,
        InvalidDataLength = 0x04,
        InvalidDataFormat = 0x05,
        InvalidPWD=0x06,
        OperateFailed=0x07,
    }
}
