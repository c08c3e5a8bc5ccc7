/*
 * Declares the constants and native entry points for driving memory cards through MCSCM.DLL. Each
 * imported function returns its status as an IntPtr, which callers compare against the MCARD_S_
 * and MCARD_E_/MCARD_W_ codes below. The card handle that MCardConnect writes to phMCard has the
 * same type as the hMCard parameter taken by the memory and PIN calls. Several functions are
 * declared twice, once with a VBByRefStr string buffer and once with a byte array.
 */
using System;
using System.Runtime.InteropServices;

namespace Prirovio.Veldevex.VeldevexReaders
{
	public class MCardDeclarations
	{
		public const int intBufferSize = 2048;

		/// <summary>
		/// The two connect modes are 0 and 1, so they fit the short dwConnectMode parameter of
		/// MCardConnect.
		/// </summary>
		public const int FORCED_MODE = 0;

		public const int INTELLIGENT_MODE = 1;

		/// <summary>
		/// Attribute ids run from 0 to 9 with no gaps, and each fits the short dwAttrId parameter
		/// of MCardGetAttrib.
		/// </summary>
		public const int MCARD_ATTR_TYPE = 0;

		public const int MCARD_ATTR_PROTOCOL = 1;

		public const int MCARD_ATTR_FEATURES = 2;

		public const int MCARD_ATTR_MEMORY = 3;

		public const int MCARD_ATTR_PIN = 4;

		public const int MCARD_ATTR_CR = 5;

		public const int MCARD_ATTR_COUNTERS = 6;

		public const int MCARD_ATTR_CLOCK = 7;

		public const int MCARD_ATTR_BIT_ORDER = 8;

		public const int MCARD_ATTR_CONFIGURATION = 9;

		/// <summary>
		/// Card type ids run from 0 to 19, and each fits the byte byCardType parameter of
		/// MCardConnect.
		/// </summary>
		public const int MCARDTYPE_UNKNOWN = 0;

		public const int MCARDTYPE_SLE4406 = 1;

		public const int MCARDTYPE_SLE4418 = 2;

		public const int MCARDTYPE_SLE4428 = 3;

		public const int MCARDTYPE_SLE4432 = 4;

		public const int MCARDTYPE_SLE4436 = 5;

		public const int MCARDTYPE_SLE4442 = 6;

		public const int MCARDTYPE_SLE5536 = 7;

		public const int MCARDTYPE_AT24C01ASC = 8;

		public const int MCARDTYPE_AT24C02SC = 9;

		public const int MCARDTYPE_AT24C04SC = 10;

		public const int MCARDTYPE_AT24C08SC = 11;

		public const int MCARDTYPE_AT24C16SC = 12;

		public const int MCARDTYPE_AT24C32SC = 13;

		public const int MCARDTYPE_AT24C64SC = 14;

		public const int MCARDTYPE_AT24C128SC = 15;

		public const int MCARDTYPE_AT24C256SC = 16;

		public const int MCARDTYPE_AT24C512SC = 17;

		public const int MCARDTYPE_AT88SC153 = 18;

		public const int MCARDTYPE_AT88SC1608 = 19;

		/// <summary>
		/// SCARD_CODE_BASE OR COSTOMER_CODE_FLAG plus MCARD_OFFSET gives MCARD_CODE_BASE:
		/// -2146435072 | 536870912 = -1609564160, and adding 2048 gives -1609562112.
		/// </summary>
		public const int SCARD_CODE_BASE = -2146435072;

		public const int COSTOMER_CODE_FLAG = 536870912;

		public const int MCARD_OFFSET = 2048;

		public const int MCARD_E_OFFSET = 0;

		public const int MCARD_W_OFFSET = 101;

		public const int MCARD_CODE_BASE = -1609562112;

		public const int MCARD_E_CODE_BASE = -1609562112;

		/// <summary>
		/// The warning base is the error base plus MCARD_W_OFFSET: -1609562112 + 101 = -1609562011.
		/// </summary>
		public const int MCARD_W_CODE_BASE = -1609562011;

		public const int MCARD_S_SUCCESS = 0;

		/// <summary>
		/// Each error code is MCARD_E_CODE_BASE plus a small step. For example,
		/// MCARD_E_BUFFER_TOO_SMALL is the base plus 17.
		/// </summary>
		public const int MCARD_E_INTERNAL_ERROR = -1609562111;

		public const int MCARD_E_NOT_IMPLEMENTED = -1609562110;

		public const int MCARD_E_NOT_INITIALIZED = -1609562109;

		public const int MCARD_E_INCOMPATIBLE_READER = -1609562108;

		public const int MCARD_E_UNKNOWN_CARD = -1609562107;

		public const int MCARD_E_BUFFER_TOO_SMALL = -1609562095;

		public const int MCARD_E_INVALID_PARAMETER = -1609562094;

		public const int MCARD_E_PROTO_MISMATCH = -1609562079;

		public const int MCARD_E_PROTOCOL_ERROR = -1609562078;

		public const int MCARD_E_CHAL_RESP_FAILED = -1609562077;

		public const int MCARD_E_INVALID_MEMORY_RANGE = -1609562076;

		public const int MCARD_E_INVALID_MEMORY_ZONE_ID = -1609562063;

		public const int MCARD_E_INVALID_PIN_ID = -1609562062;

		public const int MCARD_E_INVALID_CHAL_RESP_ID = -1609562061;

		/// <summary>
		/// Each warning code is MCARD_W_CODE_BASE plus a step. For example,
		/// MCARD_W_PIN_VERIFY_NEEDED is -1609562011 + 17.
		/// </summary>
		public const int MCARD_W_NOT_ALL_DATA_READ = -1609562010;

		public const int MCARD_W_NOT_ALL_DATA_WRITTEN = -1609562009;

		public const int MCARD_W_PIN_VERIFY_NEEDED = -1609561994;

		public const int MCARD_W_PIN_VERIFY_FAILED = -1609561993;

		public const int MCARD_W_NO_PIN_ATTEMPTS_LEFT = -1609561992;

		public const int MCARD_W_NO_UNITS_TO_DECREMENT = -1609561991;

		/// <summary>
		/// SetLastError lets callers read the native error through Marshal.GetLastWin32Error
		/// straight after the call. The two ref long parameters receive values written by the
		/// native side.
		/// </summary>
		[DllImport("MCSCM.DLL", EntryPoint = "MCardInitialize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardInitialize(IntPtr hSCardContext, [MarshalAs(UnmanagedType.VBByRefStr)] ref string scReaderName, ref long phMCardContext, ref long pdwDLLVersion);

		[DllImport("MCSCM.DLL", EntryPoint = "MCardConnect", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardConnect(IntPtr hMCardContext, short dwConnectMode, byte byCardType, ref IntPtr phMCard);

		[DllImport("MCSCM.DLL", EntryPoint = "MCardDisconnect", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardDisconnect(IntPtr hMCardContext, short dwDisposition);

		[DllImport("MCSCM.DLL", EntryPoint = "MCardShutdown", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardShutdown(IntPtr hMCardContext);

		/// <summary>
		/// VBByRefStr passes the string by reference, so text the native code writes into pbAttr
		/// comes back in the caller's string. pcbAttrLen carries the length in both directions.
		/// </summary>
		[DllImport("MCSCM.DLL", EntryPoint = "MCardGetAttrib", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardGetAttrib(IntPtr hMCardContext, short dwAttrId, [MarshalAs(UnmanagedType.VBByRefStr)] ref string pbAttr, ref long pcbAttrLen);

		/// <summary>
		/// pbReadBuffer receives the bytes read as ANSI text. pbReadLen is passed by reference, so
		/// the native call can report how many bytes it actually read.
		/// </summary>
		[DllImport("MCSCM.DLL", EntryPoint = "MCardReadMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardReadMemory(IntPtr hMCard, byte bMemZone, short dwOffset, [MarshalAs(UnmanagedType.VBByRefStr)] ref string pbReadBuffer, ref long pbReadLen);

		[DllImport("MCSCM.DLL", EntryPoint = "MCardWriteMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardWriteMemory(IntPtr hMCard, byte bMemZone, short dwOffset, [MarshalAs(UnmanagedType.VBByRefStr)] ref string pbWriteBuffer, ref long pcbWriteLen);

		/// <summary>
		/// This overload shares the MCardWriteMemory entry point but passes raw bytes, which skips
		/// ANSI string conversion for binary data.
		/// </summary>
		[DllImport("MCSCM.DLL", EntryPoint = "MCardWriteMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardWriteMemory(IntPtr hMCard, byte bMemZone, short dwOffset, byte[] pbWriteBuffer, ref long pcbWriteLen);

		[DllImport("MCSCM.DLL", EntryPoint = "MCardVerifyPIN", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardVerifyPIN(IntPtr hMCard, byte bPinNumber, [MarshalAs(UnmanagedType.VBByRefStr)] ref string dataPIN, byte cbLen);

		/// <summary>
		/// Like the byte-array write overload, this lets PIN bytes be sent unconverted. cbLen gives
		/// their count, so a PIN can be at most 255 bytes.
		/// </summary>
		[DllImport("MCSCM.DLL", EntryPoint = "MCardVerifyPIN", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardVerifyPIN(IntPtr hMCard, byte bPinNumber, byte[] dataPIN, byte cbLen);

		[DllImport("MCSCM.DLL", EntryPoint = "MCardChangePIN", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardChangePIN(IntPtr hMCard, byte bPinNumber, [MarshalAs(UnmanagedType.VBByRefStr)] ref string dataOldPIN, byte cbLenOldPin, [MarshalAs(UnmanagedType.VBByRefStr)] ref string dataNewPIN, byte cbNewOldPin);

		[DllImport("MCSCM.DLL", EntryPoint = "MCardChangePIN", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr MCardChangePIN(IntPtr hMCard, byte bPinNumber, byte[] dataOldPIN, byte cbLenOldPin, byte[] dataNewPIN, byte cbNewOldPin);

		/// <summary>
		/// With ExactSpelling set, the name is looked up exactly as written, lowercase c included,
		/// and no A or W suffix is tried.
		/// </summary>
		[DllImport("MCSCM.DLL", EntryPoint = "McardSetMemoryWriteProtection", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr McardSetMemoryWriteProtection(IntPtr hMCard, byte bMemZone, short dwOffset, ref long pbcLen);

		/// <summary>
		/// Every other member is const or static, so an instance holds no state.
		/// </summary>
		public MCardDeclarations()
		{
		}
	}
}
