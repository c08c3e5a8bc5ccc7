/*
 * Exposes a card library's exported functions as managed methods for one vendor and meter pair.
 * Each public method looks up its export by name through GetDelegate, which asks
 * TemplateProcFactory for the raw address under TemplateType.Template2 and marshals it to a
 * delegate, then calls it with the caller's buffers and structs. The native result is cast to
 * MsgCode and handed to GenerateResponse, which logs the call with its named values and builds a
 * TemplateProviderResponse. Any failure is logged and rethrown wrapped in an Exception whose
 * message is the failing method's name.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using DALVAREL.Models;
using Prirovio.DCRF;
using TemplatesProvider.Factory;
using TemplatesProvider.Models;
using DateTime = System.DateTime;

namespace TemplatesProvider.Providers
{
    /// <summary>
    /// Holds no state beyond the two lookup keys, so every call goes back to TemplateProcFactory
    /// for its export; whether that lookup is cached is decided by the factory, not here.
    /// </summary>
    public class Template2Provider
    {
        /// <summary>
        /// Vendor key passed with every export lookup; it is set once in the constructor and never
        /// changed.
        /// </summary>
        private readonly string _vendor;
        /// <summary>
        /// Meter key, paired with the vendor key in every lookup, so one instance always resolves
        /// exports for the same vendor and meter selection.
        /// </summary>
        private readonly string _meter;

        /// <summary>
        /// Hidden so that no instance can exist without both lookup keys.
        /// </summary>
        private Template2Provider() { }

        public Template2Provider(string vendor, string meter)
        {
            // Null and empty are both rejected with ArgumentNullException, so GetDelegate never
            // sends an empty key to the factory.
            if (string.IsNullOrEmpty(vendor))
                throw new ArgumentNullException(nameof(vendor));

            if (string.IsNullOrEmpty(meter))
                throw new ArgumentNullException(nameof(meter));

            _vendor = vendor;
            _meter = meter;
        }

        /// <summary>
        /// Hands a buffer pointer back to the library's DeleteArray export. The pointer goes by
        /// ref, so the response carries whatever value the export leaves in this local copy; the
        /// caller's own variable is not changed. GenerateResponse skips logging for this method by
        /// name.
        /// </summary>
        public unsafe TemplateProviderResponse DeleteArray(byte* cardWritingBuffer)
        {
            try
            {
                var proc = GetDelegate<DeleteArrayDelegate>("DeleteArray");
                var msgCode = (MsgCode)proc(ref cardWritingBuffer);
                return GenerateResponse(cardWritingBuffer, msgCode);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                // Rethrows with this method's name as the message and the original as inner
                // exception. A lookup failure therefore nests twice: outer message DeleteArray,
                // inner message GetDelegate, then the factory's or marshaller's own exception.
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Passes a raw pointer to the DeletePointer export; no buffer is returned, so the response
        /// Buffer stays null even on SUCCESS, and GenerateResponse does not log this call.
        /// </summary>
        public unsafe TemplateProviderResponse DeletePointer(void* ptr)
        {
            try
            {
                var proc = GetDelegate<DeletePointerDelegate>("DeletePointer");
                var msgCode = (MsgCode)proc((void*)ptr);
                return GenerateResponse(null, msgCode);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Decodes a read card image into CardID and MultiMeterExt through the ReadCardInfo export.
        /// The out values are set only by the native call; if GetDelegate throws first they stay
        /// unassigned, which the compiler accepts because the catch block always throws.
        /// </summary>
        public unsafe TemplateProviderResponse ReadCardInfo(byte[] cardReadingBuffer, out CardID cardId, out MultiMeterExt multiMeterExt)
        {
            try
            {
                var proc = GetDelegate<ReadCardInfoDelegate>("ReadCardInfo");
                var msgCode = (MsgCode)proc(cardReadingBuffer, out cardId, out multiMeterExt);
                // The named tuples are only passed to the log; the response holds just the
                // MsgCode, and the decoded structs reach the caller through the out parameters.
                return GenerateResponse(null, msgCode, ("cardId", cardId), ("multiMeterExt", multiMeterExt));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Same pattern as ReadCardInfo, but the ReadClientInfo export yields the ClientID section
        /// instead of CardID.
        /// </summary>
        public unsafe TemplateProviderResponse ReadClientInfo(byte[] cardReadingBuffer, out ClientID clientID, out MultiMeterExt multiMeterExt)
        {
            try
            {
                var proc = GetDelegate<ReadClientInfoDelegate>("ReadClientInfo");
                var msgCode = (MsgCode)proc(cardReadingBuffer, out clientID, out multiMeterExt);
                return GenerateResponse(null, msgCode, ("clientID", clientID), ("multiMeterExt", multiMeterExt));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Same pattern as ReadCardInfo, but the ReadMeterInfo export yields the MeterID section.
        /// </summary>
        public unsafe TemplateProviderResponse ReadMeterInfo(byte[] cardReadingBuffer, out MeterID meterID, out MultiMeterExt multiMeterExt)
        {
            try
            {
                var proc = GetDelegate<ReadMeterInfoDelegate>("ReadMeterInfo");
                var msgCode = (MsgCode)proc(cardReadingBuffer, out meterID, out multiMeterExt);
                return GenerateResponse(null, msgCode,
                    ("meterID", meterID),
                    ("multiMeterExt", multiMeterExt));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Passes the read image and the identity structs by ref to the InitializeCard export;
        /// changes it makes to the structs or to writingBuf flow straight back to the caller. On
        /// SUCCESS the response also carries writingBuf as its Buffer.
        /// </summary>
        public unsafe TemplateProviderResponse InitializeCard(byte[] readingBuf, ref byte* writingBuf, ref CardID cardID, ref ClientID clientID, ref MeterID meterID)
        {
            try
            {
                var proc = GetDelegate<InitializeCardDelegate>("InitializeCard");
                var msgCode = (MsgCode)proc(readingBuf, ref writingBuf, ref cardID, ref clientID, ref meterID);
                return GenerateResponse(writingBuf, msgCode,
                    ("cardID", cardID), ("clientID", clientID),
                    ("meterID", meterID));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Sends the full client state to the SetClientCard export: identity structs, meter
        /// actions, price schedule, deductions, off times, credit info, overdraft limit and
        /// security keys. writingBufSize comes back as an out value and writingBuf by ref; on
        /// SUCCESS the response pairs that pointer with the code.
        /// </summary>
        public unsafe TemplateProviderResponse SetClientCard(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MeterID meterID, ref ClientID clientID,
            ref byte meterActions, ref PriceSched priceSched, ref Deductions deductions, ref OffTimes offTimes, ref ThisCreditInfo recharge, ref double maxOverdraftCredit, ref SecurityKeys securityKeys)
        {
            try
            {
                var proc = GetDelegate<SetClientCardDelegate>("SetClientCard");
                var msgCode = (MsgCode)proc(readingBuf, ref writingBuf, out writingBufSize, ref cardID,
                    ref meterID, ref clientID, ref meterActions, ref priceSched,
                    ref deductions, ref offTimes, ref recharge, ref maxOverdraftCredit, ref securityKeys);
                // securityKeys is passed to the export but left out of the logged values, so it is
                // not handed to LogHelper from here.
                return GenerateResponse(writingBuf, msgCode,
                    ("writingBufSize", writingBufSize), ("cardID", cardID), ("meterID", meterID), ("clientID", clientID),
                    ("meterActions", meterActions), ("priceSched", priceSched), ("deductions", deductions), ("offTimes", offTimes), ("recharge", recharge),
                    ("maxOverdraftCredit", maxOverdraftCredit));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Takes exactly the same arguments as SetClientCard and follows the same flow, but calls
        /// the ReplaceClientCard export.
        /// </summary>
        public unsafe TemplateProviderResponse ReplaceClientCard(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MeterID meterID, ref ClientID clientID,
            ref byte meterActions, ref PriceSched priceSched, ref Deductions deductions, ref OffTimes offTimes, ref ThisCreditInfo recharge, ref double maxOverdraftCredit, ref SecurityKeys securityKeys)
        {
            try
            {
                var proc = GetDelegate<ReplaceClientCardDelegate>("ReplaceClientCard");
                var msgCode = (MsgCode)proc(readingBuf, ref writingBuf, out writingBufSize, ref cardID, ref meterID,
                    ref clientID, ref meterActions, ref priceSched, ref deductions, ref offTimes,
                    ref recharge, ref maxOverdraftCredit, ref securityKeys);
                return GenerateResponse(writingBuf, msgCode,
                    ("cardID", cardID), ("meterID", meterID), ("clientID", clientID),
                    ("meterActions", meterActions), ("priceSched", priceSched), ("deductions", deductions), ("offTimes", offTimes),
                    ("recharge", recharge), ("maxOverdraftCredit", maxOverdraftCredit));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Decodes a client card image into identity, meter actions, price schedule, deductions,
        /// off times and credit info, plus CreditBalance, ReadingsQty, MState and the overdraft
        /// limit. Nothing is written, so the response Buffer is null.
        /// </summary>
        public unsafe TemplateProviderResponse ReadClientCard(byte[] readingBuf, out CardID expectedObj, out MeterID expectedMeterID,
            out ClientID expectedClientID, out byte meterActions, out PriceSched priceSched, out Deductions deductions, out OffTimes offTimes,
            out ThisCreditInfo thisCreditInfo, out CreditBalance creditBalance, out ReadingsQty readingsQty, out MState mState, out double maxOverdraftCredit)
        {
            try
            {
                var proc = GetDelegate<ReadClientCardDelegate>("ReadClientCard");
                var msgCode = (MsgCode)proc(readingBuf, out expectedObj, out expectedMeterID, out expectedClientID, out meterActions,
                    out priceSched, out deductions, out offTimes, out thisCreditInfo, out creditBalance, out readingsQty,out mState, out maxOverdraftCredit);
                return GenerateResponse(null, msgCode, ("expectedObj", expectedObj),
                    ("expectedMeterID", expectedMeterID), ("expectedClientID", expectedClientID),
                    ("meterActions", meterActions), ("priceSched", priceSched), ("deductions", deductions),
                    ("offTimes", offTimes), ("thisCreditInfo", thisCreditInfo),
                    ("creditBalance", creditBalance), ("readingsQty", readingsQty), ("mState", mState));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Models.DateTime is the compact month, year and minute struct; the alias at the top of
        /// this file makes a bare DateTime mean System.DateTime, so the card type must be written
        /// qualified. On SUCCESS the response carries writingBuf.
        /// </summary>
        public unsafe TemplateProviderResponse SetConfigrationCard(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID,
        ref MultiMeterExt multiMeterExt, ref byte meterActions, ref Models.DateTime datetime, ref SecurityKeys securityKeys)
        {
            try
            {
                var proc = GetDelegate<SetConfigrationCardDelegate>("SetConfigrationCard");
                var msgCode = (MsgCode)proc(readingBuf, ref writingBuf, out writingBufSize, ref cardID, ref multiMeterExt, ref meterActions, ref datetime, ref securityKeys);
                return GenerateResponse(writingBuf, msgCode, ("cardID", cardID), ("writingBufSize", writingBufSize),
                    ("multiMeterExt", multiMeterExt), ("meterActions", meterActions), ("datetime", datetime));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Besides the fixed out structs, the export receives returnedMeterActions and meterID as
        /// pointers by ref and reports count through an out value; only count is logged, the
        /// pointer contents are not.
        /// </summary>
        public unsafe TemplateProviderResponse ReadConfigrationCard(byte[] readingBuf, out CardID expectedCardId, out MultiMeterExt cardConfig, out byte expectedActions, ref byte* returnedMeterActions, out int count,
            ref MeterID* meterID, out Models.DateTime datetime)
        {
            try
            {
                var proc = GetDelegate<ReadConfigrationCardDelegate>("ReadConfigrationCard");
                var msgCode = (MsgCode)proc(readingBuf, out expectedCardId, out cardConfig, out expectedActions, ref returnedMeterActions, out count, ref meterID, out datetime);
                return GenerateResponse(null, msgCode, ("expectedCardId", expectedCardId), ("cardConfig", cardConfig),
                    ("expectedActions", expectedActions),
                    ("count", count), ("datetime", datetime));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Passes maintenance settings, category, a Models.DateTime and ClientID to the
        /// SetMaintainCard export; writingBuf comes back through ref and writingBufSize through
        /// out, while the response built here is given no Buffer.
        /// </summary>
        public unsafe TemplateProviderResponse SetMaintainCard(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MultiMeterExt multiMeterExt,
            ref byte meterActions, ref PriceSched priceSch, ref OffTimes offTimes, ref byte category, ref Models.DateTime datetime, ref ClientID clientID)
        {
            try
            {
                var proc = GetDelegate<SetMaintainCardDelegate>("SetMaintainCard");
                var msgCode = (MsgCode)proc(readingBuf, ref writingBuf, out writingBufSize, ref cardID, ref multiMeterExt,
                    ref meterActions, ref priceSch, ref offTimes, ref category, ref datetime, ref clientID);
                return GenerateResponse(null, msgCode, ("writingBufSize", writingBufSize), ("cardID", cardID),
                    ("multiMeterExt", multiMeterExt), ("meterActions", meterActions), ("priceSch", priceSch), ("offTimes", offTimes),
                    ("category", category), ("datetime", datetime), ("clientID", clientID));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// Reads back the maintenance sections written by SetMaintainCard; count is returned
        /// alongside the meterIDs and returnedMeterActions pointers, which the export receives by
        /// ref.
        /// </summary>
        public unsafe TemplateProviderResponse ReadMaintainCard(byte[] readingBuf, out CardID cardID, out MultiMeterExt multiMeterExt, out byte meterActions, out PriceSched priceSch, out OffTimes offTimes,
            out int count, ref MeterID* meterIDs, ref byte* returnedMeterActions, out byte category, out Models.DateTime datetime, out ClientID clientID)
        {
            try
            {
                var proc = GetDelegate<ReadMaintainCardDelegate>("ReadMaintainCard");
                var msgCode = (MsgCode)proc(readingBuf, out cardID, out multiMeterExt, out meterActions, out priceSch, out offTimes, out count, ref meterIDs, ref returnedMeterActions, out category, out datetime, out clientID);
                // category is logged under the key activity, so a log search for it needs that
                // name.
                return GenerateResponse(null, msgCode, ("cardID", cardID), ("multiMeterExt", multiMeterExt), ("meterActions", meterActions), ("priceSch", priceSch), ("offTimes", offTimes),
                    ("count", count), ("activity", category), ("datetime", datetime), ("clientID", clientID));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);

            }
        }

        /// <summary>
        /// count goes in and out by ref, unlike the out counts elsewhere, so the language requires
        /// the caller to assign it before the call; meteDataArr is likewise passed by ref for the
        /// export to use.
        /// </summary>
        public unsafe TemplateProviderResponse ReadRetrievalCard(byte[] readingBuf, out CardID cardIDTest, out MultiMeterExt cardConfig, out byte reqData,
            ref short count, ref MeterData* meteDataArr)
        {

            try
            {
                var proc = GetDelegate<ReadRetrievalCardDelegate>("ReadRetrievalCard");
                var msgCode = (MsgCode)proc(readingBuf, out cardIDTest, out cardConfig, out reqData, ref count, ref meteDataArr);
                return GenerateResponse(null, msgCode, ("cardIDTest", cardIDTest), ("cardConfig", cardConfig), ("reqData", reqData), ("count", count));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Sends a retrieval request built from CardID, MultiMeterExt and a request byte. As in
        /// SetMaintainCard, the response is built without a Buffer, so the written pointer and size
        /// reach the caller only through writingBuf and writingBufSize.
        /// </summary>
        public unsafe TemplateProviderResponse SetRetrievalCard(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardIDTest, ref MultiMeterExt cardConfigTest,
       ref byte reqDataTest)
        {

            try
            {
                var proc = GetDelegate<SetRetrievalCardDelegate>("SetRetrievalCard");
                var msgCode = (MsgCode)proc(readingBuf, ref writingBuf, out writingBufSize, ref cardIDTest, ref cardConfigTest, ref reqDataTest);
                return GenerateResponse(null, msgCode, ("writingBufSize", writingBufSize), ("cardIDTest", cardIDTest), ("cardConfigTest", cardConfigTest), ("reqDataTest", reqDataTest));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Takes the reading buffer as an IntPtr rather than a byte array, so the caller supplies a
        /// raw address; clearMode is passed through unchanged and logged.
        /// </summary>
        public unsafe TemplateProviderResponse ClearCard(IntPtr ReadingBuf, byte clearMode)
        {
            try
            {
                var proc = GetDelegate<ClearCardDelegate>("ClearCard");
                var msgCode = (MsgCode)proc(ReadingBuf, clearMode);
                return GenerateResponse(null, msgCode, ("clearMode", clearMode));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Starts from a null buffer pointer and a new zero-filled 200-byte array, then lets the
        /// CreateCard export update card and the pointer by ref. On SUCCESS the response carries
        /// the pointer as the call left it, which is still null if the export did not set it.
        /// </summary>
        public unsafe TemplateProviderResponse CreateCard(ref CardID card)
        {
            try
            {
                var proc = GetDelegate<CreateCardDelegate>("CreateCard");
                byte* buffer = null;
                byte[] temp = new byte[200];
                var msgCode = (MsgCode)proc(ref buffer, temp, ref card);
                return GenerateResponse(buffer, msgCode, ("card", card));

            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }


        #region Implementation

        /// <summary>
        /// Get delegate of function from raw proc address
        /// </summary>
        /// <typeparam name="T">Delegate for function</typeparam>
        /// <param name="procName">Proccedure name</param>
        /// <returns>Proccedure reference</returns>
        private T GetDelegate<T>(string procName)
        {
            try
            {
                // The lookup is keyed by vendor, meter, export name and TemplateType.Template2, so
                // every method of this class resolves its export under Template2.
                var procRaw = TemplateProcFactory.GetProcAddress(_vendor, _meter, procName, TemplateType.Template2);
                // T has no Delegate constraint, so the Delegate is cast through object; a T that
                // GetDelegateForFunctionPointer cannot use, such as a non-delegate or generic
                // type, makes it throw, which lands in the catch below.
                return (T)(object)Marshal.GetDelegateForFunctionPointer(procRaw, typeof(T));
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private unsafe TemplateProviderResponse GenerateResponse(byte* buffer, MsgCode msgCode, params (string key, object value)[] parameters)
        {
            // Takes the caller's name from the stack frame directly above, so this must be called
            // straight from the public method it reports; a call through another helper would log
            // that helper's name and would not match the DeleteArray and DeletePointer exclusion.
            var CallType = new StackTrace().GetFrame(1).GetMethod().Name;
            // DeleteArray and DeletePointer calls are not logged; every other caller logs the code
            // as both number and name, together with its named values.
            if (CallType != nameof(DeleteArray) && CallType != nameof(DeletePointer))
                LogHelper.Log(MethodBase.GetCurrentMethod().ReflectedType.Name, CallType, DateTime.Now.ToShortTimeString()
                             , " Return value is cardResult 'msgCode' = " + (int)msgCode + " - " + msgCode, parameters);

            // Only SUCCESS exposes the buffer pointer; any other code yields a response whose
            // Buffer keeps its default, so Buffer is meaningful only after ResponseMessage equals
            // SUCCESS.
            if (msgCode == MsgCode.SUCCESS)
            {
                return new TemplateProviderResponse
                {
                    Buffer = buffer,
                    ResponseMessage = msgCode
                };
            }
            return new TemplateProviderResponse
            {
                ResponseMessage = msgCode
            };
        }

        #endregion
    }
}
