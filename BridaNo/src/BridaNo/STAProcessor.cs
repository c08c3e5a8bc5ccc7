/*
 * Encrypts and decrypts data in 8-byte blocks with a 64-bit key, using 16 rounds of 4-bit
 * substitution, bit permutation and key rotation driven by static lookup tables. Encrypt and
 * Decrypt follow the same path. FormatRawData zero-pads the input to a multiple of 8, and each
 * block is copied and passed to STA_Encrypt_8Byte or STA_Decrypt_8Bytes. The 8-byte result is then
 * copied into the output at the same offset. The per-block routines keep all working state in
 * local arrays, so the tables are the only shared state. The decryption round runs its steps in
 * the opposite order to the encryption round and rotates the key the other way.
 */
using System;
namespace BridaNo
{
    /// <summary>
    /// STA加解密处理器
    /// </summary>
    public class STAProcessor
    {
        #region 私有变量

        /// <summary>
        /// 0x00000001
        /// </summary>
        private static byte[] m_sts_bit8_tbl = new byte[] 
                                                      {
                                                          0x00000001, 0x00000002, 0x00000004, 0x00000008,
                                                          0x00000010, 0x00000020, 0x00000040, 0x00000080
                                                      };

        /// <summary>
        /// 0x0000000000000001
        /// </summary>
        private static UInt16[] m_sts_bit16_tbl = new UInt16[] 
                                                        {
                                                            0x0000000000000001, 0x0000000000000002, 0x0000000000000004, 0x0000000000000008,
                                                            0x0000000000000010, 0x0000000000000020, 0x0000000000000040, 0x0000000000000080, 
                                                            0x0000000000000100, 0x0000000000000200, 0x0000000000000400, 0x0000000000000800,
                                                            0x0000000000001000, 0x0000000000002000, 0x0000000000004000, 0x0000000000008000
                                                        };

        /// <summary>
        /// 加密第一轮
        /// </summary>
        private static byte[] m_ency_substitution_tbl1 = new byte[] 
                                                                { 0x0E, 0x0A, 0x07, 0x09, 0x0C, 0x03, 0x02, 0x05, 0x0D, 0x00, 0x0F, 0x01, 0x04, 0x08, 0x06, 0x0B };

        /// <summary>
        /// 加密第二轮
        /// </summary>
        private static byte[] m_ency_substitution_tbl2 = new byte[] 
                                                                {0x0C, 0x08, 0x02, 0x0D, 0x07, 0x06, 0x01, 0x03,
                                                                 0x0B, 0x05, 0x09, 0x0F, 0x00, 0x04, 0x0A, 0x0E };

        /// <summary>
        /// 加密第三轮， 置换
        /// </summary>
        private static byte[] m_ency_permutation_Tbl3 = new byte[] 
                                                            {  
                                                                0x37,0x2A,0x0A,0x12,0x18,0x15,0x2C,0x23,0x02,0x16,0x38,0x2B,0x1B,0x3A,0x09,0x32,
                                                                0x06,0x24,0x0C,0x3D,0x25,0x26,0x35,0x10,0x3E,0x03,0x07,0x04,0x20,0x14,0x3F,0x19,
                                                                0x33,0x34,0x36,0x21,0x31,0x13,0x2E,0x1D,0x30,0x1F,0x17,0x1E,0x29,0x1C,0x0D,0x05,
                                                                0x28,0x3C,0x27,0x0B,0x0F,0x11,0x01,0x00,0x39,0x22,0x3B,0x08,0x2F,0x0E,0x2D,0x1A
                                                            };

        /// <summary>
        /// 解密第一轮
        /// </summary>
        private static byte[] m_decy_substitution_tbl1 = new byte[] 
                                                            { 0x0C, 0x06, 0x02, 0x07, 0x0D, 0x09, 0x05, 0x04,
                                                              0x01, 0x0A, 0x0E, 0x08, 0x00, 0x03, 0x0F, 0x0B };

        /// <summary>
        /// 解密第二轮
        /// </summary>
        private static byte[] m_decy_substitution_tbl2 = new byte[] 
                                                            { 0x09, 0x0B, 0x06, 0x05, 0x0C, 0x07, 0x0E, 0x02,
                                                              0x0D, 0x03, 0x01, 0x0F, 0x04, 0x08, 0x00, 0x0A };

        /// <summary>
        /// 解密第三轮，置换
        /// </summary>
        private static byte[] m_decy_permutation_Tbl4 = new byte[] 
                                                            { 
                                                                0x37, 0x36, 0x08, 0x19, 0x1B, 0x2F, 0x10, 0x1A, 0x3B, 0x0E, 0x02, 0x33, 0x12, 0x2E, 0x3D, 0x34,
                                                                0x17, 0x35, 0x03, 0x25, 0x1D, 0x05, 0x09, 0x2A, 0x04, 0x1F, 0x3F, 0x0C, 0x2D, 0x27, 0x2B, 0x29,
                                                                0x1C, 0x23, 0x39, 0x07, 0x11, 0x14, 0x15, 0x32, 0x30, 0x2C, 0x01, 0x0B, 0x06, 0x3E, 0x26, 0x3C,
                                                                0x28, 0x24, 0x0f, 0x20, 0x21, 0x16, 0x22, 0x00, 0x0A, 0x38, 0x0D, 0x3A, 0x31, 0x13, 0x18, 0x1E
                                                            };
       #endregion

        #region 运算方法

        /// <summary>
        /// STA加密
        /// </summary>
        /// <param name="stakey">加密密钥</param>
        /// <param name="src">加密源数据</param>
        /// <param name="encrypteddata">加密的结果</param>
        /// <returns>是否加密成功</returns>
        public static bool Encrypt(byte[] stakey, byte[] src, ref byte[] encrypteddata)
        {

            // 数据长度检测， 必须为8的整数。如果不足则补0
            if (src == null || src.Length < 1 || stakey == null || stakey.Length != 8)
            {
                // Rejected when the data is empty or the key is not exactly 8 bytes. Unlike
                // Decrypt, a source shorter than 8 bytes is allowed because padding follows.
                return false;
            }

            
            // 格式化数值
            byte[] desdata = FormatRawData(src);
            // desdata is a zero-padded copy when the source length is not a multiple of 8, and
            // otherwise src itself. It is only read below, never written.
            if (desdata == null || desdata.Length < 1)
            {
                return false;
            }

            int len = desdata.Length;

            // 准备空间
            if (encrypteddata == null || encrypteddata.Length < len)
            {
                // A caller buffer at least len bytes long is reused, and only its first len bytes
                // are written. Otherwise a new buffer is allocated and returned through ref.
                // Example: 10 source bytes pad to 16, so at least 16 bytes are needed.
                encrypteddata = new byte[len];
            }



            // 依次取8数据块，进行加密
            byte[] tmp = new byte[8];
            byte[] res = null;
            // Block i occupies bytes 8i..8i+7 in both input and output, and each block is
            // encrypted independently of the others.
            for (int i = 0; i < len / 8; i++)
            {
                tmp = new byte[8];
                Array.Copy(desdata, i * 8, tmp, 0, 8);
                // A failure in any block returns false, and earlier blocks stay written in
                // encrypteddata.
                if (!STA_Encrypt_8Byte(stakey,tmp, ref res) || res == null || res.Length != 8)
                {
                    return false;
                }

                Array.Copy(res, 0, encrypteddata, i * 8, res.Length);
            }

            return true;
        }

        /// <summary>
        /// STA解密
        /// </summary>
        /// <param name="stakey">解密密钥（8Bytes）</param>
        /// <param name="src">解密的源数据</param>
        /// <param name="originaldata">解密后的结果</param>
        /// <returns>是否解密成功</returns>
        public static bool Decrypt(byte[] stakey, byte[] src, ref byte[] originaldata)
        {
            if (src == null || src.Length < 8 || stakey == null || stakey.Length < 8)
            {
                // Decrypt needs at least one full block of source and accepts a key longer than 8
                // bytes. The block routine reads only the key's first 8 bytes.
                return false;
            }


            // 格式化数值
            byte[] desdata = FormatRawData(src);
            // Source whose length is not a multiple of 8 is zero-padded here, the same way as in
            // Encrypt.
            if (desdata == null || desdata.Length < 1)
            {
                return false;
            }

            int len = desdata.Length;

            // 准备空间
            if (originaldata == null || originaldata.Length < len)
            {
                originaldata = new byte[len];
            }

            // 依次取8数据块，进行解密
            byte[] tmp = new byte[8];
            byte[] res = null;
            // Each 8-byte block is decrypted on its own and written back at the same offset in
            // originaldata.
            for (int i = 0; i < len / 8; i++)
            {
                tmp = new byte[8];
                Array.Copy(desdata, i * 8, tmp, 0, 8);
                if (!STA_Decrypt_8Bytes(stakey, tmp, ref res) || res == null || res.Length != 8)
                {
                    return false;
                }

                Array.Copy(res, 0, originaldata, i * 8, res.Length);
            }

            return true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// 把字节转成8的整数倍，不足用0补
        /// </summary>
        /// <param name="rawdata">原始数据</param>
        /// <returns>格式化之后的数据</returns>
        private static byte[] FormatRawData(byte[] rawdata)
        {
            if (rawdata == null || rawdata.Length < 1)
            {
                // Null or empty input yields null, which both callers treat as failure.
                return null;
            }

            // 恰好8的倍数
            if (rawdata.Length % 8 == 0)
            {
                // Input that is already aligned is returned as the same array, not a copy.
                return rawdata;
            }

            // 补0
            byte[] retdata = null;
            // Rounds up to the next multiple of 8. A length of 10 gives (10 / 8 + 1) * 8 = 16, and
            // the six trailing bytes stay zero from allocation.
            retdata = new byte[(rawdata.Length / 8 + 1) * 8];

            Array.Copy(rawdata, 0, retdata, 0, rawdata.Length);
            return retdata;

        }

        /// <summary>
        /// 加密8位
        /// </summary>
        /// <param name="key_buf">密钥</param>
        /// <param name="rawdata">源数据</param>
        /// <param name="destdata">目的数据</param>
        /// <returns>是否运算成功</returns>
        private static bool STA_Encrypt_8Byte(byte[] key_buf, byte[] rawdata, ref byte[] destdata)
        {
            // 参数检擦
            if (rawdata == null || rawdata.Length < 8 || key_buf == null || key_buf.Length < 8)
            {
                // Only the first 8 bytes of the key and of the data are used.
                return false;
            }

            if (destdata == null || destdata.Length < 8)
            {
                // destdata is allocated when it is missing or short, so the caller may pass null.
                destdata = new byte[8];
            }

            // 变量
            byte b0, temp, temp2, tmp, bit;

            // 缓存
            byte[] cache = new byte[8];
            byte[] key_ecx = new byte[8];
            byte[] data_tmp = new byte[8];

            //复制8
            Array.Copy(rawdata, data_tmp, 8);


            for (b0 = 0; b0 < 8; b0++)
            {
                // Encryption works on the bitwise complement of each key byte. The key array
                // passed in is never written.
                key_ecx[b0] = (byte)(~key_buf[b0]);
            }

            // reorder key_ecx to 8 1-byte elements
            temp = key_ecx[0];
            // The loop below overwrites bytes 0 and 1 before bytes 6 and 7 need them, so they are
            // saved first.
            temp2 = key_ecx[1];

            for (b0 = 0; b0 < 6; b0++)
            {
                // Read as a little-endian 64-bit value, this rotates the key right by 12 bits.
                // Each output byte takes the high nibble of the next byte as its low nibble, and
                // the low nibble of the byte after that as its high nibble. Writes at b0 never
                // overtake reads at b0 + 1 and b0 + 2.
                key_ecx[b0] = (byte)((key_ecx[b0 + 1] >> 4) + (key_ecx[b0 + 2] << 4));
            }

            // Bytes 6 and 7 wrap around to the saved original bytes 0 and 1, which completes the
            // 12-bit rotation.
            key_ecx[6] = (byte)((key_ecx[7] >> 4) + (temp << 4));
            key_ecx[7] = (byte)((temp >> 4) + (temp2 << 4));

            //end 构造KEY
            //16轮
            for (tmp = 0; tmp < 16; tmp++)
            {
                // Substitution step: each data byte is split into two nibbles, and each nibble
                // goes through one of two 16-entry tables. Key bit 0x08 picks the table for the
                // low nibble, and key bit 0x80 of the same key byte picks the one for the high
                // nibble.
                for (b0 = 0; b0 < 8; b0++)
                {
                    if ((key_ecx[b0] & 0x8) != 0)
                    {
                        temp = m_ency_substitution_tbl2[data_tmp[b0] & 0xf];
                    }
                    else
                    {
                        temp = m_ency_substitution_tbl1[data_tmp[b0] & 0xf];
                    }

                    if ((key_ecx[b0] & 0x80) != 0)
                    {
                        // The new high nibble is shifted back into place and added to the low
                        // nibble held in temp. Both values are below 16, so the sum fits in a
                        // byte.
                        data_tmp[b0] = (byte)((m_ency_substitution_tbl2[data_tmp[b0] >> 4] << 4) + temp);
                    }
                    else
                    {
                        data_tmp[b0] = (byte)((m_ency_substitution_tbl1[data_tmp[b0] >> 4] << 4) + temp);
                    }
                }

                // The substituted block is moved to cache and data_tmp is cleared, because the
                // permutation below builds its output only by OR-ing bits in.
                for (b0 = 0; b0 < 8; b0++)
                {
                    cache[b0] = data_tmp[b0];
                    data_tmp[b0] = 0;
                }

                // temp2 counts source bit positions 0..63 across the block: bits 0..7 of byte 0
                // first, then those of byte 1, and so on.
                temp2 = 0;

                for (b0 = 0; b0 < 8; b0++)
                {
                    bit = cache[b0];
                    for (temp = 0; temp < 8; temp++)
                    {
                        if ((bit & m_sts_bit8_tbl[temp]) != 0)
                        {
                            // Bit temp of byte b0, at source position temp2 = 8 * b0 + temp, moves
                            // to the position held in the permutation table. The value >> 3 picks
                            // the output byte and the value & 7 picks the bit. Example: an entry
                            // of 0x2A sends the bit to byte 5, bit 2.
                            data_tmp[m_ency_permutation_Tbl3[temp2] >> 3] |= m_sts_bit8_tbl[m_ency_permutation_Tbl3[temp2] & 7];
                        }
                        temp2++;
                    }
                }
                //对轮循环key_ecx进行运算
                if ((key_ecx[7] & 0x80) != 0)
                {
                    // After each round the 64-bit key rotates left by one bit. The top bit of byte
                    // 7 is the carry into bit 0 of byte 0.
                    temp = 1;
                }
                else
                {
                    temp = 0;
                }

                // Each byte's top bit is saved as the carry for the next byte before shifting. The
                // loop breaks after byte 7, so all eight bytes shift, and over 16 rounds the key
                // turns by 16 bits in total.
                for (b0 = 0; ; b0++)
                {
                    if ((key_ecx[b0] & 0x80) != 0)
                    {
                        temp2 = 1;
                    }
                    else
                    {
                        temp2 = 0;
                    }
                    key_ecx[b0] = (byte)((key_ecx[b0] << 1) + temp);
                    temp = temp2;
                    if (b0 >= 7)
                        break;
                }
                //end
            }

            // Only the state left after all 16 rounds is copied out.
            Array.Copy(data_tmp, destdata, 8);
            return true;
        }

        /// <summary>
        /// 解密8位
        /// </summary>
        /// <param name="key_buf">密码（8Byte）</param>
        /// <param name="rawdata"></param>
        /// <param name="destdata"></param>
        /// <returns></returns>
        private static bool STA_Decrypt_8Bytes(byte[] key_buf, byte[] rawdata, ref byte[] destdata)
        {
            // 参数检擦
            if (rawdata == null || rawdata.Length < 8 || key_buf == null || key_buf.Length < 8)
            {
                return false;
            }

            if (destdata == null || destdata.Length < 8)
            {
                destdata = new byte[8];
            }

            // 变量
            int tmp = 0;
            int i = 0;

            // temp is reused in each round, in this order: the running bit index in the
            // permutation, then the substituted low nibble, then the carry during key rotation. It
            // is reset before each use that depends on its value.
            int temp = 0;
            int v4 = 0;

            // 缓存
            byte[] cache = new byte[8];
            byte[] key_ecx = new byte[8];
            byte[] data_tmp = new byte[8];

            //复制8
            Array.Copy(rawdata, data_tmp, 8);

            // Unlike encryption, the key bytes are copied as they are, with no complement and no
            // initial rotation.
            for (i = 0; i < 8; i++)
            {
                key_ecx[i] = key_buf[i];
            }

            //16轮
            for (tmp = 0; tmp < 16; tmp++)
            {
                // The decryption round runs permutation first and substitution second, the reverse
                // of the order in the encryption round.
                for (i = 0; i < 8; i++)
                {
                    cache[i] = data_tmp[i];
                    data_tmp[i] = 0;
                }

                temp = 0;
                for (i = 0; i < 8; i++)
                {
                    v4 = cache[i];
                    for (int j = 0; j < 8; j++)
                    {
                        if ((v4 & m_sts_bit8_tbl[j]) != 0)
                        {
                            // Same bit routing as in encryption, but through the decryption table.
                            // Source bit temp = 8 * i + j goes to byte (value >> 3), bit (value &
                            // 7).
                            data_tmp[m_decy_permutation_Tbl4[temp] >> 3] |= m_sts_bit8_tbl[m_decy_permutation_Tbl4[temp] & 7];
                        }
                        temp = temp + 1;
                    }
                }

                for (i = 0; i < 8; i++)
                {
                    // Here key bit 0x01 picks the table for the low nibble and key bit 0x10 the
                    // one for the high nibble, instead of the 0x08 and 0x80 used when encrypting.
                    if ((key_ecx[i] & 1) != 0)
                    {
                        temp = m_decy_substitution_tbl2[data_tmp[i] & 0xf];
                    }
                    else
                    {
                        temp = m_decy_substitution_tbl1[data_tmp[i] & 0xf];
                    }
                    if ((key_ecx[i] & 0x10) != 0)
                    {
                        data_tmp[i] = (byte)((m_decy_substitution_tbl2[data_tmp[i] >> 4] << 4) + temp);
                    }
                    else
                    {
                        data_tmp[i] = (byte)((m_decy_substitution_tbl1[data_tmp[i] >> 4] << 4) + temp);
                    }
                }

                // The key rotates right by one bit per round. Bit 0 of byte 0 becomes bit 7 of
                // byte 7, and each byte's low bit, held in v4, moves into the top bit of the next
                // lower byte.
                if ((key_ecx[0] & 1) != 0)
                {
                    temp = 128;
                }
                else
                {
                    temp = 0;
                }
                // Walks from byte 7 down to byte 0, so each byte's carry comes from the byte above
                // it and is read before that byte is shifted. Byte 0 is shifted last, after its
                // low bit has already been taken for byte 7.
                i = 7;
                do
                {
                    if ((key_ecx[i] & 1) != 0)
                    {
                        v4 = 128;
                    }
                    else
                    {
                        v4 = 0;
                    }
                    key_ecx[i] = (byte)((key_ecx[i] >> 1) + temp);
                    temp = v4;
                    i--;
                }
                while (i >= 0);
            }
            //复制
            Array.Copy(data_tmp, destdata, 8);
            return true;
        }
        #endregion
    }
}
