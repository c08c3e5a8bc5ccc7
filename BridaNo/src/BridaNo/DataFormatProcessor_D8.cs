/*
 * Converts between 16-bit integers, byte arrays, ASCII text and hexadecimal strings through static
 * helpers that share no state beyond a constant set of hex digits. A flag on each call chooses the
 * byte order. The integer helpers read and write the high byte first unless lowfirst is true. The
 * hex helpers keep array order unless their flag is false, in which case ReverseHexString or
 * Array.Reverse flips the byte order. Several paths report invalid input by returning 0, an empty
 * string, null or false instead of throwing.
 */
using System;
using System.Text;
namespace BridaNo
{
    /// <summary>
    /// Provide common converting functions
    /// </summary>
    public class DataFormatProcessor_D8
    {
        #region Const and static readonly value

        /// <summary>
        /// 0123456789ABCDEFabcdef
        /// </summary>
        private const string Const_HEXStringElements = "0123456789ABCDEFabcdef";

        #endregion

        #region public process functions

        /// <summary>
        /// 2Byte int转成int
        /// </summary>
        /// <param name="bytes">待转换数据</param>
        /// <param name="lowfirst">是否填充高位字节，默认false</param>
        /// <returns>转换结果,2Byte的int</returns>
        public static int BytesToInt16(byte[] bytes, bool lowfirst = false)
        {
            return BytesToInt16(bytes, 0, lowfirst);
        }

        /// <summary>
        /// 2Byte int转成sort
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="startidx">开始下标</param>
        /// <param name="lowfirst">是否填充高位字节，缺省为false</param>
        /// <returns>转换的结果，如果不符合long，返回0</returns>
        public static int BytesToInt16(byte[] bytes, int startidx, bool lowfirst = false)
        {
            // Needs two bytes starting at startidx. A null array, a negative start or a start too
            // near the end returns 0, which looks the same as decoding the bytes {0x00, 0x00}.
            if (bytes == null || startidx < 0 || (startidx + 2) > bytes.Length)
            {
                return (int)0;
            }

            int retint = 0;
            // The bytes are combined without sign extension, so the result is always 0..65535.
            // Example {0x12, 0x34}: high-first gives 0x1234 = 4660, and lowfirst gives 0x3412 =
            // 13330.
            if (lowfirst)
            {
                retint = (bytes[startidx] + (bytes[startidx + 1] << 8));
            }
            else
            {
                retint = ((bytes[startidx] << 8) + bytes[startidx + 1]);
            }

            return retint;
        }

        /// <summary>
        /// int（2Byte）转byte[2]
        /// </summary>
        /// <param name="val">待转换的数据</param>
        /// <param name="bytes">转换的结果</param>
        /// <param name="start">转换到的开始下标</param>
        /// <param name="lowfirst">是否填充高位字节，缺省为false</param>
        public static void Int16ToBytes(int val, ref byte[] bytes, int start, bool lowfirst = false)
        {
            // If the array is missing or too short for two bytes at start, the caller's reference
            // is replaced by a new zeroed array of length start + 2. Earlier contents are not
            // carried over.
            if (bytes == null || bytes.Length < 2 || bytes.Length < (start + 2))
            {
                bytes = new byte[start+2];
            }

            // Only the low 16 bits of val are kept. The low byte is written first, and the pair is
            // swapped for high-first order. Example: 0x1234 gives {0x34, 0x12}, which is reversed
            // to {0x12, 0x34} when lowfirst is false.
            bytes[start] = (byte)(val & 0xFF);
            bytes[start + 1] = (byte)((val >> 8) & 0xFF);

            if (!lowfirst)
            {
                Array.Reverse(bytes, start, 2);
            }
        }

        /// <summary>
        /// int（2Byte）转byte[2]
        /// </summary>
        /// <param name="val">待转换的数据</param>
        /// <param name="bytes">转换的结果</param>
        /// <param name="lowfirst">是否填充高位字节，缺省为false</param>
        public static void Int16ToBytes(int val, ref byte[] bytes, bool lowfirst = false)
        {
            Int16ToBytes(val, ref bytes, 0, lowfirst);
        }

        /// <summary>
        /// 字符串转对应的ASCII码，不足2位，高8bits不足补0
        /// </summary>
        /// <param name="str">待转换的字符串</param>
        /// <returns>ASCII码数组</returns>
        public static byte[] StringToASCIIBytes(string str)
        {
            // The .NET ASCII encoding writes one byte per character and replaces characters
            // outside 7-bit ASCII with '?'.
            return System.Text.Encoding.ASCII.GetBytes(str);
        }

        /// <summary>
        /// ASCII码数组转ASCII串String
        /// </summary>
        /// <param name="ASCIIBytes">待转换的ASCII码数据</param>
        /// <returns>转换后的ASCII串String</returns>
        public static string ASCIIBytesToString(byte[] ASCIIBytes)
        {
            // Bytes above 0x7F decode to '?' under the .NET ASCII encoding.
            return System.Text.Encoding.ASCII.GetString(ASCIIBytes);
        }

        /// <summary>
        /// byte[]转16进制方式转成String
        /// </summary>
        /// <param name="bytes">待转换数据</param>
        /// <param name="lowfirst">是否填充高位方式</param>
        /// <returns>返回16进制的字符串</returns>
        public static string BytesToHexString(byte[] bytes, bool lowfirst = true)
        {
            // Null or empty input gives an empty string rather than an exception.
            if (bytes == null || bytes.Length < 1)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(bytes.Length * 2); // length of double the bytes length
            foreach (byte b in bytes)
            {
                // X2 yields two upper-case digits per byte, so {0x01, 0xAB} becomes "01AB".
                sb.Append(b.ToString("X2"));
            }

            string hex = sb.ToString();

            // 反转字符串
            if (!lowfirst)
            {
                // The reversal works on two-character pairs, so it flips byte order: "01AB"
                // becomes "AB01". The return value can be ignored because hex is never empty here.
                ReverseHexString(ref hex);
            }

            return hex;
        }

        /// <summary>
        /// 反转16进制字符串，按照每两位反转
        /// </summary>
        /// <param name="hexstr">待转换的字符串</param>
        /// <returns>是否转换成功</returns>
        public static bool ReverseHexString(ref string hexstr)
        {
            // An empty string returns false and is left unchanged.
            if (hexstr.Length < 1)
            {
                return false;
            }

            // 1位长度的，高位填0
            if (hexstr.Length % 2 != 0)
            {
                // An odd length gets a leading zero first so every pair is complete. For example,
                // "ABC" becomes "0ABC" and then "BC0A".
                hexstr = "0" + hexstr;
            }

            // 反转
            var sb = new StringBuilder(hexstr.Length);
            // Walks the pairs from the end backwards and appends each pair whole, so the two
            // digits inside a byte keep their order.
            for (int i = hexstr.Length - 2; i >= 0; i -= 2)
            {
                sb.Append(hexstr.Substring(i, 2));
            }

            hexstr = sb.ToString();
            return true;
        }

        /// <summary>
        /// 转16进制字符串为数值字符串。格式：每2个16进制转换为1个0-255的10进制数值。
        /// 如果字符串长度为奇数，会在头方添1个0
        /// </summary>
        /// <param name="hexstr">待转换的字符串</param>
        /// <param name="lowbytesfirst">是否低字节优先，string从头开始取</param>
        /// <returns>转换后的byte数组</returns>
        public static byte[] HexStringToBytes(string hexstr, bool lowbytesfirst = true)
        {
            byte[] retdata = null;

            // Returns null whenever the out overload reports failure.
            HexStringToBytes(hexstr, out retdata, lowbytesfirst);
            return retdata;
        }

        /// <summary>
        /// 转16进制字符串为数值字符串。格式：每2个16进制转换为1个0-255的10进制数值。
        /// 如果字符串长度为奇数，会在头方添1个0
        /// </summary>
        /// <param name="hexstr">待转换的字符串</param>
        /// <param name="bytes">转换后的数据</param>
        /// <param name="lowbytesfirst">是否低字节优先，string从头开始取</param>
        /// <returns>是否转换成功</returns>
        public static bool HexStringToBytes(string hexstr, out byte[] bytes, bool lowbytesfirst = true)
        {
            // bytes stays null on every failure path below.
            bytes = null;

            //空值去除
            hexstr = hexstr.Trim();

            //"00 01 01 02" --> "00010102"
            hexstr = hexstr.Replace(" ", "");

            // Every occurrence of each prefix is removed, not only a leading one, so "0x01 0x02"
            // becomes "0102". Trim removes whitespace other than spaces only at the ends.
            hexstr = hexstr.Replace("0x", "");
            hexstr = hexstr.Replace("0X", "");

            // After stripping, an odd length or fewer than two characters returns false. No zero
            // padding happens on this path.
            if (hexstr == null || hexstr.Length < 2 || hexstr.Length % 2 == 1)
            {
                return false;
            }

            int len = hexstr.Length / 2;
            bytes = new byte[len];

            string tmp = string.Empty;
            int idx1 = 0;
            int idx0 = 0;
            // Pair i covers characters 2i and 2i + 1, and it becomes byte i.
            for (int i = 0; i < len; i++)
            {
                // 2位成一组，依次取下去
                tmp = hexstr.Substring(i * 2, 2);

                // 检查是否符合格式
                idx0 = Const_HEXStringElements.IndexOf(tmp[0]);
                // Both characters are checked against the digit set first, so Convert.ToByte is
                // only reached with valid hex and does not throw on a bad digit.
                idx1 = Const_HEXStringElements.IndexOf(tmp[1]);
                if (idx0 < 0 || idx1 < 0)
                {
                    // The partly filled array is dropped, so a failed parse never hands back
                    // partial data.
                    bytes = null;
                    return false;
                }

                // 得到结果
                bytes[i] = Convert.ToByte(tmp, 16);
            }

            // When lowbytesfirst is false, the whole array is reversed: "0102" yields {0x02,
            // 0x01}.
            if (!lowbytesfirst)
            {
                Array.Reverse(bytes);
            }
            return true;
        }

        #endregion
    }
}
