/*
 * Three Write overloads: ByteBuffer sequences with a hex-conversion flag, sector and block
 * Hashtable data returning an int, and raw bytes returning bool.
 */
using Prirovio.CardManager.Core.Models;
using System.Collections;
using System.Collections.Generic;

namespace Prirovio.CardManager.Core.Abstractions
{
    public interface IWritable
    {
        void Write(IEnumerable<ByteBuffer> data, bool convertHexa);

        int Write(byte SectionNumber, int BlockNumber, Hashtable HtData);
        bool Write(byte[]  dataBuffer);
    }
}
