using System;
using System.Linq;
using System.Runtime.InteropServices;
using Prirovio.DCRF;

namespace VendorTemplate
{
    /// <summary>
    /// Stand-in for a vendor's Template1 module (vendor and meter 12), which TemplatesProvider's
    /// Template1Provider calls by reflection: reads and writes the vendor data of the card in the
    /// Decard reader, from offset 0 of its meter file EF01, through Prirovio.DCRF's READ BINARY and
    /// UPDATE BINARY. The data's layout is given in stubs/native/Template2.c. Returns 0 on success.
    /// </summary>
    public unsafe class Template1
    {
        private const int Chunk = 250;

        private static readonly string[] Reads = { "ReadCheckSum", "ReadZeroSector", "ReadAllData", "ReadMassCheckCard", "ReadRetrication" };

        /// <summary>
        /// Fills the buffer from the start of the vendor data; 1 (INVALIED_READ) for another type.
        /// </summary>
        public int ReadBinary(ref byte[] buffer, string type)
        {
            if (!Reads.Contains(type))
                return 1;
            for (int at = 0; at < buffer.Length; at += Chunk)
            {
                var part = new byte[Math.Min(Chunk, buffer.Length - at)];
                int result = BaseReader.ReadBinary(ref part, (byte)(at >> 8), (byte)at, part.Length);
                if (result != 0)
                    return result;
                part.CopyTo(buffer, at);
            }
            return 0;
        }

        public int WriteBinary(byte[] buffer)
        {
            for (int at = 0; at < buffer.Length; at += Chunk)
            {
                var part = buffer.Skip(at).Take(Chunk).ToArray();
                int result = BaseReader.WriteBinaryArray(part, (byte)(at >> 8), (byte)at, (byte)part.Length);
                if (result != 0)
                    return result;
            }
            return 0;
        }

        /// <summary>
        /// Writes the vendor data; its length is in its first two bytes. The card type and the
        /// signature are not used by this stand-in.
        /// </summary>
        public int WriteBinary(byte* buffer, string type, byte[] signature)
        {
            var data = new byte[buffer[0] | buffer[1] << 8];
            Marshal.Copy((IntPtr)buffer, data, 0, data.Length);
            return WriteBinary(data);
        }
    }
}
