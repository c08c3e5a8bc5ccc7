using Newtonsoft.Json;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Infrastructure;
using Prirovio.CardManager.Utility.Protocol1107_Optical;
using System;
using System.Collections.Generic;

namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {
        /// <summary>
        /// Reads the meter at the optical probe on comPort: its id and its live data,
        /// {success, meterId, data (Base64), utilityVersion, error}, in the envelope of
        /// ListComPorts.
        /// </summary>
        public string ReadMeterWithOptical(string comPort)
        {
            try
            {
                FireActionOccured("Read meter with optical probe on " + comPort);
                byte[] data = new Optical_1107(comPort).ReadData(UserRequestMeterReplyDataPackets.ReadLivedata, out DataNewDataListPacket newDataList, out long meterId);
                FireActionOccured($"Meter {meterId}: {data.Length} bytes");
                return JsonConvert.SerializeObject(new { success = true, meterId, data, utilityVersion = Version, error = "" });
            }
            catch (Exception ex)
            {
                return OpticalFailure("reading", ex);
            }
        }

        /// <summary>
        /// Configures the meter at the optical probe on comPort with the commands of the request's
        /// card buffer: each emg1107BufferList value (Base64) one command, in order, and
        /// emg1107Buffer (Base64), when given, as the configuration buffer sent last. The request
        /// is the service's JSON object or a MessageModel. Replies {success, meterId, utilityVersion,
        /// error}, failures as ListComPorts does.
        /// </summary>
        public string Write1107Optical(dynamic request, int method, string comPort)
        {
            try
            {
                FireActionOccured("Method Type: " + ((MethodType)method).ToString());
                var commands = new List<byte[]>();
                string buffers = JsonConvert.SerializeObject(request.cardBuffer.emg1107BufferList);
                foreach (var p in JsonConvert.DeserializeObject<Dictionary<string, string>>(buffers) ?? new Dictionary<string, string>())
                {
                    if (!string.IsNullOrEmpty(p.Value))
                        commands.Add(Convert.FromBase64String(p.Value));
                }
                string configuration = request.cardBuffer.emg1107Buffer?.ToString();

                // The meter takes the commands only after an authentication with its own id.
                var optical = new Optical_1107(comPort);
                long meterId = optical.GetMeterNo();
                FireActionOccured($"Meter {meterId}: {commands.Count} commands");
                if (meterId <= 0)
                    throw new InvalidOperationException("No meter at the optical probe");
                bool configured = string.IsNullOrEmpty(configuration)
                    ? optical.ConfigureMeter(commands, (uint)meterId, 0, 0, 1)
                    : optical.ConfigureMeter(commands, Convert.FromBase64String(configuration), (uint)meterId, 0, 0, 1);
                if (!configured)
                    throw new InvalidOperationException("The meter refused the commands");

                return JsonConvert.SerializeObject(new { success = true, meterId, utilityVersion = Version, error = "" });
            }
            catch (Exception ex)
            {
                return OpticalFailure("writing", ex);
            }
        }

        /// <summary>
        /// The failure reply of the optical jobs, as ListComPorts gives it.
        /// </summary>
        private string OpticalFailure(string job, Exception ex)
        {
            FireErrorOccured($"Error while {job} meter with optical probe: " + ex.Message);
            return JsonConvert.SerializeObject(new { success = false, messageBoard = "", utilityVersion = Version, error = CardManagementErrors.General_Error.ToString(), data = GetApduErrorCodeFromException(ex) });
        }
    }
}
