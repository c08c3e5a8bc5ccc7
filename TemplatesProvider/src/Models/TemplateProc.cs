#region nunsEmEnViRoNmEnt

using System;
using System.Runtime.InteropServices;

#endregion

namespace TemplatesProvider.Models
{
    /// <summary>
    /// Template Proc item
    /// </summary>
    class TemplateProc
    {
        #region P/Invokes

        /// <summary>
        /// Get proc address for specified proc name
        /// </summary>
        /// <param name="hModule">The DLL's address</param>
        /// <param name="procedureName">The proc name</param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        #endregion

        #region ctor

        /// <summary>
        /// Instances come only from CreateTemplateProc, so every one has a resolved address.
        /// </summary>
        private TemplateProc() { }
        #endregion

        #region Properties

        /// <summary>
        /// Proc Name
        /// </summary>
        internal string ProcName { get; set; }

        /// <summary>
        /// Proc address
        /// </summary>
        internal IntPtr ProcAddress { get; set; }

        #endregion

        #region static methods

        /// <summary>
        /// Create template Proc from DLL address
        /// </summary>
        /// <param name="assemblyAddress">The DLL's address</param>
        /// <param name="procName">The proc name</param>
        /// <returns></returns>
        internal static TemplateProc CreateTemplateProc(IntPtr assemblyAddress, string procName)
        {
            // kernel32 GetProcAddress returns zero when the module has no export with this name.
            var procAddress = GetProcAddress(assemblyAddress, procName);
            if (procAddress == IntPtr.Zero)
            {
                // A missing export becomes an exception, so a zero address is never stored.
                throw new ArgumentException("Cannot allocate memory for method " + procName);
            }
            return new TemplateProc { ProcName = procName, ProcAddress = procAddress };
        }
        #endregion
    }
}
