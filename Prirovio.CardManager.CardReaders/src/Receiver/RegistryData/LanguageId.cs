/*
 * Lists supported languages, each value being its Windows locale identifier.
 */
namespace Prirovio.CardManager.CardReaders.Receiver.RegistryData
{
    /// <summary>Language Supported Enumeration </summary>
    public enum LanguageId
    {
        ar_eg = 3073,
        en_us = 1033,
        en_uk = 2057,
    }
}
