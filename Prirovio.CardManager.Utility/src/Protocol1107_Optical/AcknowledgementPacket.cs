using Prirovio.CardManager.Core.Enums.Meter;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the user to acknowledge the Identification packet and proceed in communication with optical port
    /// </summary>
    public class AcknowledgementPacket : UserPacket
    {
        private BaudRates baudRate;
        private Modes mode;

        public AcknowledgementPacket(BaudRates BaudRate, Modes Mode)
        {
            baudRate = BaudRate;
            mode = Mode;
        }

        public override byte[] ComposePacket()
        {
            // Six bytes: ACK (0x06), '0', the baud digit, the mode digit, then CR LF.
            byte[] array = new byte[6];

            array[0] = (byte)6;
            array[1] = (byte)'0';
            // Each enum value must lie between 0 and 9. A multi-digit value makes char.Parse
            // throw.
            array[2] = (byte)char.Parse(((int)baudRate).ToString());
            array[3] = (byte)char.Parse(((int)mode).ToString());
            array[4] = (byte)'\r';
            array[5] = (byte)'\n';

            return array;
        }
    }
}
