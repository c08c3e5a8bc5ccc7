namespace Prirovio.CardManager.Core.Models.PacketModels
{
    /// <summary>
    /// A packet received from a meter.
    /// </summary>
    public class MeterPacket
    {
        protected readonly byte[] packetArray;

        public MeterPacket(byte[] PacketArray)
        {
            packetArray = PacketArray;
        }
    }
}
