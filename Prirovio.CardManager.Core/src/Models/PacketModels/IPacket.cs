namespace Prirovio.CardManager.Core.Models.PacketModels
{
    /// <summary>
    /// A packet the probe sends to a meter.
    /// </summary>
    public interface IPacket
    {
        byte[] ComposePacket();
    }
}
