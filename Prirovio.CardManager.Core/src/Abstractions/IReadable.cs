/*
 * Two Read overloads: one reads a sector into a Hashtable, the other reads a given size as raw
 * bytes.
 */
using System.Collections;

namespace Prirovio.CardManager.Core.Abstractions
{
    public interface IReadable
    {
        Hashtable Read(byte secNo);

        byte[] Read(int size, string vendor = "");
    }
}
