/*
 * Plain data types for maintenance cards. MaintenanceCardData groups card identity, multi-meter
 * extension, a meter action byte, a configuration date (the TemplatesProvider DateTime type, not
 * System.DateTime), a meter ID list with a count set independently of it, client category, price
 * schedule, off times, client ID and status. HolidayModel is a month and day pair with no year.
 */
using System;
using System.Collections.Generic;
using DALVAREL.Models;
using TemplatesProvider.Models;
using Models = TemplatesProvider.Models;
using DALVAREL.Enums;

namespace Template1.Water
{
    /// <summary>
    /// Maintenance card data type
    /// </summary>
    public class MaintenanceCardData
    {
        public CardID cardIdObject { get; set; }
        public MultiMeterExt meterExtObject { get; set; }
        public byte meterAction { get; set; }
        public Models.DateTime configurationDate { get; set; }
        public int metersCount { get; set; }
        public List<MeterID> metersList { get; set; }
        public byte clientCatagory { get; set; }
        public PriceSched priceScedule { get; set; }
        public OffTimes offtimes { get; set; }
        public ClientID ClientID { get; set; }
        public StatusCode StatusCode { get; set; }
    }

    /// <summary>
    /// Holiday model
    /// </summary>
    public class HolidayModel
    {
        public byte Month { get; set; }
        public byte Day { get; set; }
    }
}
