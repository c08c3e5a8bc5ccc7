using System;
using System.Collections.Generic;
using Prirovio.CardManager.Infrastructure;
using Prirovio.CardManager.Core.Enums.Meter;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the user to authenticate the user and player the packet sequence
    /// </summary>
    public class DataAuthenticationPacket : UserDataPacket
    {
        /// <summary>
        /// Type 2 is authentication. The block is 14 bytes: length(2), type(1), meter id(4),
        /// department(2), operator(2), then day, month and year at one byte each. The ids are in the
        /// meter's byte order; the length is little endian.
        /// </summary>
        private const int Type = 2;

        private EndianTypes endianType;
        private uint meterId;
        private ushort departmentId;
        private ushort operatorId;
        private byte day;
        private byte month;
        private byte year;

        public DataAuthenticationPacket(EndianTypes EndianType, uint MeterId, ushort DepartmentId, ushort OperatorId, byte Day, byte Month, byte Year)
        {
            this.endianType = EndianType;
            this.meterId = MeterId;
            this.departmentId = DepartmentId;
            this.operatorId = OperatorId;
            this.day = Day;
            this.month = Month;
            this.year = Year;
        }

        public override byte[] ComposePacket()
        {
            List<byte> data = new List<byte>();
            
            //2 bytes
            ushort length = 14;
            // The length is written little-endian, as in every data packet.
            data.Add((byte)length);
            data.Add((byte)(length >> 8));

            //1 byte
            data.Add((byte)Type);

            //4 bytes
            data.AddRange(Converter.GetBytes(meterId, endianType == EndianTypes.BigEndian));
            //2 bytes
            data.AddRange(Converter.GetBytes(departmentId, endianType == EndianTypes.BigEndian));
            //2 bytes
            data.AddRange(Converter.GetBytes(operatorId, endianType == EndianTypes.BigEndian));
            //1 byte
            data.Add(day);
            //1 byte
            data.Add(month);
            //1 byte
            data.Add(year);

            byte[] packet = AddDataPacketPrefixAndPostfix(data.ToArray());
            return packet;
        }
    }
}
