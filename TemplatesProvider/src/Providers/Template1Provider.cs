/*
 * Forwards card read and write calls for one vendor and meter to a Template1 implementation loaded
 * at run time, calling its methods by reflection. Each public method fetches the cached template
 * instance, looks up the target method by its exact parameter types, invokes it on the instance,
 * logs the integer result with its MsgCode name, and returns it. Any failure is logged and
 * rethrown, wrapped in an Exception whose message is the calling method's name.
 */
namespace TemplatesProvider.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Prirovio.DCRF;
    using TemplatesProvider.Factory;
    using TemplatesProvider.Models;
    using DateTime = System.DateTime;

    public unsafe class Template1Provider
    {
        private readonly string _vendor;
        private readonly string _meter;
        /// <summary>
        /// This list is static, so instances loaded by one provider are reused by every provider
        /// with the same vendor and meter.
        /// </summary>
        private static List<TemplateInstance> _templateInstances;

        /// <summary>
        /// It is hidden so a provider always carries a vendor and a meter.
        /// </summary>
        private Template1Provider()
        { }

        public Template1Provider(string vendor, string meter)
        {
            // Empty strings are rejected as well as null, both with ArgumentNullException.
            if(string.IsNullOrEmpty(vendor))
            {
                throw new ArgumentNullException(nameof(vendor));
            }

            if (string.IsNullOrEmpty(meter))
            {
                throw new ArgumentNullException(nameof(meter));
            }

            _vendor = vendor;
            _meter = meter;
        }

        public int ReadBinary(ref byte[] readingbuffer, string type)
        {
            try
            {
                var template1Instance = GetTemplate1Instance();
                // The ref parameter must be matched with a by-ref byte array type, or GetMethod
                // finds no overload and returns null.
                var readBinaryMethod = template1Instance.AssemblyType.GetMethod("ReadBinary", new Type[] { typeof(byte[]).MakeByRefType(), typeof(string) });
                object[] args = new object[] { readingbuffer, type };
                var cardResult = (int)readBinaryMethod.Invoke(template1Instance.AssemblyInstance, args);
                // Invoke writes the callee's ref result back into the args array, not into
                // readingbuffer, so it is copied out here.
                readingbuffer = (byte[])args[0];
                // The cast to MsgCode only labels the code in the log; a value the enum does not
                // list prints as its number.
                LogHelper.Log(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), " Return value is [cardResult] : " + cardResult + " - " + ((MsgCode)cardResult));
                return cardResult;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                // Wrapping keeps the original exception as InnerException and puts the failing
                // method's name in the message.
                throw new System.Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        public int WriteBinary(IntPtr cardWritingBufferPtr, byte[] writingBuffer)
        {
            try
            {
                var template1Instance = GetTemplate1Instance();
                // Selects the target's WriteBinary overload that takes a single byte array.
                var writeBinaryMethod = template1Instance.AssemblyType.GetMethod("WriteBinary", new Type[] { typeof(byte[]) });
                var cardResult = (int)writeBinaryMethod.Invoke(template1Instance.AssemblyInstance, new object[] { writingBuffer });
                LogHelper.Log(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), " Return value is [cardResult] : " + cardResult + " - " + ((MsgCode)cardResult));
                return cardResult;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new System.Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Write top data on card
        /// </summary>
        /// <returns>cardResult</returns>
        /// <param name="writingBuffer">writingBuffer</param>
        /// <param name="type">type</param>
        /// <param name="signature">signature</param>
        public int WriteBinary(byte* writingBuffer, string type, byte[] signature)
        {
            try
            {
                var template1Instance = GetTemplate1Instance();
                var writeBinaryMethod = template1Instance.AssemblyType.GetMethod("WriteBinary", new Type[] { typeof(byte*), typeof(string), typeof(byte[]) });
                // A pointer cannot be placed in an object array, so the address travels as an
                // IntPtr for the byte* parameter.
                var cardResult = (int)writeBinaryMethod.Invoke(template1Instance.AssemblyInstance, new object[] { (IntPtr)writingBuffer, type, signature });
                // A null signature is logged as an empty Base64 string rather than failing the
                // conversion.
                LogHelper.Log(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), " Return value is [cardResult] : " + cardResult + " - " + ((MsgCode)cardResult) + " - [type] : " + type + " - [signature] : " + Convert.ToBase64String(signature ?? new byte[0]));
                return cardResult;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new System.Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        private TemplateInstance GetTemplate1Instance()
        {
            try
            {
                if (_templateInstances == null)
                {
                    _templateInstances = new List<TemplateInstance>();
                }
                // Instances are keyed by vendor, meter and template type, so the first call
                // creates and stores the Template1 instance and later calls return that same one.
                var templateInstance = _templateInstances.FirstOrDefault(t => t.Vendor == _vendor && t.Meter == _meter && t.Template == TemplateType.Template1);
                if (templateInstance == null)
                {
                    templateInstance = TemplateInstance.CreateTemplateInstance(_vendor, _meter, TemplateType.Template1);
                    _templateInstances.Add(templateInstance);
                }

                return templateInstance;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(MethodBase.GetCurrentMethod().ReflectedType.Name, MethodBase.GetCurrentMethod().Name, DateTime.Now.ToShortTimeString(), ex);
                throw new System.Exception(MethodBase.GetCurrentMethod().Name, ex);
            }
        }
    }
}
