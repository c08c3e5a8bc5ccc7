/*
 * Carries card and meter details as plain get/set properties with no logic or checks, so every
 * value, including null strings and zero numbers, passes through exactly as set.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Prirovio.CardManager.Utility.Models
{
    class CardBuffer
    {
        public int meterProtocol { get; set; }
        public int cardSize { get; set; }

        public int cardConnectionType { get; set; }
        /// <summary>
        /// Holds a single Newtonsoft JSON scalar, such as a string, number, boolean or null, not a
        /// JSON object or array.
        /// </summary>
        public JValue emg1107Buffer { get; set; }
        public string cardKey { get; set; }
        public string signature { get; set; }
        public string cardType { get; set; }
        public string buffer { get; set; }
        public string buffer2 { get; set; }
        public string buffer3 { get; set; }
        public string buffer4 { get; set; }
        public string meterType { get; set; }
        public string shapeType { get; set; }
        public string companyCode { get; set; }
        public string vendorId { get; set; }
        public Dictionary<string, string> emg1107BufferList { get; set; }
    }
}
