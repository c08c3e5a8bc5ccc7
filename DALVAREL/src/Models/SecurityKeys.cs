/*
 * Holds two public keys as byte arrays; the 64 applies only to marshalling, so both arrays start
 * null.
 */
using System.Runtime.InteropServices;

namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct SecurityKeys
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] ClientPublicSecurityKey;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] SystemManagementPublicSecurityKey;
      

    }
     
}
// ReSharper restore InconsistentNaming
