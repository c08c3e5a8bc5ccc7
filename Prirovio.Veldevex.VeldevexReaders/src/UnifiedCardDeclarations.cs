using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Constants, error codes and native bindings shared by the reader classes. The summary below
    /// describes the command-string interface of the native library.
    /// </summary>
    public class UnifiedCardDeclarations
    {
        // <summary>
        // This library structure is closely follows the PC/SC standards.
        //
        // <para>
        // The functions that are designed to work with many different cards
        // (PhonexGeneric functions) are designed as a command based interface.
        // Instead of having a function call for each command, these functions
        // all take the command/data string type of interface. These functions
        // must create the command to execute and all its parameters in a buffer.
        // Then all the arguments of the wrapper function must be passed to the
        // DLL. Refer to the description of each function for the command and
        // command format. Commands and command formats will vary from card to
        // card unless we do the truly generic interface. Release 4.0.0.0 has
        // separate wrapper functions for each supported memory card.
        // </para>
        //
        // <para>
        // All the wrapper functions must be guaranteed to work against a brand
        // new card. This means that the applications that use these functions
        // will not have to do an initial access of the memory card to identify
        // it before accessing it. That's why the functions needs to know the
        // type of meter provider using this DLL (e.g. Itron, Schlumberger,
        // etc.), as each meter provider has a different algorithm for
        // identification. This version of the library does not support PIN
        // authentication or changing/retrieving the chip attributes (e.g.
        // memory type) - but those features will be added in later versions
        // of the library.
        // </para>
        // </summary>

        // external flags
        public const int intBufferSize = 0x1000;
        /// <summary>
        /// Mode flags exposed for callers. Nothing in the reader classes reads them.
        /// </summary>
        public const int FORCED_MODE = 0;
        public const int INTELLIGENT_MODE = 1;

        /// <summary>
        /// Attribute IDs for getting or setting card attributes. The comment on each says whether
        /// the parameter is an integer or a string.
        /// </summary>
        public const int MCARD_ATTR_TYPE = 0;           //<p> Get or set the card type. Parameter: integer </p>
        public const int MCARD_ATTR_PROTOCOL = 1;       //<p> Get or set the communication protocol. Parameter: integer </p>
        public const int MCARD_ATTR_FEATURES = 2;       //<p> Get or set card supported features. Parameter: integer </p>
        public const int MCARD_ATTR_MEMORY = 3;         //<p> Get or set memory organization type. Parameter: integer </p>
        public const int MCARD_ATTR_PIN = 4;            //<p> Get or set card PIN. Parameter: string </p>
        public const int MCARD_ATTR_CR = 5;             //<p> Get or set card challenge/response keys. Parameter: string </p>
        public const int MCARD_ATTR_COUNTERS = 6;       //<p> Get or set the value of different card counters, such as PIN tries left. Parameter: integer </p>
        public const int MCARD_ATTR_CLOCK = 7;          //<p> Get or set the card clock. Parameter: integer </p>
        public const int MCARD_ATTR_BIT_ORDER = 8;      //<p> Get or set the bit order taken within a byte when read from the card. Parameter: integer </p>
        public const int MCARD_ATTR_CONFIGURATION = 9;  //<p> Get or set the delay before card is released when static synchronous memory cards are used. Parameter: integer </p>

        /// <summary>
        /// Memory card type IDs. They run without gaps from 0x00 to 0x13, so a new type added at
        /// the end would take 0x14.
        /// </summary>
        public const int MCARDTYPE_UNKNOWN = 0x00;
        public const int MCARDTYPE_SLE4406 = 0x01;
        public const int MCARDTYPE_SLE4418 = 0x02;
        public const int MCARDTYPE_SLE4428 = 0x03;
        public const int MCARDTYPE_SLE4432 = 0x04;
        public const int MCARDTYPE_SLE4436 = 0x05;
        public const int MCARDTYPE_SLE4442 = 0x06;
        public const int MCARDTYPE_SLE5536 = 0x07;
        public const int MCARDTYPE_AT24C01ASC = 0x8;
        public const int MCARDTYPE_AT24C02SC = 0x9;
        public const int MCARDTYPE_AT24C04SC = 0x0A;
        public const int MCARDTYPE_AT24C08SC = 0x0B;
        public const int MCARDTYPE_AT24C16SC = 0x0C;
        public const int MCARDTYPE_AT24C32SC = 0x0D;
        public const int MCARDTYPE_AT24C64SC = 0x0E;
        public const int MCARDTYPE_AT24C128SC = 0x0F;
        public const int MCARDTYPE_AT24C256SC = 0x10;
        public const int MCARDTYPE_AT24C512SC = 0x11;
        public const int MCARDTYPE_AT88SC153 = 0x12;
        public const int MCARDTYPE_AT88SC1608 = 0x13;
        /// <summary>
        /// Root of the smart card error space. It is written as unchecked because 0x80100000 does
        /// not fit in a positive int; as an int it is negative.
        /// </summary>
        public const int SCARD_CODE_BASE = unchecked((int)0x80100000);  // The from which all smart card errors are derived

        // Indicates that the customer has provided its own error code
        public const int COSTOMER_CODE_FLAG = unchecked((int)0x20000000);

        // The offset of MCARD errors from base error code
        public const int MCARD_OFFSET = 0x800;

        // The offset of MCARD error code from the smart card driver error
        public const int MCARD_E_OFFSET = 0;

        // The offset of MCARD warning code from the smart card driver warning
        public const int MCARD_W_OFFSET = 101;

        // The beginning of the error numbers
        public const int MCARD_CODE_BASE = (SCARD_CODE_BASE + COSTOMER_CODE_FLAG + MCARD_OFFSET);

        // The offset of the MCARD library error range
        public const int MCARD_E_CODE_BASE = (MCARD_CODE_BASE + MCARD_E_OFFSET);

        // The offset of the MCARD library warning range
        public const int MCARD_W_CODE_BASE = (MCARD_CODE_BASE + MCARD_W_OFFSET);

        // Successfully completed operation
        public const int MCARD_S_SUCCESS = 0;

        // Internal Error (i.e. bug) encountered
        public const int MCARD_E_INTERNAL_ERROR = (MCARD_E_CODE_BASE + 1);

        // Not implemented function
        public const int MCARD_E_NOT_IMPLEMENTED = (MCARD_E_CODE_BASE + 2);

        // Application tries to communicate with an uninitialized card.
        public const int MCARD_E_NOT_INITIALIZED = (MCARD_E_CODE_BASE + 3);

        // The reader does not support the requested capabilities
        public const int MCARD_E_INCOMPATIBLE_READER = (MCARD_E_CODE_BASE + 4);

        // Unknown memory card
        public const int MCARD_E_UNKNOWN_CARD = (MCARD_E_CODE_BASE + 5);

        // The buffer provided by application calls by is too small
        public const int MCARD_E_BUFFER_TOO_SMALL = (MCARD_E_CODE_BASE + 17);

        // An invalid parameter was passed to a function
        public const int MCARD_E_INVALID_PARAMETER = (MCARD_E_CODE_BASE + 18);

        // The card type specified in the MCARD_ATTR_TYPE
        // does not match the actual.
        public const int MCARD_E_PROTO_MISMATCH = (MCARD_E_CODE_BASE + 0x21);

        // An error in the protocol when communicating with the card
        public const int MCARD_E_PROTOCOL_ERROR = (MCARD_E_CODE_BASE + 0x22);

        // The challenge/responce protocol of the memory card failed
        public const int MCARD_E_CHAL_RESP_FAILED = (MCARD_E_CODE_BASE + 0x23);

        // An invalid memory range was referenced
        public const int MCARD_E_INVALID_MEMORY_RANGE = (MCARD_E_CODE_BASE + 0x24);

        // An invalid memory zone ID was specified to the Gemplus API
        public const int MCARD_E_INVALID_MEMORY_ZONE_ID = (MCARD_E_CODE_BASE + 0x31);

        // An invalid PIN ID was specified to the Gemplus API
        public const int MCARD_E_INVALID_PIN_ID = (MCARD_E_CODE_BASE + 0x32);

        // An invalid Challenge/Resonse ID was specified to the Gemplus API
        public const int MCARD_E_INVALID_CHAL_RESP_ID = (MCARD_E_CODE_BASE + 0x33);

        /// <summary>
        /// Warnings start at MCARD_CODE_BASE + 101 (0x65). MCARD_CODE_BASE is 0x80100000 +
        /// 0x20000000 + 0x800 = 0xA0100800, so this warning is 0xA0100866.
        /// </summary>
        public const int MCARD_W_NOT_ALL_DATA_READ = (MCARD_W_CODE_BASE + 1);

        public const int MCARD_W_NOT_ALL_DATA_WRITTEN = (MCARD_W_CODE_BASE + 2);

        /// <summary>
        /// PIN warnings start 17 above the warning base (0xA0100876 here), matching the error range
        /// where invalid-parameter codes start at +17.
        /// </summary>
        public const int MCARD_W_PIN_VERIFY_NEEDED = (MCARD_W_CODE_BASE + 17);

        public const int MCARD_W_PIN_VERIFY_FAILED = (MCARD_W_CODE_BASE + 18);

        public const int MCARD_W_NO_PIN_ATTEMPTS_LEFT = (MCARD_W_CODE_BASE + 19);

        /// <summary>
        /// Last warning code, 0xA0100879. No error or warning constant overlaps another because the
        /// error range tops out at +0x33 and warnings start at +101.
        /// </summary>
        public const int MCARD_W_NO_UNITS_TO_DECREMENT = (MCARD_W_CODE_BASE + 20);

        /// <summary>
        /// Callback the native library calls to detect the card. It receives the slot type and ATR
        /// buffer, and both lengths are passed by reference so the callee can report the bytes
        /// actually written. Cdecl must match the native side, or the stack is unbalanced on
        /// return.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool DetectDelegate(ref int slotType, IntPtr atr, ref int atrLength);

        /// <summary>
        /// Callback through which the native library sends a raw command and receives the response.
        /// commandLength and receivedLenght are in/out. The delegate instance passed in must stay
        /// referenced from managed code for as long as the native side may call it, or the garbage
        /// collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool ExecuteCommandDelegate(IntPtr command, ref int commandLength, IntPtr resultBuffer, ref int receivedLenght, int slotType);

        /// <summary>
        /// Reads the card through the native library, which drives the reader only through the two
        /// callbacks. meterProvider selects the provider-specific identification described in the
        /// summary.
        /// </summary>
        [DllImport("GanaUnified.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadCardData(
            IntPtr inBuffer, ref int commandLength, int meterProvider, DetectDelegate detectFun, ExecuteCommandDelegate executeCommandFun);


        /// <summary>
        /// Writes card data through the native library. The string array and both password buffers
        /// are marshalled to native code, and bufferLen is passed by reference so the native side
        /// can update it.
        /// </summary>
        [DllImport("GanaUnified.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WriteCardData(String[] inBuffer, ref int bufferLen, ref byte[] oldPassword, ref byte[] newPassword, int meterProvider, DetectDelegate detectFun, ExecuteCommandDelegate executeCommandFun);
    }
}
