/*
 * Parses and validates the meter's 16-byte identification reply: a '/' and three fixed letters,
 * one baud rate digit at byte 4, the meter id in bytes 5 to 13, then CR LF.
 * CheckIdentificationPacket needs to pass before the constructor runs, since the constructor reads
 * the digit without checks and int.Parse throws on a non-digit.
 */
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Core.Models.PacketModels;
using System;


namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the smart meter to inform the user about the meter baudrate
    /// </summary>
    public class IdentificationPacket :MeterPacket
    {
        public const int PacketSize = 16;
        private const int baudRateIndex = 4;

        private BaudRates baudRate;
        public BaudRates BaudRate { get { return baudRate; } }

        public IdentificationPacket(byte[] PacketArray) : base(PacketArray)
        {
            baudRate = (BaudRates)int.Parse(((char)PacketArray[baudRateIndex]).ToString());
        }

        public static long CheckIdentificationPacket(byte[] Packet)
        {
            if (Packet.Length != PacketSize)
                return -1;

            if (Packet[0] != (byte)'/')
                return -1;
            if (Packet[1] != (byte)'S')
                return -1;
            if (Packet[2] != (byte)'E')
                return -1;
            if (Packet[3] != (byte)'E')
                return -1;

            // A non-digit at byte 4 returns -1 here.
            int baudDigit;
            if (!int.TryParse(((char)Packet[4]).ToString(), out baudDigit) || !Enum.IsDefined(typeof(BaudRates), baudDigit))
                return -1;

            if (Packet[Packet.Length - 2] != (byte)'\r')
                return -1;

            if (Packet[Packet.Length - 1] != (byte)'\n')
                return -1;

            // The nine characters between the baud digit and CR LF form the id; a non-numeric id
            // returns -1, otherwise the parsed number is returned, so callers test for -1 rather
            // than a bool.
            string MeterId = "";
            for (int i = 5; i < Packet.Length - 2; i++)
                MeterId += ((char)Packet[i]).ToString();

            long MeterIdLong;
            if (!long.TryParse(MeterId, out MeterIdLong))
                return -1;

            return MeterIdLong;
        }
    }
}
