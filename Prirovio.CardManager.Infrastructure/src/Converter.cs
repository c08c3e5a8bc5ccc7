using System;

namespace Prirovio.CardManager.Infrastructure
{
    /// <summary>
    /// Integers to bytes in the order a meter or card expects: little endian unless bigEndian.
    /// </summary>
    public static class Converter
    {
        public static byte[] GetBytes(uint value, bool bigEndian) => Order(BitConverter.GetBytes(value), bigEndian);

        public static byte[] GetBytes(ushort value, bool bigEndian) => Order(BitConverter.GetBytes(value), bigEndian);

        public static byte[] GetBytes(int value, bool bigEndian) => Order(BitConverter.GetBytes(value), bigEndian);

        private static byte[] Order(byte[] bytes, bool bigEndian)
        {
            if (bigEndian == BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }
    }
}
