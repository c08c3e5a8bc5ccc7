/*
 * Byte-level helpers shared by the frame builders. They convert hex text to bytes and split an int
 * into two bytes. They also marshal structs to and from raw bytes and flatten MeterData arrays
 * into one buffer. The flattening first sums sizes from ReturnDataMapSize and then copies each
 * part at a running offset. Bit and enum-description utilities round out the class, and no method
 * keeps state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DALVAREL.Enums;
using DALVAREL.Models;

namespace Template1.Common
{
    public static class CommonOperations
    {
        /// <summary>
        /// Packs character pairs into bytes, high nibble first; an odd-length string is padded with
        /// '0', so "ABC" gives {0xAB, 0xC0}. Characters that are not hex digits count as 0.
        /// </summary>
        public static byte[] ToDigitsBytes(string theHex)
        {
            byte[] thedigitsBytes = new byte[theHex.Length / 2 + (theHex.Length % 2 > 0 ? 1 : 0)];

            for (int i = 0; i < thedigitsBytes.Length; i++)
            {
                char first = theHex[i * 2];
                char second = (i * 2 + 1) < theHex.Length ? theHex[i * 2 + 1] : '0';
                int value1 = GetHexBitsValue((byte)first);
                int value2 = GetHexBitsValue((byte)second);
                thedigitsBytes[i] = (byte)((value1 << 4) + value2);
            }

            return thedigitsBytes;
        }

        /// <summary>
        /// Maps ASCII '0'-'9' to 0-9 and 'A'-'F' or 'a'-'f' to 10-15; anything else returns 0.
        /// </summary>
        public static byte GetHexBitsValue(byte ch)
        {
            byte value = 0x00;
            if (ch <= 0x39 && ch >= 0x30) value = (byte)(ch - 0x30);
            if (ch <= 0x46 && ch >= 0x41) value = (byte)(ch - 0x37);
            if (ch <= 0x66 && ch >= 0x61) value = (byte)(ch - 0x57);
            return value;
        }

        /// <summary>
        /// Splits input into a quotient and remainder by 256, so 1000 gives pos1 = 3 and pos2 =
        /// 232. Input above 65535 makes the decimal-to-byte cast throw OverflowException.
        /// </summary>
        public static void GetPositions(int input, out byte pos1, out byte pos2)
        {
            decimal div = Math.Floor((decimal)input / 256);
            decimal module = (decimal)input - (div * 256);
            pos1 = (byte)div;
            pos2 = (byte)module;
        }

        /// <summary>
        /// Marshals obj into unmanaged memory of Marshal.SizeOf bytes, copies that memory into a
        /// managed array and frees it.
        /// </summary>
        public static byte[] ConvertStructToByteArray(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(obj, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }

        /// <summary>
        /// Copies the first SizeOf(T) bytes of array into unmanaged memory and marshals them back
        /// to T; array must hold at least that many bytes.
        /// </summary>
        public static T Deserialize<T>(byte[] array) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(array, 0, ptr, size);
            T structobj = (T)Marshal.PtrToStructure(ptr, typeof(T));
            Marshal.FreeHGlobal(ptr);
            return structobj;
        }

        /// <summary>
        /// The first pass sums the total size and the second copies at a running counter. Each
        /// meter contributes its MeterID bytes, one count byte, and for each entry one name byte
        /// plus the size from ReturnDataMapSize. For example, entries named 3 and 4 add 2 +
        /// SizeOf(ClientID) + SizeOf(ThisCreditInfo).
        /// </summary>
        public static byte[] ArrayofArrayToBytes(MeterData[] array)
        {
            int total = 0;
            for (int i = 0; i < array.Length; i++)
            {
                total += Marshal.SizeOf(typeof(MeterID)) + 1;
                if (array[i].returnedMeterData != null)
                {
                    for (int j = 0; j < array[i].returnedMeterData.Length; j++)
                    {
                        total += 1 + ReturnDataMapSize(array[i].returnedMeterData[j].dataName);
                    }
                }
            }
            byte[] theReturnedbytes = new byte[total];
            int counter = 0;
            for (int i = 0; i < array.Length; i++)
            {
                byte[] temp = ConvertStructToByteArray(array[i].aMeterID);
                temp.CopyTo(theReturnedbytes, counter);
                counter += Marshal.SizeOf(typeof(MeterID));
                // Only one byte is reserved for the count, so its marshalled form is expected to
                // be a single byte.
                byte[] dataName = ConvertStructToByteArray(array[i].returnedMeterDataCount);
                dataName.CopyTo(theReturnedbytes, counter);
                counter += 1;
                if (array[i].returnedMeterData != null)
                {
                    for (int j = 0; j < array[i].returnedMeterData.Length; j++)
                    {
                        byte[] dataname = ConvertStructToByteArray(array[i].returnedMeterData[j].dataName);
                        dataname.CopyTo(theReturnedbytes, counter);
                        counter += 1;
                        byte[] data = ConvertStructToByteArray(array[i].returnedMeterData[j].dataValue);

                        data.CopyTo(theReturnedbytes, counter);
                        counter += ReturnDataMapSize(array[i].returnedMeterData[j].dataName);
                    }
                }
            }
            return theReturnedbytes;
        }

        /// <summary>
        /// Maps data names 0 to 7 to the marshalled size of their struct; any other name gives 0,
        /// so it adds no value bytes.
        /// </summary>
        public static int ReturnDataMapSize(byte datamapName)
        {
            switch (datamapName)
            {
                case 0:
                    int pricesize = Marshal.SizeOf(typeof(PriceSched));
                    return pricesize;
                case 1:
                    int deductionssize = Marshal.SizeOf(typeof(Deductions));
                    return deductionssize;
                case 2:
                    int offtimessize = Marshal.SizeOf(typeof(OffTimes));
                    return offtimessize;
                case 3:
                    int clientidSize = Marshal.SizeOf(typeof(ClientID));
                    return clientidSize;
                case 4:
                    int creditInfoSize = Marshal.SizeOf(typeof(ThisCreditInfo));
                    return creditInfoSize;
                case 5:
                    int readingqtySize = Marshal.SizeOf(typeof(ReadingsQty));
                    return readingqtySize;
                case 6:
                    int balanceSize = Marshal.SizeOf(typeof(CreditBalance));
                    return balanceSize;
                case 7:
                    int mstateSize = Marshal.SizeOf(typeof(MState));
                    return mstateSize;
                default: return 0;

            }
        }

        /// <summary>
        /// Pads the binary form to 8 characters, so pos 0 is the most significant bit. For example,
        /// 0x80 with pos 0 gives 1. A pos outside 0 to 7 throws IndexOutOfRangeException.
        /// </summary>
        public static int GetBitValue(byte source, int pos)
        {
            string bits = Convert.ToString(source, 2);

            if (bits.Length > 0)
            {
                if (bits.Length < 8)
                {
                    string temp = "";
                    for (int i = 0; i < 8 - bits.Length; i++)
                    {
                        temp += "0";
                    }
                    bits = temp + bits;
                }
            }

            return (bits[pos] == '1') ? 1 : 0;
        }

        /// <summary>
        /// Right-pads with '0' characters, so 42 and length 5 give "42000"; input already at or
        /// over the length comes back unchanged.
        /// </summary>
        public static string CompleteStringWithZeros(object input, int lengthToCompleteWith)
        {
            try
            {
                int len = input.ToString().Length;
                for (int i = 0; i < lengthToCompleteWith - len; i++)
                {
                    input = input + "0";
                }
                return input.ToString();
            }
            catch (Exception)
            {
                return input.ToString();
            }

        }

        /// <summary>
        /// The boundaries are exact: 264 maps to vBefore265, 265 to v265 and 266 to vAfter265.
        /// </summary>
        public static PrepaidGasFirmwareVersionType GetMeterFirmwareVersionType(int firmwareVersion)
        {
            if (firmwareVersion < 265) // old firmware 
            {
                return PrepaidGasFirmwareVersionType.vBefore265;
            }
            else if (firmwareVersion == 265) // New firmware 
            {
                return PrepaidGasFirmwareVersionType.v265;
            }
            else // above 265 - newest firmware
            {
                return PrepaidGasFirmwareVersionType.vAfter265;
            }
        }

        /// <summary>
        /// Returns the DescriptionAttribute text of the enum member equal to e. It returns null for
        /// non-enums, unmatched values and members without the attribute. Each value is unboxed to
        /// int, so the enum must have int as its underlying type.
        /// </summary>
        public static string GetDescription<T>(this T e) where T : IConvertible
        {
            if (e is Enum)
            {
                Type type = e.GetType();
                Array values = System.Enum.GetValues(type);

                foreach (int val in values)
                {
                    if (val == e.ToInt32(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        var memInfo = type.GetMember(type.GetEnumName(val));
                        var descriptionAttribute = memInfo[0]
                            .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
                            .FirstOrDefault() as System.ComponentModel.DescriptionAttribute;

                        if (descriptionAttribute != null)
                        {
                            return descriptionAttribute.Description;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first public field whose DescriptionAttribute text matches exactly. A return
        /// of 0 means either no match or a member whose value is 0.
        /// </summary>
        public static int GetEnumFromDescription(string description, Type enumType)
        {
            foreach (FieldInfo field in enumType.GetFields())
            {
                if (Attribute.GetCustomAttribute(field,
                typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (int)field.GetValue(null);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Mirrors the bit order. Each step shifts the result right and sets bit 7 when the masked
        /// input bit is set, so 0x01 becomes 0x80 and 0x06 becomes 0x60.
        /// </summary>
        public static byte Reverse(byte inByte)
        {
            byte result = 0;
            for (byte mask = 0x80; Convert.ToInt32(mask) > 0; mask >>= 1)
            {
                result >>= 1;
                var tempbyte = (byte)(inByte & mask);
                if (tempbyte != 0)
                {
                    result |= 0x80;
                }
            }
            return result;
        }
    }
}
