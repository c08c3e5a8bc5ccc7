/*
 * Groups one client's identifier, category, activity, service byte and unit count.
 */
namespace BridaNo
{
    public class ClientID
    {
        public uint clientID;
        public byte clientCat;
        public byte clientActivity;
        public byte sewdgeSrv;
        public ushort noOfUnits;
        public ClientID() { }
    }
}
