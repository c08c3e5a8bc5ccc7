/*
 * Gathers shared constants: default date text and format, default firmware numbers per meter kind,
 * an error message, string length limits, and key and password strings. DefaultDate has no zero
 * padding, unlike the format's MM and dd.
 */
namespace DALVAREL.Models
{
    public static class DefaultValues
    {
        public const string DefaultDate = "2000-1-1";

        /// <summary>
        /// h gives a 12-hour hour without padding and tt the culture's AM/PM mark, so 13:05 formats
        /// as 1:05 PM under an English culture.
        /// </summary>
        public const string DefaultDateTimeFormat="yyyy-MM-dd h:mm tt";

        public const int OldSinglePhaseFW = 187;
        public const int DefaultSinglePhaseFW = 204;
        public const int DefaultThreePhaseFW = 114;
        public const int DefaultThreePhaseIndirectFW = 59;
        public const int DefaultPrepaidGasFW = 265;
        public const int DefaultEthiopiaThreePhaseFW = 234;
        public const int DefaultEthiopiaSingleRFIDFW = 123;

        public const string CardInfoIsNull = "Card Info is null";

        public const int MaxStringLengthAttribute=1000;
        public const int MaxStringLengthAttribute2 = 2000;

        public const string DefaultActiveKey = "FFFFFFFFFFFF";
        public const string EthiopiaSingleRFIDActiveKey = "484146533359";
        public const string SmartCardDefaultPassword = "FFFF";
        public const string SmartCardNoUniqueId = "4E6F556E697175654964";

        public const int MaxStringLength5000 = 5000;


    }
}
