/*
 * Property bag holding the parts of a customer card once it is read: card, client and meter
 * identities, a meter action byte, price schedule, deductions, off times, credit info and balance,
 * meter state, reading quantity, a maximum overdraft and a status code.
 */
using DALVAREL.Models;
using TemplatesProvider.Models;
using DALVAREL.Enums;

namespace Template1.Water
{
    public class CustomerCardData
    {
        public CardID cardIdObject { get; set; }
        public ClientID clientIdObject { get; set; }
        public MeterID meterIdObject { get; set; }
        public byte meterAction { get; set; }
        public PriceSched priceScedule { get; set; }
        public Deductions deductions { get; set; }
        public OffTimes offtimes { get; set; }
        public ThisCreditInfo creditInfo { get; set; }
        public CreditBalance creditBalance { get; set; }
        public MState meterStateObj { get; set; }
        public ReadingsQty readingQuantity { get; set; }
        public double MaxOverDraft { get; set; }
        public StatusCode StatusCode { get; set; }
    }
}
