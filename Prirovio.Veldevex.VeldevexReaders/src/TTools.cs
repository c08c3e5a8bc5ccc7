using System;
using System.Linq;
using System.Text;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Hex text to bytes and back, in the spaced form the reader commands are written in.
    /// </summary>
    public static class TTools
    {
        /// <summary>
        /// Reads hex digits two by two into Buffer, skipping whatever else stands between them:
        /// "FF B0 00" and "FFB000" both give FF B0 00. Returns the number of bytes written.
        /// </summary>
        public static int HexStringToByteArray(string HexString, byte[] Buffer)
        {
            string digits = new string(HexString.Where(Uri.IsHexDigit).ToArray());
            int count = digits.Length / 2;
            for (int i = 0; i < count; i++)
            {
                Buffer[i] = Convert.ToByte(digits.Substring(i * 2, 2), 16);
            }
            return count;
        }

        /// <summary>
        /// The first Count bytes as upper-case hex, one space between bytes.
        /// </summary>
        public static string ByteArrayToHexString(byte[] Buffer, int Count)
        {
            return ByteArrayToHexStringSplitter(Buffer, (uint)Count, 0);
        }

        /// <summary>
        /// Count bytes from Offset as upper-case hex, one space between bytes: "3B 8F 80".
        /// </summary>
        public static string ByteArrayToHexStringSplitter(byte[] Buffer, uint Count, int Offset)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                text.Append(i == 0 ? "" : " ").Append(Buffer[Offset + i].ToString("X2"));
            }
            return text.ToString();
        }
    }
}
