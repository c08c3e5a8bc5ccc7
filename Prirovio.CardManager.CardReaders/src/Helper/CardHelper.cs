/*
 * Converts between byte arrays and uppercase hex text. Bytes become two hex digits each, and text
 * is parsed two characters at a time, with each character turned into one nibble by
 * GetHexBitsValue.
 */
using System;
using static System.Environment;
using System.Text;
using System.Windows;

namespace Prirovio.CardManager.CardReaders.Helper
{
    internal sealed class CardHelper
    {
        public static string ByteArrayToString(byte[] data)
        {
            // A null array gives an empty string. For example, { 0x0A, 0xFF } gives "0AFF".
            StringBuilder sb = data != null ? new StringBuilder(data.Length * 2) : new StringBuilder();
            if (data != null)
                for (int i = 0; i < data.Length; ++i) sb.AppendFormat("{0:X02}", data[i]);
            return sb.ToString();
        }
        public static byte GetHexBitsValue(byte ch)
        {
            byte returnValue = 0;
            if (ch >= '0' && ch <= '9')
                returnValue = (byte)(ch - '0');
            if (ch >= 'A' && ch <= 'F')
                returnValue = (byte)(ch - '7');
            if (ch >= 'a' && ch <= 'f')
                returnValue = (byte)(ch - 'W');
            return returnValue;
        }
        public static byte[] ToDigitsBytes(string theHex)
        {
            byte[] tmpBuffer = new byte[theHex.Length / 2 + (theHex.Length % 2 > 0 ? 1 : 0)];
            for (int dataIndex = 0; dataIndex < tmpBuffer.Length; dataIndex++)
            {
                char ch_1 = theHex[dataIndex * 2];
                // Odd-length text pads the last nibble with '0', so "ABC" gives 0xAB, 0xC0. Null
                // text throws on Length.
                char ch_2 = dataIndex * 2 + 1 < theHex.Length ? theHex[dataIndex * 2 + 1] : '0';
                int value_1 = GetHexBitsValue((byte)ch_1);
                int value_2 = GetHexBitsValue((byte)ch_2);
                tmpBuffer[dataIndex] = (byte)((value_1 << 4) + value_2);
            }

            return tmpBuffer;
        }
    }
}
