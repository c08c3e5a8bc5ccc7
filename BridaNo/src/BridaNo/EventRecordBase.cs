/*
 * Models meter event records as a base class plus one subclass per event kind; each subclass fixes
 * its EventType in its constructor and adds its own payload fields. GetStringResult renders a
 * record as comma-separated key and value text ending with the occurrence time in "yyyy-MM-dd
 * HH:mm:ss" form. GetStringResult_forShownResuilt is the display variant: by default it returns
 * the same text, and it is overridden where an enum is shown by member name instead of by number.
 */
using System;

namespace BridaNo
{
    public class EventRecordBase
    {
        public EventRecordBase() { }
        public EventRecordBase(eMeterEventType eventcode)
        {
            EventType = eventcode;
        }
        /// <summary>
        /// These default to OpenCover and the invalid-date constant until a constructor or caller
        /// sets them.
        /// </summary>
        public eMeterEventType EventType = eMeterEventType.OpenCover;
        public DateTime OccurTime = CommonCompute.Const_InvalidDate;

        /// <summary>
        /// The base form prints only the time, so an unset record prints the formatted
        /// Const_InvalidDate.
        /// </summary>
        public virtual string GetStringResult()
        {
            return OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public virtual string GetStringResult_forShownResuilt()
        {
            return GetStringResult();
        }
    }

    public class EventRecord_CardReading : EventRecordBase
    {
        public EventRecord_CardReading()
        {
            EventType = eMeterEventType.ReadCard;
        }
        public int CardType;
        public string CardID = string.Empty;

        /// <summary>
        /// CardID is already a string, so its ToString returns it unchanged; CardType prints as a
        /// plain integer.
        /// </summary>
        public override string GetStringResult()
        {
            return "CardType=" +CardType.ToString()
                + ",CardID="
                + this.CardID.ToString()
                + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public class EventRecord_FlowReverse : EventRecordBase
    {
        public EventRecord_FlowReverse()
        {
            EventType = eMeterEventType.FlowReverse;
        }
        public bool InReverse;
        public double AllConsumption;
        public double ReverseConsumption;

        /// <summary>
        /// Amounts print with two decimals, for example 1.5 becomes "1.50", and the separator
        /// follows the current culture; InReverse prints "True" or "False".
        /// </summary>
        public override string GetStringResult()
        {
            return "InReverse:" + InReverse.ToString()
                + ",Total=" + AllConsumption.ToString("F2")
                + ",Reverse=" + ReverseConsumption.ToString("F2")
                + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
    /// <summary>
    /// 掉电事件记录的内容为掉电时刻的电池电压值（HEX 0.1V），这里解析成Double型,不包含电压期间的月号
    /// </summary>
    public class EventRecord_PowerLow : EventRecordBase
    {
        public EventRecord_PowerLow()
        {
            EventType = eMeterEventType.PowerLow;
        }
        public double BatteryVoltage;

        /// <summary>
        /// Prints three decimals, so 3.6 becomes "3.600".
        /// </summary>
        public override string GetStringResult()
        {
            return "Battery voltage=" + BatteryVoltage.ToString("F3") + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public class EventRecord_LowRemainValue : EventRecordBase
    {
        public EventRecord_LowRemainValue()
        {
            EventType = eMeterEventType.BalanceDropToAlarm;
        }
        public double RemainValue;

        /// <summary>
        /// Prints four decimals, so 12.5 becomes "12.5000".
        /// </summary>
        public override string GetStringResult()
        {
            return "MeterRemainValue=" + RemainValue.ToString("F4") + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public class EventRecord_ValveOperate : EventRecordBase
    {
        public EventRecord_ValveOperate()
        {
            EventType = eMeterEventType.ValveOperate;
        }
        public eMeterValveOperateType ValveOperateType;

        /// <summary>
        /// The stored form prints the enum's integer value; the display override below prints its
        /// member name.
        /// </summary>
        public override string GetStringResult()
        {
            return "MeterValveOperateType=" + ((int)ValveOperateType).ToString()
                + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public override string GetStringResult_forShownResuilt()
        {
            return "ValveOperate=" + ValveOperateType.ToString()
                + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public class EventRecord_IllagelCardOperate : EventRecordBase
    {
        public EventRecord_IllagelCardOperate()
        {
            EventType = eMeterEventType.ReadIllegalCard;
        }
        /// <summary>
        /// Defaults to NoM1Card until a caller sets it.
        /// </summary>
        public eMeterIllagelCardOperateType IllagelCardType
                = eMeterIllagelCardOperateType.NoM1Card;

        public override string GetStringResult()
        {
            return "MeterIllagelCardType=" + ((int)IllagelCardType).ToString()
                 + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public override string GetStringResult_forShownResuilt()
        {
            return "IllagelCard=" + IllagelCardType.ToString()
                + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public class EventRecord_MeterErrorOperate : EventRecordBase
    {
        /// <summary>
        /// The parameterless constructor keeps the base default of OpenCover; the other constructor
        /// records the actual error event.
        /// </summary>
        public EventRecord_MeterErrorOperate() { }
        public EventRecord_MeterErrorOperate(eMeterEventType eventcode)
        {
            EventType = eventcode;
        }

        /// <summary>
        /// Prints the integer event code here; the display form prints the enum name.
        /// </summary>
        public override string GetStringResult()
        {
            return "EventType=" + ((int)EventType).ToString()
                 + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public override string GetStringResult_forShownResuilt()
        {
            return "ErrorOperate=" + EventType.ToString()
                + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public class EventRecord_ResetMeterTime : EventRecordBase
    {
        public EventRecord_ResetMeterTime()
        {
            EventType = eMeterEventType.ResetMeterTime;
        }
        /// <summary>
        /// Stays at the invalid-date constant if the old meter time is never filled in.
        /// </summary>
        public DateTime BeforeResetTime = CommonCompute.Const_InvalidDate;

        public override string GetStringResult()
        {
            return "OldMeterTime=" + BeforeResetTime.ToString("yyyy-MM-dd HH:mm:ss")
                + ",OccurTime=" + OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
