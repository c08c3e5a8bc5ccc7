namespace TemplatesProvider.Models
{
    /// <summary>
    /// The two kinds of vendor module: Template1 is managed and called by reflection, Template2 is
    /// a native library called through its exports.
    /// </summary>
    internal enum TemplateType
    {
        Template1,
        Template2
    }
}
