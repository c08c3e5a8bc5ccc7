namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the user to meter to signal the start of communication
    /// </summary>
    public class RequestPacket : UserPacket
    {
        /// <summary>
        /// This methods returns an array of bytes representing this method
        /// </summary>
        /// <returns></returns>
        public override byte[] ComposePacket()
        {
            // The fixed five-byte sign-on "/?!" CR LF. It has no device address, so it goes to
            // whichever meter is on the port.
            byte[] array = new byte[5];

            array[0] = (byte)'/';
            array[1] = (byte)'?';
            array[2] = (byte)'!';
            array[3] = (byte)'\r';
            array[4] = (byte)'\n';

            return array;
        }
    }
}
