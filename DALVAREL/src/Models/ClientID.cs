namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct ClientID
    {
        /// <summary>
        /// In a default instance every field is zero.
        /// </summary>
        public uint clientID;
        public byte clientCat;

        public byte clientActivity;
        public byte sewdgeSrv;

        public ushort noOfUnits;
    }
    // ReSharper restore InconsistentNaming

}
