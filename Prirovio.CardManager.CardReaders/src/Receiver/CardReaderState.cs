/*
 * Holds one reader's state record for interop, with the ATR marshaled inline as a fixed 36-byte
 * array.
 */
using System;
using System.Runtime.InteropServices;

namespace Prirovio.CardManager.CardReaders.Receiver
{
    public struct CardReaderState
    {
        public string cardReaderString;
        public IntPtr userDataPointer;
        public uint currentState;
        public uint eventState;
        public uint atrLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] ATR;
    }
}
