/*
 * Talks to a contactless reader through native functions of the DCRF32 library, passing the handle
 * that dc_init returned to each later call. GetCardSN and GetCardSNV5V8 first run the same steps
 * in the same order: open, configure, reset and poll for a card. Each failed status check after a
 * successful open closes the device with dc_exit. GetCardSN then sends three card commands and
 * returns the last reply as hex, built by ToHexString from hexDigits. GetDCRFReader only opens and
 * closes the device to learn whether a reader answers.
 */
using System;
using System.Runtime.InteropServices;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    public static class DCRF
    {
        /// <summary>
        /// Result codes; GetCardSNV5V8 returns CARD_NOT_CONNECTED, as the long 4, when dc_init
        /// fails.
        /// </summary>
        public enum MessageCode
        {
            SUCCESS = 0,
            INVALIED_READ = 1,
            INVALIED_WRITE = 2,
            DATA_CORRUPTION = 3,
            CARD_NOT_CONNECTED = 4,
        }

        /// <summary>
        /// The code treats a negative return as failure and otherwise passes the value as icdev to
        /// the other calls; all three methods open with 100 and 115200.
        /// </summary>
        [DllImport("DCRF32", EntryPoint = "dc_init")]
        public static extern int dc_init(int prot, uint baud);

        [DllImport("DCRF32", EntryPoint = "dc_exit")]
        public static extern short dc_exit(int icdev);

        [DllImport("DCRF32", EntryPoint = "dc_card")]
        public static extern uint dc_card(int icdev, int mode, ref long snr);

        [DllImport("DCRF32", EntryPoint = "dc_load_key")]
        public static extern int dc_load_key(int icdev, int mode, int SecNr, ref byte[] NKey);

        [DllImport("DCRF32", EntryPoint = "dc_authentication")]
        public static extern int dc_authentication(int icdev, int mode, int SecNr);

        [DllImport("DCRF32", EntryPoint = "dc_authentication_passaddr")]
        public static extern int dc_authentication_passaddr(int icdev, int mode, int _Addr, ref byte[] passbuff);

        [DllImport("DCRF32", EntryPoint = "dc_request")]
        public static extern uint dc_request(int icdev, int mode, ref int TagType);

        [DllImport("DCRF32", EntryPoint = "dc_select")]
        public static extern uint dc_select(int icdev, long Snr, ref byte[] Size);

        [DllImport("DCRF32", EntryPoint = "dc_read")]
        public static extern int dc_read(int icdev, int _Adr, [Out] byte[] Data);

        [DllImport("DCRF32", EntryPoint = "dc_pro_command")]
        public static extern int dc_pro_command(int icdev, byte slen, byte[] sendbuffer, ref byte rlen, ref byte[] databuffer, byte timeout);
        /// <summary>
        /// C# tells the two dc_pro_command overloads apart by the ref on the receive buffer.
        /// GetCardSN passes its buffers without ref, so its calls bind here, and it then reads rlen
        /// as the reply length in recvbuff.
        /// </summary>
        [DllImport("DCRF32", EntryPoint = "dc_pro_command")]
        public static extern short dc_pro_command(int icdev, byte slen, byte[] sendbuff, ref byte rlen, [Out] byte[] recvbuff,byte timeout);

        [DllImport("DCRF32", EntryPoint = "dc_beep")]
        public static extern short dc_beep(int icdev, UInt16 misc);

        [DllImport("DCRF32", EntryPoint = "dc_pro_command_hex")]
        public static extern int dc_pro_command_hex(int icdev, int slen, byte[] sendbuffer, ref int rlen, ref byte[] databuffer, int timeout);

        [DllImport("DCRF32", EntryPoint = "dc_pro_commandsource")]
        public static extern int dc_pro_commandsource(int icdev, int slen, byte[] sendbuffer, ref int rlen, ref byte[] databuffer, int timeout);

        [DllImport("DCRF32", EntryPoint = "dc_config_card")]
        public static extern short dc_config_card(int icdev, byte cardType);

        [DllImport("DCRF32", EntryPoint = "dc_pro_reset")]
        public static extern short dc_pro_reset(int icdev, ref byte rlen, [Out] byte[] recvbuff);

        [DllImport("DCRF32", EntryPoint = "dc_reset")]
        public static extern short dc_reset(int icdev, uint sec);

        [DllImport("DCRF32", EntryPoint = "dc_card_double_hex")]
        public static extern short dc_card_double_hex(int icdev, byte model, [Out] char[] snr);

        /// <summary>
        /// Digit table for ToHexString, indexed by a nibble value from 0 to 15.
        /// </summary>
        public static char[] hexDigits = {
        '0', '1', '2', '3', '4', '5', '6', '7',
        '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// Returns null at the first step that fails, closing the device first whenever dc_init had
        /// succeeded.
        /// </summary>
        public static string GetCardSN()
        {
            int i = 0;
            int st;
            int cmdSt;

            char[] snr = new char[128];
            // Shared by every command below: each call overwrites it with its reply length, and
            // the status check reads the two bytes just before that length.
            byte rlen = 0;

            #region Read E1 File
            st = dc_init(100, 115200);

            if (st < 0)
            {
                return null;
            }

            // The device is configured with card type 0x41 and then reset with 10 before any card
            // access; both calls must return 0.
            short shortst = dc_config_card(st, 0x41);
            if (shortst != 0)
            {
                dc_exit(st);
                return null;
            }

            short resetSt = dc_reset(st, 10);
            if (resetSt != 0)
            {
                dc_exit(st);
                return null;
            }

            byte[] buffer1;

            shortst = dc_card_double_hex(st, 0, snr);
            if (shortst != 0)
            {
                dc_exit(st);
                return null;
            }

            buffer1 = new byte[128];
            cmdSt = dc_pro_reset(st, ref rlen, buffer1);
            if (cmdSt != 0)
            {
                dc_exit(st);
                return null;
            }

            byte[] wbuff = new byte[] { 0x00, 0xA4, 0x00, 0x00, 0x02, 0x3F, 0x00 };

            byte[] buffer = new byte[400];
            // The 400-byte reply buffer is zeroed before each of the two commands that reuse it.
            for (i = 0; i < 400; i++)
                buffer[i] = 0x00;

            byte sendlen = (byte)wbuff.Length;
            cmdSt = dc_pro_command(st, sendlen, wbuff, ref rlen, buffer, 7);

            // A reply passes only when it ends in 90 00: with rlen = 2 and reply bytes 90 00,
            // buffer[1] is 0x00 and buffer[0] is 0x90.
            if (cmdSt != 0 || (buffer[rlen - 1] != 0x00) || (buffer[rlen - 2] != 0x90))
            {
                dc_exit(st);
                return null;
            }

            wbuff = new byte[] { 0x00, 0xA4, 0x00, 0x00, 0x02, 0x30, 0x40 };

            for (i = 0; i < 400; i++)
                buffer[i] = 0x00;

            sendlen = (byte)wbuff.Length;
            cmdSt = dc_pro_command(st, sendlen, wbuff, ref rlen, buffer, 7);

            if (cmdSt != 0 || (buffer[rlen - 1] != 0x00) || (buffer[rlen - 2] != 0x90))
            {
                dc_exit(st);
                return null;
            }

            byte[] wbuff1 = new byte[] { 0x80, 8, 0, 0, 0 };
            // The third reply goes into its own 12-byte buffer, which becomes the result.
            byte[] buffer2 = new byte[12];

            for (i = 0; i < 12; i++)
                buffer2[i] = 0x00;

            sendlen = (byte)wbuff1.Length;
            cmdSt = dc_pro_command(st, sendlen, wbuff1, ref rlen, buffer2, 7);

            if (cmdSt != 0 || (buffer2[rlen - 1] != 0x00) || (buffer2[rlen - 2] != 0x90))
            {
                dc_exit(st);
                return null;
            }

            // The result is the whole 12-byte buffer in hex (24 characters), including the
            // trailing status bytes and any unused zeros. The device is closed before returning.
            dc_exit(st);
            return ToHexString(buffer2);
            #endregion
        }


        /// <summary>
        /// Returns the card serial from dc_card as a number, or a code. The code is 4 when dc_init
        /// fails, and -2, -3 or -4 when configuring, resetting or card polling fails. It is 0 when
        /// any call throws.
        /// </summary>
        public static long GetCardSNV5V8()
        {
            int st; 

            char[] snr = new char[128];
            byte rlen = 0;

            try
            {


                st = dc_init(100, 115200);

                if (st < 0)
                {
                    return (long)MessageCode.CARD_NOT_CONNECTED;
                }



                short shortst = dc_config_card(st, 0x41);
                if (shortst != 0)
                {
                    dc_exit(st);
                    return -2;
                }

                short resetSt = dc_reset(st, 10);
                if (resetSt != 0)
                {
                    dc_exit(st);
                    return -3;
                }

                shortst = dc_card_double_hex(st, 0, snr);
                if (shortst != 0)
                {
                    dc_exit(st);
                    return -4;
                }

                // snr_dec starts at 0 and is returned as dc_card left it, after the device has
                // been closed.
                long snr_dec = 0;
                uint st1 = dc_card(st, 0, ref snr_dec);
                dc_exit(st);
                return snr_dec;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes two hex digits per byte, high nibble first: {0x3F, 0x0A} gives "3F0A", and an
        /// empty array gives an empty string.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length * 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i];
                chars[i * 2] = hexDigits[b >> 4];
                chars[i * 2 + 1] = hexDigits[b & 0xF];
            }
            return new string(chars);
        }

        /// <summary>
        /// Returns null when dc_init fails. When it succeeds, the device is closed and a fixed
        /// label is returned. If a call throws, the result is an empty string.
        /// </summary>
        public static string GetDCRFReader()
        {
            string strDCRFReader = string.Empty;

            int i = 0;
            int st;

            char[] snr = new char[128];
            byte rlen = 0;


            try
            {

                st = dc_init(100, 115200);
                if (st < 0)
                {
                    return null;
                }

                strDCRFReader = "DCRF contactless reader".ToString();

                dc_exit(st);
            }
            catch
            {
                strDCRFReader = string.Empty;
            }
            return strDCRFReader;
        }
    }
}
