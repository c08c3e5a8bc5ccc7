/*
 * Holds the settings parsed for or written to an authentication card: meter, department and
 * operator ids, counts, two optional dates, and raw flag bytes. Separate boolean switches choose
 * which data groups the card requests. A customer id range sits alongside them. Every member is a
 * public read-write property with no validation.
 */
using System;
using Template1.Enums;

namespace Template1.Water
{
    public class AuthenticationModel
    {
        public uint MeterId { set; get; }
        public ushort DepartmentId { set; get; }
        public ushort OperatorId { set; get; }
        public ushort TimeEffective { set; get; }
        public ushort MeterCount { set; get; }
        public ushort CommandsSize { set; get; }

        /// <summary>
        /// Nullable, so both dates start as null and can stay null when no date is present.
        /// </summary>
        public DateTime? ExpirationDate { set; get; }
        public DateTime? LastTransactionDate { set; get; }

        public byte DataFlags { set; get; }
        public byte InterfaceFlags { set; get; }
        public byte Signature { set; get; }
        public CardOperationType CardType { set; get; }
        public bool EnableReturnSelectedRetrievalData { set; get; }
        public bool EnableReturnBillingPeriodHistory { set; get; }
        public bool EnableReturnConfigurationData { set; get; }
        public bool IsNewFirmware { set; get; }
        public bool EnableIntantaneousControlData { set; get; }
        public bool EnableReturnMeteringData { set; get; }
        public bool EnableReturnTariff_PaymentData { set; get; }
        public bool EnableReturnMainMeterData { set; get; }
        public bool IsMeterCard { set; get; }
        public bool IsUserInterfaceCard { set; get; }
        public uint StartCustomerId { set; get; }
        public uint EndCustomerId { set; get; }

        /// <summary>
        /// A new instance starts as PrepaidGas unless this is set; every other member starts at its
        /// type's default, so all switches are false.
        /// </summary>
        public MeterModelCode MeterType { set; get; } = MeterModelCode.PrepaidGas;

        public bool EnableReturnClientAndMeterData { set; get; }
        public bool EnableReturnPriceScheduleData { set;get; }
        public bool EnableReturnDeductionData { set;get; }
        public bool EnableReturnOfftimesData { set;get; }
        public bool EnableReturnCreditInfoData { set;get; }
        public bool EnableReturnCreditBalanceData { set;get; }
        public bool EnableReturnReadingQuantityData { set;get; }
        public bool EnableReturnMStateData { set;get; }

        public bool isMeterGenerated { get; set; }
        public bool PutOnMeter { get; set; }

    }
}
