using System;
using System.Collections.Generic;
using System.Text;

namespace Prirovio.CardManager.Core.Models
{
    /// <summary>
    /// One frame of bytes to write. AsHexStringLSB is the frame as hex in its own byte order;
    /// ToString is the frame's bytes as text, for frames that already hold hex characters.
    /// </summary>
    public class ByteBuffer : List<byte>
    {
        public ByteBuffer(IEnumerable<byte> bytes) : base(bytes)
        {
        }

        public string AsHexStringLSB => BitConverter.ToString(ToArray()).Replace("-", "");

        public override string ToString() => Encoding.ASCII.GetString(ToArray());
    }
}
