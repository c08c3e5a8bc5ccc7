/*
 * Data holder for a retrieval card that has been read: card identity, multi-meter extension, a
 * requested data action byte, a meter count, per-meter data and a status code.
 */
using DALVAREL.Enums;
using DALVAREL.Models;
using TemplatesProvider.Models;

namespace Template1.Water.CardModels
{
    public class RetrievalCardModel
    {
        public CardID CardIdObject { get; set; }
        public MultiMeterExt MeterExtObject { get; set; }
        public byte ReqDataAction { get; set; }
        public ushort MeterCount { get; set; }
        public MeterData[] MeterData { get; set; }
        public StatusCode StatusCode { get; set; }
    }
}
