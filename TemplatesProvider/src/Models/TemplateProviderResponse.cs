using Prirovio.DCRF;

namespace TemplatesProvider.Models
{
    /// <summary>
    /// Result of a Template2 call: the native result code, and the buffer the call returned (set
    /// only on SUCCESS).
    /// </summary>
    public unsafe class TemplateProviderResponse
    {
        public byte* Buffer { get; set; }

        public MsgCode ResponseMessage { get; set; }
    }
}
