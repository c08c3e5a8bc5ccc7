using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TemplatesProvider.Models
{
    /// <summary>
    /// One loaded module of a vendor and meter, from the folder Templates/vendor/meter beside the
    /// program: Template1.dll (managed: its public class with ReadBinary) or Template2.dll (native).
    /// </summary>
    internal class TemplateInstance
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string fileName);

        private TemplateInstance() { }

        internal string Vendor { get; private set; }

        internal string Meter { get; private set; }

        internal TemplateType Template { get; private set; }

        /// <summary>
        /// Exports of the native module resolved so far.
        /// </summary>
        internal List<TemplateProc> ProcAddress { get; } = new List<TemplateProc>();

        /// <summary>
        /// Handle of the native module (Template2), from LoadLibrary.
        /// </summary>
        internal IntPtr AssemblyAddress { get; private set; }

        /// <summary>
        /// The managed module's class and the instance its methods are invoked on (Template1).
        /// </summary>
        internal Type AssemblyType { get; private set; }

        internal object AssemblyInstance { get; private set; }

        /// <summary>
        /// Loads the module; throws when the vendor and meter have none.
        /// </summary>
        internal static TemplateInstance CreateTemplateInstance(string vendor, string meter, TemplateType template)
        {
            var instance = new TemplateInstance { Vendor = vendor, Meter = meter, Template = template };
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", vendor, meter, template + ".dll");
            if (template == TemplateType.Template1)
            {
                instance.AssemblyType = Assembly.LoadFrom(path).GetExportedTypes().First(t => t.GetMethod("ReadBinary") != null);
                instance.AssemblyInstance = Activator.CreateInstance(instance.AssemblyType);
            }
            else
            {
                instance.AssemblyAddress = LoadLibrary(path);
                if (instance.AssemblyAddress == IntPtr.Zero)
                    throw new DllNotFoundException("Cannot load " + path);
            }
            return instance;
        }
    }
}
