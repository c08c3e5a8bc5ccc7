using System;
using System.Collections.Generic;
using Prirovio.CardManager.Core.Enums.Meter;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is set from the user to enter the token and write ERC to the smart meter
    /// </summary>
    public class DataCommandPacket : UserDataPacket
    {
        /// <summary>
        /// Type 1 carries the caller's command block, for example token entry, after the operator
        /// id.
        /// </summary>
        private const int Type = 1;

        private byte[] commandsBlock;
        private ushort operatorId;
        private EndianTypes endianType;

        public DataCommandPacket(byte[] CommandsBlock, ushort OperatorId,EndianTypes EndianType)
        {
            this.commandsBlock = CommandsBlock;
            this.operatorId = OperatorId;
            this.endianType = EndianType;
        }
        /// <summary>
        /// This methods returns the commandsBlock preceded by 2 bytes for length, 1 byte for type and 2 bytes for operatorID, wrapped with the data packet prefix and postfix
        /// </summary>
        /// <returns></returns>
        public override byte[] ComposePacket()
        {
            List<byte> data = new List<byte>();
   
            // 2 bytes
            int length = commandsBlock.Length + 2 + 1 + 2;
            data.Add((byte)length);
            data.Add((byte)(length >> 8));

            //1 byte
            data.Add((byte)Type);

            //2 bytes
            data.Add((byte)(endianType == EndianTypes.LittleEndian ? operatorId : operatorId >> 8));
            data.Add((byte)(endianType == EndianTypes.LittleEndian ? operatorId >> 8 : operatorId));
            
            //commandsBlock
            data.AddRange(commandsBlock);

            byte[] packet = AddDataPacketPrefixAndPostfix(data.ToArray());
            return packet;
        }
    }
}
