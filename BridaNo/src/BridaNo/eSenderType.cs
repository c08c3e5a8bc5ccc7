/*
 * Identifies which party sent a message: master, meter or CIU.
 */
namespace BridaNo
{
    public enum eSenderType : int
    {
        Master=0x00,
        Meter=0x01,
        CIU=0x02,//浙江水表阀板控制器，CIU就是阀板控制器
    }
}
