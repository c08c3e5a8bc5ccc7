using Prirovio.CardManager.Core.Enums.Meter;
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace Prirovio.CardManager.Infrastructure
{
    /// <summary>
    /// Byte, hex and card-layout helpers shared by the readers, the card manager and the meter
    /// packets. Hex strings are upper case, two digits a byte, with no separators.
    /// </summary>
    public static class GeneralUtility
    {
        /// <summary>
        /// First firmware number counted as new firmware, the same boundary the template code
        /// draws between old firmware and firmware 265.
        /// </summary>
        private const int NewFirmwareNumber = 265;

        public static uint ReadFromByteArray(byte[] arr, int index, int length, EndianTypes endianType)
        {
            uint value = 0;
            for (int i = 0; i < length; i++)
            {
                int position = endianType == EndianTypes.BigEndian ? index + i : index + length - 1 - i;
                value = (value << 8) | arr[position];
            }
            return value;
        }

        /// <summary>
        /// The bytes as single-byte characters, without the NUL padding at the end.
        /// </summary>
        public static string ConvertBytesToString(byte[] arr, int index, int length)
        {
            return Encoding.GetEncoding(28591).GetString(arr, index, length).TrimEnd('\0');
        }

        public static DateTime GetRTCDateTime()
        {
            return DateTime.Now;
        }

        public static bool MeterContainsNewFirmware(MeterModelCode meterType, int firmwareVersionNumber, MeterProtocolsEnum protocol)
        {
            return firmwareVersionNumber >= NewFirmwareNumber;
        }

        /// <summary>
        /// The absolute block numbers of a Mifare sector, as hex: sectors 0-31 have 4 blocks,
        /// sectors 32-39 (4K cards) have 16, the last one being the sector trailer.
        /// </summary>
        public static ArrayList GetSectorBlocks(byte sector)
        {
            int first = sector < 32 ? sector * 4 : 128 + (sector - 32) * 16;
            int count = sector < 32 ? 4 : 16;
            ArrayList blocks = new ArrayList();
            for (int block = first; block < first + count; block++)
                blocks.Add(block.ToString("X2"));
            return blocks;
        }

        public static int HexToDecimal(string hex)
        {
            return Convert.ToInt32(hex, 16);
        }

        public static string ToHexString(this byte[] data)
        {
            return data == null ? "" : BitConverter.ToString(data).Replace("-", "");
        }

        public static string ToHexString(byte value)
        {
            return value.ToString("X2");
        }

        public static byte[] ToDigitsBytes(this string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        public static string RemoveWhiteSpaces(this string text)
        {
            return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Pads hex data on the right with '0' up to totalLength characters.
        /// </summary>
        public static string CompleteWithZeros(string hex, int totalLength)
        {
            return hex.PadRight(totalLength, '0');
        }

        /// <summary>
        /// The first length bytes as hex, one space after each byte.
        /// </summary>
        public static string HexDump(ref byte[] data, int length)
        {
            return string.Concat(data.Take(length).Select(b => b.ToString("X2") + " "));
        }

        /// <summary>
        /// Parses hex text (spaces allowed) into dest, enlarging it when it is too short. Returns
        /// the number of bytes, or 0 when the text is empty or not hex.
        /// </summary>
        public static int StrToArray(ref byte[] dest, string hex)
        {
            string digits = (hex ?? "").RemoveWhiteSpaces();
            if (digits.Length == 0 || digits.Length % 2 != 0 || !digits.All(Uri.IsHexDigit))
                return 0;
            byte[] bytes = digits.ToDigitsBytes();
            if (dest == null || dest.Length < bytes.Length)
                dest = new byte[bytes.Length];
            Array.Copy(bytes, dest, bytes.Length);
            return bytes.Length;
        }

        /// <summary>
        /// Normalises hex text in place: no white space or dashes, upper case.
        /// </summary>
        public static void ConvertHex(ref string hex)
        {
            hex = hex.RemoveWhiteSpaces().Replace("-", "").ToUpperInvariant();
        }
    }
}
