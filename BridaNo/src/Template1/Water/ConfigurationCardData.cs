/*
 * Groups the parsed contents of a configuration card: its CardID, MultiMeterExt data, action byte,
 * configuration date, the meter count with its list of MeterID values, and a StatusCode result.
 */
using System.Collections.Generic;
using DALVAREL.Enums;
using DALVAREL.Models;
using TemplatesProvider.Models;

namespace Template1.Water
{
    public class ConfigurationCardData
    {
        public CardID cardIdObject { set; get; }
        public MultiMeterExt meterExtObject { set; get; }
        public byte meterAction { set; get; }
        public DateTime configurationDate { set; get; }
        public int metersCount { set; get; }
        public List<MeterID> metersList { set; get; }

        public StatusCode StatusCode { set; get; }
    }
}
