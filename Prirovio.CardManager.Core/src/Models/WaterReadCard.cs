using System;

namespace Prirovio.CardManager.Core.Models
{
    /// <summary>
    /// One water card or mass-check record as the water-card libraries return it. The members are
    /// fields because the libraries fill them through ref arguments, with the types those calls
    /// take.
    /// </summary>
    public class WaterReadCard
    {
        public byte aReaderType;
        public uint aCardSN;
        public IntPtr BufferReading;
        public int CardType;
        public int aCount;
        public ushort AreaNo;
        public uint aConsumerID;
        public byte aConsumerType;
        public byte aBuyTimes;
        public byte aBuyTimesMeter;
        public double aOverdraftThreshold;
        public double aRemainWaring;
        public double aConsumedCredit;
        public double aConsumedCreditMothly;
        public double aOverdraftCredit;
        public double aRemainCredit;
        public double aQuantityTotal;
        public double aQuantityTotalNeg;
        public double ThisMonthMoney;
        public double ThisMonthQuantity;
        public double[] MonthQuantity = new double[12];
        public ushort aMeterState;
        public bool aBitWeekEndFri;
        public bool aBitWeekEndSat;
        public byte aWorkTimeStartHour;
        public byte aWorkTimeStartMin;
        public byte aWorkTimeEndHour;
        public byte aWorkTimeEndMin;
        public byte aBatErrorTimes;
        public byte aMegnaticTimes;
        public byte aValveErrorTimes;
        public byte aOpenBatteryTimes;
        public byte aOpenCoverTimes;
        public DateTime LastOpenDate;
        public DateTime aSysTime;
        public double QuantityTotal;
        public DateTime LastBatteryDate;
        public short ret;
    }
}
