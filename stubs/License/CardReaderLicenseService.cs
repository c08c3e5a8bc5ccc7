// Stand-in for the maker's licence check of the card reader service. The licence, its format and
// its signing come from the maker and are not here, so this check refuses on every machine: every
// job sent to the service is answered "Invalid Card Reader Service License".
namespace Prirovio.CardReader.Security
{
    public class CardReaderLicenseService : ICardReaderLicenseService
    {
        public static string _readersSupportedList;

        public bool ValidateDeviceDate()
        {
            return false;
        }

        public bool IsCardReaderLogoLicenseValid()
        {
            return false;
        }
    }
}
