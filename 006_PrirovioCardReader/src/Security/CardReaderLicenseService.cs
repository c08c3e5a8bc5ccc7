using System;
using System.Configuration;
using System.IO;
using Newtonsoft.Json;
using Prirovio.CardManager.Utility;

namespace Prirovio.CardReader.Security
{
    /// <summary>
    /// The service's licence: a JSON file, named by the appSetting "LicenseFile" (relative to the
    /// program's folder), holding the machine signature it was issued for, its expiry date and the
    /// readers it allows:
    /// { "MachineSignature": "...", "ExpiryDate": "2027-12-31", "ReadersSupportedList": "1111" }.
    /// Without a readable licence, or on a machine whose signature cannot be read, both checks fail.
    /// </summary>
    public class CardReaderLicenseService : ICardReaderLicenseService
    {
        public static string _readersSupportedList;

        private readonly License license;

        public CardReaderLicenseService()
        {
            try
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LicenseFile"] ?? "CardReader.lic");
                license = JsonConvert.DeserializeObject<License>(File.ReadAllText(file));
                _readersSupportedList = license?.ReadersSupportedList;
            }
            catch (Exception)
            {
                license = null;
            }
        }

        public bool ValidateDeviceDate()
        {
            return license != null && DateTime.Today <= license.ExpiryDate;
        }

        public bool IsCardReaderLogoLicenseValid()
        {
            string signature = AuthenticateService.GetPCSignature();
            return license != null && !string.IsNullOrEmpty(signature) && license.MachineSignature == signature;
        }

        private class License
        {
            public string MachineSignature { get; set; }
            public DateTime ExpiryDate { get; set; }
            public string ReadersSupportedList { get; set; }
        }
    }
}
