/*
 * Lists Mac code pages, each value being the Windows code page number for that Mac encoding, for
 * example 10000 for Roman.
 */
namespace Prirovio.CardManager.CardReaders.Receiver.RegistryData
{
    /// <summary>Code Page Enumeration</summary>
    public enum MACCP
    {
        Roman = 10000,
        Japanese = 10001,
        Chinese_Big5 = 10002,
        Korean = 10003,
        Arabic = 10004,
        Hebrew = 10005,
        GreekI = 10006,
        Cyrillic = 10007,
        Romania = 10010,
        Ukraine = 10017,
        Latin2 = 10029,
        Icelandic = 10079,
        Turkish = 10081,
        Croatian = 10082,
    }
}
