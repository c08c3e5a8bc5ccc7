using System;
using System.Runtime.InteropServices;

namespace PCSC
{
    /// <summary>
    /// One reader's entry for SCardGetStatusChange: the state the caller knows in, the state
    /// found and the card's ATR out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SCARD_READERSTATE
    {
        public string szReader;
        public IntPtr pvUserData;
        public uint dwCurrentState;
        public uint dwEventState;
        public uint cbAtr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] rgbAtr;
    }
}
