using Newtonsoft.Json;
using Prirovio.CardManager.CardReaders.Receiver;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.Veldevex.VeldevexReaders;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {
        /// <summary>
        /// Raises OnActionOccured with one step of the job.
        /// </summary>
        private void FireActionOccured(string actionDescription)
        {
            OnActionOccured?.Invoke(actionDescription);
        }

        /// <summary>
        /// Raises OnErrorOccured with one failure of the job.
        /// </summary>
        private void FireErrorOccured(string errorDescription)
        {
            OnErrorOccured?.Invoke(errorDescription);
        }

        /// <summary>
        /// Logs the reader's messages. When the reader reports an error, result gets the failure
        /// reply and false is returned.
        /// </summary>
        private bool CheckCardReaderMessages(ref string result)
        {
            CardManagementErrors error = CardManagementErrors.None;
            List<string> log = CardReader.GetLog(ref error);
            foreach (string line in log ?? new List<string>())
                FireActionOccured(line);
            if (error == CardManagementErrors.None)
                return true;

            FireErrorOccured("Card reader error: " + error);
            result = JsonConvert.SerializeObject(new { success = false, data = "", version = Version.Minor, error = error.ToString() });
            return false;
        }

        /// <summary>
        /// Reads the card for ReadCard. Veldevex readers read through the unified card library
        /// with the provider id, as WriteCardBuffer writes; the DCR reader reads by the card type
        /// code in type, the other readers the reader's card size. The bytes go out under
        /// "CardBuffer", null when the read failed. Exceptions go to ReadCard.
        /// </summary>
        private string ReadCardBuffer(MethodType methodType, string type, string vendor, int providerId)
        {
            string result = "";
            CardReaderInstance._readersSupportedList = _readersSupportedList;
            CardReader = CardReaderInstance.Instance;
            if (CardReader is null)
            {
                FireErrorOccured($"Error while reading card: CardReader = null");
                return JsonConvert.SerializeObject(new { result = false, buffer = "", code = Version.Minor, message = CardManagementErrors.CardHasBeenRemoved.ToString() });
            }
            if (CardReader.CardReaderType != CardReaderType.DCR_100F && !CheckCardReaderMessages(ref result))
                return result;

            try
            {
                CardReader.Connect();
                byte[] data;
                if ((CardReader.CardReaderType == CardReaderType.VELDEVEX_SCR3311 || CardReader.CardReaderType == CardReaderType.VELDEVEX_CLOUD4500F) && (CardReader.CardConnectionType != CardConnectionType.MEMORY || providerId != (int)MeterProvider.DefaultMeterProvider))
                {
                    data = ReadGhanaCard(providerId);
                }
                else if (CardReader.CardReaderType == CardReaderType.DCR_100F)
                {
                    int.TryParse(type, out int cardType);
                    data = CardReader.Read(cardType, vendor);
                }
                else
                {
                    data = CardReader.Read(CardReaderInstance.CardSize, vendor);
                }
                FireActionOccured($"Card Buffer: {(data == null ? "not read" : data.Length + " bytes")}");

                var value = new List<KeyValuePair<string, byte[]>> { new KeyValuePair<string, byte[]>("CardBuffer", data) };
                result = JsonConvert.SerializeObject(new { result = data != null, protocol = MeterProtocolsEnum.Landis_Gyr, values = value, code = Version.Minor, message = data != null ? "" : CardManagementErrors.InvalidCard.ToString() });

                FireActionOccured("Disconnect Card Reader");
                CardReader.IsOperationCompleted = true;
                CardReader.Disconnect();
                FireActionOccured("Card Reader Disconnected");
            }
            catch (Exception ex)
            {
                FireErrorOccured($"Error while reading card: {ex.Message}");
                CardReader.Disconnect();
                throw;
            }
            return result;
        }

        /// <summary>
        /// Reads the card in a Veldevex reader through the unified card library, on the reader
        /// slot WriteCardBuffer writes through; null when the library fails.
        /// </summary>
        private byte[] ReadGhanaCard(int meterProvider)
        {
            CircleReader circleReader = new CircleReader(CardReader.CardConnectionType == CardConnectionType.CONTACTLESS ? 0 : 1);
            circleReader.ReaderList = ((BaseCardsReader)CardReader).baseReader.ReaderList;
            UnifiedCardDeclarations.DetectDelegate detect = new VeldevexReaders.ReaderEngine().Detect;
            UnifiedCardDeclarations.ExecuteCommandDelegate execute = circleReader.ExecuteCommand;
            IntPtr buffer = Marshal.AllocHGlobal(UnifiedCardDeclarations.intBufferSize);
            try
            {
                int length = UnifiedCardDeclarations.intBufferSize;
                int status = UnifiedCardDeclarations.ReadCardData(buffer, ref length, meterProvider, detect, execute);
                FireActionOccured("Read Card Data: " + status);
                if (status != UnifiedCardDeclarations.MCARD_S_SUCCESS)
                    return null;
                byte[] data = new byte[length];
                Marshal.Copy(buffer, data, 0, length);
                return data;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                GC.KeepAlive(detect);
                GC.KeepAlive(execute);
            }
        }

        /// <summary>
        /// Writes the buffers through the unified card library, which finds the card through the
        /// reader engine and sends its commands through the Circle reader. The keys are the
        /// Base64 master and validation keys, the old and the new password (empty: none). True
        /// when the library succeeds.
        /// </summary>
        private bool WriteGhanaCard(List<string> buffers, int numOfBuffers, string masterKey, string validationKey, int meterProvider, CircleReader circleReader)
        {
            UnifiedCardDeclarations.DetectDelegate detect = new VeldevexReaders.ReaderEngine().Detect;
            UnifiedCardDeclarations.ExecuteCommandDelegate execute = circleReader.ExecuteCommand;
            byte[] oldPassword = string.IsNullOrEmpty(masterKey) ? null : Convert.FromBase64String(masterKey);
            byte[] newPassword = string.IsNullOrEmpty(validationKey) ? null : Convert.FromBase64String(validationKey);
            int status = UnifiedCardDeclarations.WriteCardData(buffers.ToArray(), ref numOfBuffers, ref oldPassword, ref newPassword, meterProvider, detect, execute);
            GC.KeepAlive(detect);
            GC.KeepAlive(execute);
            FireActionOccured("Write Card Data: " + status);
            return status == UnifiedCardDeclarations.MCARD_S_SUCCESS;
        }

        /// <summary>
        /// Writes the vendor identifier (meter version, vendor code such as "AS", company code)
        /// on the card in the DCR reader; 0 on success.
        /// </summary>
        private int WriteVendorIdentifier(short meterVersionId, string vendorName, ushort companyCode)
        {
            int status = Prirovio.DCRF.BaseReader.WriteVendorIdentifier(meterVersionId, vendorName, companyCode);
            FireActionOccured("Write Vendor Identifier: " + status);
            return status;
        }
    }
}
