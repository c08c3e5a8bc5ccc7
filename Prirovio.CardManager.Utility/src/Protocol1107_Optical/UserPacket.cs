/*
 * Abstract packet base; each subclass builds its own bytes in ComposePacket.
 */
using Prirovio.CardManager.Core.Models.PacketModels;
using System.IO.Ports;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    public abstract class UserPacket : IPacket
    {
        public abstract byte[] ComposePacket();
    }
}
