/*
 * Exposes SCard's current ATR through IReaderEngine. Detect parses the ATR hex text into bytes,
 * copies them into caller-supplied unmanaged memory, and returns the slot type and byte length
 * through ref parameters.
 */
using Prirovio.CardManager.CardReaders;
using Prirovio.CardManager.CardReaders.Receiver;
using System;
using System.Runtime.InteropServices;

namespace VeldevexReaders
{
    public class ReaderEngine : Prirovio.CardManager.CardReaders.Interface.IReaderEngine
    {

        public bool Detect(ref int slotType, IntPtr ptr, ref int atrLen)
        {
            try
            {

                DataATR atr = SCard.GetATR();

                // slotType is the connection type's enum value minus one.
                slotType = ((int)atr.ConnectionType) - 1;
                byte[] bytes = StringToByteArray(atr.ATR);
                // ptr must point to at least bytes.Length writable bytes. Any exception, such as a
                // null ATR record, makes Detect return false.
                Marshal.Copy(bytes, 0, ptr, bytes.Length);


                byte[] bytedummy = new byte[100];

                Marshal.Copy(ptr, bytedummy, 0, 20);


                atrLen = bytes.Length;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads two hex digits per byte; for example, "3B8F" gives {0x3B, 0x8F}. An odd-length
        /// string throws in Substring.
        /// </summary>
        public static byte[] StringToByteArray(string hexString)
        {
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(Convert.ToInt32(hexString.Substring(i, 2), 16));
            }
            return bytes;
        }


        public unsafe bool ExcuteCommand(char* command, out char* resultBuffer, out int recevedLen)
        {
            recevedLen = 0;
            resultBuffer = null;
            try
            {
                string commandHexa = new string(command);
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
