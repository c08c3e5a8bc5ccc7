/*
 * Frame direction: zero for sending to the slave, one for receiving from it.
 */
namespace BridaNo
{
     /// <summary>
    /// 枚举：传输方向
    /// </summary>
    public enum eTransmitDirection : int
    {
        SendToSlave = 0,
        ReceiveFromSlave = 1
    }
}
