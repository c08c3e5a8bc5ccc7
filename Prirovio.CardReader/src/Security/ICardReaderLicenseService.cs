namespace Prirovio.CardReader.Security
{
    public interface ICardReaderLicenseService
    {
        /// <summary>True while the licence has not expired.</summary>
        bool ValidateDeviceDate();

        /// <summary>True when the licence is this machine's.</summary>
        bool IsCardReaderLogoLicenseValid();
    }
}
