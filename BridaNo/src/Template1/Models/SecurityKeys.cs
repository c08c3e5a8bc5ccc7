/*
 * Two private 64-byte key fields marshaled inline in the unmanaged layout; no public member
 * exposes them.
 */
using System.Runtime.InteropServices;

namespace Template1.Models
{
    public struct SecurityKeys
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        private byte[] ClientPublicSecurityKey;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        private byte[] SystemManagementPublicSecurityKey;
    }
}
