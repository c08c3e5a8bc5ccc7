using Newtonsoft.Json;
using Prirovio.CardManager.CardReaders.Receiver;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Models;
using System;
using System.Collections.Generic;

namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {
        /// <summary>
        /// The mass-check records of old water meters on the card; null when there is no card.
        /// </summary>
        public List<WaterReadCard> ReadRetrievalWaterOldMeter()
        {
            return OnWaterCard("Read Retrieval Water Old Meter", meterType => CardReader.ReadRetrivalCards(meterType));
        }

        /// <summary>
        /// Makes the card a mass-check card; false when there is no card or it fails.
        /// </summary>
        public bool MakeMassCheckCard()
        {
            return OnWaterCard("Make Mass Check Card", meterType => CardReader.MakeMassCheckCard(meterType));
        }

        /// <summary>
        /// Clears the water data of the card; false when there is no card or it fails.
        /// </summary>
        public bool ClearCard()
        {
            return OnWaterCard("Clear Card", meterType => CardReader.ClearCard());
        }

        /// <summary>
        /// Whether the card is one of the own cards, by its vendor identifier:
        /// {result, isPrirovioCard, code, message}.
        /// </summary>
        public string IsPrirovioCard()
        {
            try
            {
                string vendor = OnWaterCard("Is Prirovio Card", meterType => meterType);
                if (vendor == null)
                    return JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.CardHasBeenRemoved.ToString() });

                bool own = vendor == ((int)DCRFReader.VendorsMetersTypesEnum.PrirovioV5).ToString() || vendor == ((int)DCRFReader.VendorsMetersTypesEnum.PrirovioV8).ToString();
                return JsonConvert.SerializeObject(new { result = true, isPrirovioCard = own, code = Version.Minor, message = "" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.InvalidCard.ToString() });
            }
        }

        /// <summary>
        /// Runs a water-card job on the detected reader with the meter type of the card (its
        /// vendor identifier). No reader gives the default result; an error disconnects, resets
        /// the reader instance and is rethrown.
        /// </summary>
        private T OnWaterCard<T>(string job, Func<string, T> run)
        {
            FireActionOccured(job);
            CardReaderInstance._readersSupportedList = _readersSupportedList;
            CardReader = CardReaderInstance.Instance;
            if (CardReader is null)
            {
                FireErrorOccured($"Error while reading card: CardReader = null");
                return default(T);
            }
            try
            {
                CardReader.Connect();
                T result = run(CardReader.ReadCardVendor());
                CardReader.IsOperationCompleted = true;
                CardReader.Disconnect();
                return result;
            }
            catch (Exception ex)
            {
                FireErrorOccured($"{job}: {ex.Message}");
                CardReader.Disconnect();
                CardReaderInstance.Reset();
                throw;
            }
        }

        /// <summary>
        /// This machine's signature (processor and disk serials), encrypted under the key that
        /// GetSignatureHash decrypts with, made from the request's VendorId and TerminalId:
        /// {isSucceed, sessionKey (Base64), majorVersion, message}.
        /// </summary>
        public string GetMachineSignature(string message)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<dynamic>(message);
                string vendorId = data.VendorId.ToString(), terminalId = data.TerminalId.ToString();
                byte[] key = ConcatKey(vendorId, terminalId, "BASE64_KEY_PART_PLACEHOLDER");
                var cipherText = Encrypt(AuthenticateService.GetPCSignature(), key, Convert.FromBase64String("BASE64_IV_PLACEHOLDER"));
                return JsonConvert.SerializeObject(new { isSucceed = true, sessionKey = Convert.ToBase64String(cipherText), majorVersion = Version.Minor, message = "" });
            }
            catch (Exception ex)
            {
                FireErrorOccured("GetMachineSignature:" + ex.Message);
                return JsonConvert.SerializeObject(new { isSucceed = false, sessionKey = "", majorVersion = Version.Minor, message = "Get Machine Signature Failed" });
            }
        }
    }
}
