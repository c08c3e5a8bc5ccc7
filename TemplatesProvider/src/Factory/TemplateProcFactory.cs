/*
 * Resolves a named entry point in a template library, caching at two levels: a static list of
 * loaded template instances keyed by vendor, meter and template type, and within each instance a
 * list of procedure addresses keyed by name. Repeated lookups therefore reuse both the loaded
 * library and the resolved address.
 */
namespace TemplatesProvider.Factory
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using TemplatesProvider.Models;

    internal class TemplateProcFactory
    {
        private static List<TemplateInstance> _templateInstances;

        private TemplateProcFactory()
        {
        }

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

        internal static IntPtr GetProcAddress(string vendor, string meter, string procName, TemplateType template)
        {
            // The list is created lazily on the first lookup and is then shared by every caller in
            // the process.
            if (_templateInstances == null)
            {
                _templateInstances = new List<TemplateInstance>();
            }
            var templateInstance = _templateInstances.FirstOrDefault(t => t.Vendor == vendor && t.Meter == meter && t.Template == template);
            if (templateInstance == null)
            {
                templateInstance = TemplateInstance.CreateTemplateInstance(vendor, meter, template);
                _templateInstances.Add(templateInstance);
            }
            var templateProc = templateInstance.ProcAddress.FirstOrDefault(p => p.ProcName == procName);
            if(templateProc == null)
            {
                templateProc = TemplateProc.CreateTemplateProc(templateInstance.AssemblyAddress, procName);
                templateInstance.ProcAddress.Add(templateProc);
            }

            return templateProc.ProcAddress;
        }
    }
}
