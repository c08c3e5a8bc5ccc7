namespace Prirovio.CardManager.Core.Enums.Card
{
    /// <summary>
    /// Reader models. Names that different parts use for one reader share its value: the
    /// OMNIKEY CardMan 3x21 (OmniKey3x21, OMNIKEY_3x21_0, OEM_3321) and the Decard reader
    /// (ACS4000U, DCR_100F).
    /// </summary>
    public enum CardReaderType
    {
        Unknown = 0,
        Undefined = Unknown,
        Identiv_uTrust_2700 = 1,
        OmniKey3x21 = 2,
        OMNIKEY_3x21_0 = OmniKey3x21,
        OEM_3321 = OmniKey3x21,
        OMNIKEY_3x21_1 = 3,
        OEM_5422 = 4,
        Circle_CIR315Dual = 5,
        Circle_CIR125 = 6,
        VELDEVEX_SDK_SCR3310 = 7,
        VELDEVEX_SCR3311 = 8,
        VELDEVEX_CLOUD4500F = 9,
        ACS4000U = 10,
        DCR_100F = ACS4000U,
        ACR1281U_C1 = 11,
        VirtualCardReaer = 12
    }
}
