/*
 * Turns blocks of raw meter event-record bytes into lists of EventRecordBase objects, one per
 * fixed-size record, or into the strings those objects produce. A shared instance holds a
 * dictionary from event type to handler. ParseEventRecord looks the handler up. The handler checks
 * the block's length and, from the caller's flag, picks a variant for timestamps stored as 5 BCD
 * bytes {min hour day month year} or as 6 BCD bytes with a leading seconds byte. Each variant
 * requires the block length to be an exact multiple of its record size. It walks the block record
 * by record and decodes dates through BCDBytes5ToDateTime or BCDBytes6ToDateTime, which both end
 * in BytesToDateTime. GetEventRecordLength exposes the same record sizes the variants use, so
 * callers can size or split blocks to match.
 */
using System;
using System.Collections.Generic;

namespace BridaNo
{
    /// <summary>
    /// 事件记录解析类
    /// </summary>
    public class EventRecordParser
    {
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的事件记录类型的长度
        /// </summary>
        public const int Const_RecordLength_Common = 5;
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的读卡记录类型的长度
        /// </summary>
        public const int Const_RecordLength_Card = 13;
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的表反转记录类型的长度
        /// </summary>
        public const int Const_RecordLength_FlowReverse = 14;
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的低电压记录类型的长度
        /// </summary>
        public const int Const_RecordLength_PowerLow = 7;
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的余额降低记录类型的长度
        /// </summary>
        public const int Const_RecordLength_LowRemainValue = 9;
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的阀门操作记录类型的长度
        /// </summary>
        public const int Const_RecordLength_ValveOperate = 6;
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的非法卡记录类型的长度
        /// </summary>
        public const int Const_RecordLength_IllagelCard = 6;
        /// <summary>
        /// 表内存储的日期时间格式为长度5字节的BCD字节数组{分时日月年}的校时记录类型的长度
        /// </summary>
        public const int Const_RecordLength_ResetMeterTime = 11;

        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的事件记录类型的长度
        /// </summary>
        public const int Const_RecordLength_Common_6BytesDateTime = 6;
        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的读卡记录类型的长度
        /// </summary>
        public const int Const_RecordLength_Card_6BytesDateTime = 14;
        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的表反转记录类型的长度
        /// </summary>
        public const int Const_RecordLength_FlowReverse_6BytesDateTime = 15;
        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的低电压记录类型的长度
        /// </summary>
        public const int Const_RecordLength_PowerLow_6BytesDateTime = 8;
        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的余额降低记录类型的长度
        /// </summary>
        public const int Const_RecordLength_LowRemainValue_6BytesDateTime = 10;
        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的阀门操作记录类型的长度
        /// </summary>
        public const int Const_RecordLength_ValveOperate_6BytesDateTime = 7;
        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的非法卡记录类型的长度
        /// </summary>
        public const int Const_RecordLength_IllagelCard_6BytesDateTime = 7;
        /// <summary>
        /// 表内存储的日期时间格式为长度6字节的BCD字节数组{秒分时日月年}的校时记录类型的长度
        /// </summary>
        public const int Const_RecordLength_ResetMeterTime_6BytesDateTime = 12;

        /// <summary>
        /// Shared instance, created when the type is first initialized and returned by GetInstance.
        /// The constructor is public, so any other instance builds its own handler dictionary.
        /// </summary>
        private static EventRecordParser m_instance = new EventRecordParser();

        /// <summary>
        /// Event type to handler map, filled in the constructor. A type with no entry makes
        /// ParseEventRecord return false without parsing anything.
        /// </summary>
        private Dictionary<eMeterEventType, ParseEventRecordHandler> m_parseFuncDic = null;

        /// <summary>
        /// Handler signature. A true flag selects the 5-byte {min hour day month year} date layout
        /// and false selects the 6-byte layout with seconds. A handler assigns a new list to
        /// eventrecordlist only when it returns true, and leaves the caller's reference as it was
        /// on false.
        /// </summary>
        private delegate bool ParseEventRecordHandler(bool isV1, eMeterEventType evttype, byte[] data,
            DecimalParameter decparam, ref List<EventRecordBase> eventrecordlist);
        /// <summary>
        /// 构造函数
        /// </summary>
        public EventRecordParser()
        {
            // Must run before any parse call, because ParseEventRecord reads m_parseFuncDic
            // without checking it for null.
            InitFuncDictionary();
        }

        /// <summary>
        /// 获取EventRecordParser的实例
        /// </summary>
        public static EventRecordParser GetInstance()
        {
            // Every call returns the same object, built once with its dictionary already filled.
            return m_instance;
        }

        /// <summary>
        /// 初始化事件类型对应的处理回调函数的字典
        /// </summary>
        private void InitFuncDictionary()
        {
            // Entries are set through the indexer, so running this again replaces handlers instead
            // of throwing on duplicate keys.
            m_parseFuncDic = new Dictionary<eMeterEventType, ParseEventRecordHandler>();
            // Types mapped to ParseEvent_Common store only a timestamp per record, with no payload
            // bytes.
            m_parseFuncDic[eMeterEventType.OpenCover] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.Reset] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.MagnetismDisturbance] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.OpenValveError] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.CloseValveError] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.FlowExceeded] = ParseEvent_Common;
            // From here the types carry payload bytes before the timestamp, so each gets a handler
            // that knows its own record layout.
            m_parseFuncDic[eMeterEventType.FlowReverse] = ParseEvent_FlowReverse;
            m_parseFuncDic[eMeterEventType.PowerLow] = ParseEvent_PowerLow;
            m_parseFuncDic[eMeterEventType.ReadCard] = ParseEvent_ReadCard;
            m_parseFuncDic[eMeterEventType.ReadIllegalCard] = ParseEvent_ReadIllegalCard;
            m_parseFuncDic[eMeterEventType.ValveOperate] = ParseEvent_ValveOperate;
            // A balance alarm record uses the remaining-value layout: a 4-byte volume followed by
            // the date.
            m_parseFuncDic[eMeterEventType.BalanceDropToAlarm] = ParseEvent_LowRemainValue;
            m_parseFuncDic[eMeterEventType.ChangeBattery] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.ReCloseValve] = ParseEvent_Common;
            // Time-reset records carry two timestamps, the time before the reset and the time of
            // the event.
            m_parseFuncDic[eMeterEventType.ResetMeterTime] = ParseEvent_ResetMeterTime;
            m_parseFuncDic[eMeterEventType.CrystalStop] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.PullOutBattery] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.MeasurementLineBroken] = ParseEvent_Common;
            m_parseFuncDic[eMeterEventType.ValveLineBroken] = ParseEvent_Common;
        }

        /// <summary>
        /// 将一个表示日期时间的BCD字节数组(5个字节, 小端, 分时日月年)转换成动态库数据日期时间结构
        /// </summary>
        /// <param name="ary">包含日期时间的字节数组</param>
        /// <param name="startidx">日期时间的BCD起始位置</param>
        private static DateTime BCDBytes5ToDateTime(byte[] ary, int startidx)
        {
            // The buffer is indexed {sec min hour day month year} to match BytesToDateTime. The
            // five converted bytes go into positions 1 to 5, and position 0 stays 0, so the
            // seconds always come out as 00.
            byte[] tmpary = new byte[6];
            // Reads ary[startidx] through ary[startidx+4], minutes first, which is the
            // little-endian order of the 5-byte date.
            DataFormatProcessor.ByteArrayBCDToHex(ary, startidx, tmpary, 1, 5);
            // The start argument is 0, and BytesToDateTime reads buffer indices 0 to 5 directly.
            return BytesToDateTime(tmpary, 0, CommonCompute.Const_InvalidDate);
        }

        /// <summary>
        /// Converts six BCD bytes {sec min hour day month year} starting at startidx into the full
        /// buffer, so seconds are kept. It is used for every 6-byte-date layout and for the
        /// pre-reset time of a time-reset record in both layouts.
        /// </summary>
        public static DateTime BCDBytes6ToDateTime(byte[] ary, int startidx)
        {
            byte[] tmpary = new byte[6];
            DataFormatProcessor.ByteArrayBCDToHex(ary, startidx, tmpary, 0, 6);
            return BytesToDateTime(tmpary, 0, CommonCompute.Const_InvalidDate);
        }

        /// <summary>
        /// 将字节数组转换为动态数据库数据结构时间
        /// </summary>
        private static DateTime BytesToDateTime(byte[] databytes, int start, DateTime defaultdate)
        {
            // Fixed layout read from indices 0 to 5: index 5 is the year and index 0 the seconds.
            int year = databytes[5];
            int month = databytes[4];
            int day = databytes[3];
            int hour = databytes[2];
            int min = databytes[1];
            int sec = databytes[0];
            // The year comes from a byte (0–255), so it is always below 2000 and the two-digit
            // value is always moved into the 2000s: a decoded 24 becomes 2024.
            if(year < 2000)
            {
                year += 2000;
            }
            DateTime retDateTime = defaultdate;
            // Builds "yyyy-MM-dd HH:mm:ss" and parses it with the current culture. For example,
            // decoded values sec 0, min 30, hour 14, day 15, month 6, year 24 give "2024-06-15
            // 14:30:00". Month 13 or day 0 fails the parse instead.
            if (!DateTime.TryParse(year.ToString("D4") + "-" + month.ToString("D2") + "-" + day.ToString("D2") +
                " " + hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2"), out retDateTime))
            {
                // TryParse sets its out value to DateTime.MinValue on failure, so the caller's
                // default has to be restored here. Callers pass CommonCompute.Const_InvalidDate.
                retDateTime = defaultdate;
            }
            return retDateTime;
        }

        /// <summary>
        /// 获取事件记录解析的长度
        /// </summary>
        /// <param name="isV1">isv15DateTimeSeq</param>
        /// <param name="eventtype">eMeterEventType</param>
        /// <returns>int</returns>
        public static int GetEventRecordLength(bool isV1, eMeterEventType eventtype)
        {
            // Returns one record's byte size for the given type. isV1 true selects the 5-byte-date
            // sizes, and false the 6-byte-date sizes, which are one byte larger for the seconds.
            // For example, ReadCard gives 13 when true and 14 when false.
            if (eventtype == eMeterEventType.ReadCard)
            {
                return isV1 ? Const_RecordLength_Card : Const_RecordLength_Card_6BytesDateTime;
            }
            else if (eventtype == eMeterEventType.FlowReverse)
            {
                return isV1 ? Const_RecordLength_FlowReverse : Const_RecordLength_FlowReverse_6BytesDateTime;
            }
            else if (eventtype == eMeterEventType.PowerLow)
            {
                return isV1 ? Const_RecordLength_PowerLow : Const_RecordLength_PowerLow_6BytesDateTime;
            }
            else if (eventtype == eMeterEventType.BalanceDropToAlarm)
            {
                return isV1 ? Const_RecordLength_LowRemainValue : Const_RecordLength_LowRemainValue_6BytesDateTime;
            }
            else if (eventtype == eMeterEventType.ValveOperate)
            {
                return isV1 ? Const_RecordLength_ValveOperate : Const_RecordLength_ValveOperate_6BytesDateTime;
            }
            else if (eventtype == eMeterEventType.ReadIllegalCard)
            {
                return isV1 ? Const_RecordLength_IllagelCard : Const_RecordLength_IllagelCard_6BytesDateTime;
            }
            else if (eventtype == eMeterEventType.ResetMeterTime)
            {
                return isV1 ? Const_RecordLength_ResetMeterTime : Const_RecordLength_ResetMeterTime_6BytesDateTime;
            }

            // Every other type falls through to the timestamp-only size: 5 or 6 bytes. This
            // includes all types mapped to ParseEvent_Common and any type not in the dictionary.
            return isV1 ? Const_RecordLength_Common : Const_RecordLength_Common_6BytesDateTime;
        }

        /// <summary>
        /// 解析事件记录
        /// </summary>
        /// <param name="evttype">事件类型</param>
        /// <param name="eventdata">数据域</param>
        /// <param name="decparam">小数位信息</param>
        /// <param name="eventrecordlist">解析后保存结果的事件记录对象列表</param>
        /// <returns>解析结果</returns>
        public bool ParseEventRecord(bool isBytes5DateTime, eMeterEventType evttype, byte[] eventdata,
            DecimalParameter decparam, ref List<EventRecordBase> eventrecordlist)
        {
            // An unmapped type returns false and leaves eventrecordlist as passed.
            if (!m_parseFuncDic.ContainsKey(evttype))
            {
                return false;
            }

            ParseEventRecordHandler func = m_parseFuncDic[evttype];
            // Guards against an entry that was set to null.
            if (func == null)
            {
                return false;
            }
            // The flag goes to the handler as its isV1 argument, and the handler's result becomes
            // this method's result.
            return func(isBytes5DateTime, evttype, eventdata, decparam, ref eventrecordlist);
        }

        /// <summary>
        /// 解析事件记录
        /// </summary>
        /// <param name="evttype">事件类型</param>
        /// <param name="eventdata">数据域</param>
        /// <param name="decparam">小数位信息</param>
        /// <param name="datastrlist">解析后保存结果的事件记录字符串列表</param>
        /// <returns>解析结果</returns>
        public bool ParseEventRecord(bool isBytes5DateTime, eMeterEventType evttype, byte[] eventdata,
            DecimalParameter decparam, ref List<string> datastrlist)
        {
            // Starts as null and is filled only when the record parse succeeds.
            List<EventRecordBase> eventrecordlist = null;
            bool ret = this.ParseEventRecord(isBytes5DateTime, evttype, eventdata, decparam, ref eventrecordlist);
            // On failure datastrlist is not assigned, so the caller's list keeps whatever it held
            // before.
            if (!ret)
            {
                return false;
            }

            // A new list replaces the caller's, holding one string per record in block order.
            datastrlist = new List<string>();
            foreach(EventRecordBase erd in eventrecordlist)
            {
                datastrlist.Add(erd.GetStringResult());
            }
            return ret;
        }

        /// <summary>
        /// This first check compares against the 5-byte-date size whatever the flag says. The
        /// 6-byte variant then checks again with its own larger record size before parsing.
        /// </summary>
        private bool ParseEvent_Common(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_Common)
            {
                return false;
            }
            if (isBytes5DateTime)
            {
                return ParseEvent_Common_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else
            {
                return ParseEvent_Common_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Card block entry point. The minimum checked here is the 13-byte card record, and the
        /// chosen variant applies its own exact size.
        /// </summary>
        private bool ParseEvent_ReadCard(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_Card)
            {
                return false;
            }
            if(isBytes5DateTime)
            {
                return ParseEvent_ReadCard_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else
            {
                return ParseEvent_ReadCard_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Illegal-card block entry point. It rejects null or blocks shorter than one 6-byte
        /// record, then picks the date layout.
        /// </summary>
        private bool ParseEvent_ReadIllegalCard(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_IllagelCard)
            {
                return false;
            }
            if (isBytes5DateTime)
            {
                return ParseEvent_ReadIllagelCard_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else
            {
                return ParseEvent_ReadIllagelCard_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Time-reset block entry point. It rejects null or blocks under 11 bytes before choosing
        /// the layout.
        /// </summary>
        private bool ParseEvent_ResetMeterTime(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_ResetMeterTime)
            {
                return false;
            }
            if (isBytes5DateTime)
            {
                return ParseEvent_ResetMeterTime_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else
            {
                return ParseEvent_ResetMeterTime_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Reverse-flow block entry point. The minimum here is 14 bytes, and the 6-byte variant
        /// needs 15 per record.
        /// </summary>
        private bool ParseEvent_FlowReverse(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_FlowReverse)
            {
                return false;
            }
            if (isBytes5DateTime)
            {
                return ParseEvent_FlowReverse_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else
            {
                return ParseEvent_FlowReverse_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Low-voltage block entry point. The minimum here is 7 bytes, and the 6-byte variant needs
        /// 8 per record.
        /// </summary>
        private bool ParseEvent_PowerLow(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_PowerLow)
            {
                return false;
            }
            if (isBytes5DateTime)
            {
                return ParseEvent_PowerLow_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else
            {
                return ParseEvent_PowerLow_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Remaining-value block entry point. The minimum here is 9 bytes, and the 6-byte variant
        /// needs 10 per record.
        /// </summary>
        private bool ParseEvent_LowRemainValue(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_LowRemainValue)
            {
                return false;
            }
            if (isBytes5DateTime)
            {
                return ParseEvent_LowRemainValue_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else 
            {
                return ParseEvent_LowRemainValue_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Valve-operation block entry point. The minimum here is 6 bytes, and the 6-byte variant
        /// needs 7 per record.
        /// </summary>
        private bool ParseEvent_ValveOperate(bool isBytes5DateTime, eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_ValveOperate)
            {
                return false;
            }
            if (isBytes5DateTime)
            {
                return ParseEvent_ValveOperate_Bytes5DateTime(evttype, bytes, decparam, ref evtlist);
            }
            else
            {
                return ParseEvent_ValveOperate_Bytes6DateTime(evttype, bytes, decparam, ref evtlist);
            }
        }

        /// <summary>
        /// Timestamp-only records of 5 bytes each. For example, a 15-byte block yields three
        /// records at offsets 0, 5 and 10, while a 12-byte block leaves a remainder of 2 and
        /// returns false.
        /// </summary>
        private bool ParseEvent_Common_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_Common)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_Common;
            // A partial trailing record rejects the whole block. No records are produced and
            // evtlist keeps its old value.
            if(bytelen % eventreclen != 0)
            {
                return false;
            }

            // The list is created only after validation, so a caller never receives a half-filled
            // list.
            evtlist = new List<EventRecordBase>();
            DateTime dt;
            EventRecordBase erd = null;
            // i is the first byte of the current record. It steps by the record size until the end
            // of the block.
            for(int i=0; i<bytelen; i+= eventreclen)
            {
                dt = BCDBytes5ToDateTime(bytes, i);
                erd = new EventRecordBase();
                erd.EventType = evttype;
                erd.OccurTime = dt;
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Card records, 13 bytes each: [0] card type, [1..7] card ID, [8..12] the 5-byte date.
        /// </summary>
        private bool ParseEvent_ReadCard_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_Card)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_Card;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            DateTime dt;
            EventRecord_CardReading erd = null;
            int cardtype = 0;
            string cardid = string.Empty;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                // The card type is stored as the raw byte value, 0 to 255.
                cardtype = bytes[i];
                // Formats the 7 bytes at i+1 through i+7 as a hex string through the helper,
                // passing true as its final argument.
                cardid = DataFormatProcessor.BytesToHexString(bytes, i+1, 7, true);
                // The date begins right after the 1 + 7 leading bytes.
                dt = BCDBytes5ToDateTime(bytes, i + 8);
                erd = new EventRecord_CardReading();
                erd.CardType = cardtype;
                erd.CardID = cardid;
                erd.OccurTime = dt;
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Reverse-flow records, 14 bytes each: [0] status byte, [1..4] total volume, [5..8]
        /// reverse volume, [9..13] the 5-byte date.
        /// </summary>
        private bool ParseEvent_FlowReverse_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_FlowReverse)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_FlowReverse;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_FlowReverse erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_FlowReverse();
                // The reverse flag is bit 2 of the record's status byte, as read by
                // DataFormatProcessor.GetBitValue.
                erd.InReverse = DataFormatProcessor.GetBitValue(bytes[i], 2);
                // Both volumes are decoded with the caller's decimal settings. The second starts 4
                // bytes after the first, so each volume field is 4 bytes.
                erd.AllConsumption = Melvoro645ProtocolBase.ParseVolume(bytes, i + 1, decparam);
                erd.ReverseConsumption = Melvoro645ProtocolBase.ParseVolume(bytes, i + 5, decparam);
                // The date follows the status byte and the two 4-byte volumes: 1 + 4 + 4 = 9.
                erd.OccurTime = BCDBytes5ToDateTime(bytes, i + 9);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Low-voltage records, 7 bytes each: [0..1] voltage sample, [2..6] the 5-byte date.
        /// </summary>
        private bool ParseEvent_PowerLow_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_PowerLow)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_PowerLow;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_PowerLow erd = null;
            // One protocol instance is fetched before the loop and reused for every record's
            // voltage conversion.
            Melvoro645ProtocolBase lisonprot = Melvoro645ProtocolBase.GetInstance();
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_PowerLow();
                erd.EventType = evttype;
                // The protocol converts the raw sample that starts at the record's first byte. The
                // date starts at i+2, so the sample takes 2 bytes.
                erd.BatteryVoltage = lisonprot.SamplingValueToBatteryVoltage(bytes, i);
                erd.OccurTime = BCDBytes5ToDateTime(bytes, i + 2);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Remaining-value records, 9 bytes each: [0..3] volume, [4..8] the 5-byte date.
        /// </summary>
        private bool ParseEvent_LowRemainValue_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_LowRemainValue)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_LowRemainValue;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_LowRemainValue erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_LowRemainValue();
                erd.EventType = evttype;
                // Decodes the 4-byte value at the record start, scaled by the caller's decimal
                // settings.
                erd.RemainValue = Melvoro645ProtocolBase.ParseVolume(bytes, i, decparam);
                erd.OccurTime = BCDBytes5ToDateTime(bytes, i + 4);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Valve-operation records, 6 bytes each: [0] operation code, [1..5] the 5-byte date.
        /// </summary>
        private bool ParseEvent_ValveOperate_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_ValveOperate)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_ValveOperate;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_ValveOperate erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_ValveOperate();
                erd.EventType = evttype;
                // A C# enum cast does not validate, so a byte with no matching
                // eMeterValveOperateType member is kept as its numeric value.
                erd.ValveOperateType = (eMeterValveOperateType)bytes[i];
                erd.OccurTime = BCDBytes5ToDateTime(bytes, i + 1);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Illegal-card records, 6 bytes each: [0] card operation code, [1..5] the 5-byte date.
        /// </summary>
        private bool ParseEvent_ReadIllagelCard_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_IllagelCard)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_IllagelCard;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_IllagelCardOperate erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_IllagelCardOperate();
                erd.EventType = evttype;
                // As with the valve code, the raw byte is cast without a range check, so unknown
                // values pass through unchanged.
                erd.IllagelCardType = (eMeterIllagelCardOperateType)bytes[i];
                erd.OccurTime = BCDBytes5ToDateTime(bytes, i + 1);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Time-reset records, 11 bytes each: [0..5] the time before the reset as 6 BCD bytes with
        /// seconds, then [6..10] the event time as 5 bytes. A 22-byte block yields two records, at
        /// offsets 0 and 11.
        /// </summary>
        private bool ParseEvent_ResetMeterTime_Bytes5DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_ResetMeterTime)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_ResetMeterTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_ResetMeterTime erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_ResetMeterTime();
                erd.EventType = evttype;
                // In this layout the pre-reset time always uses the 6-byte form with seconds.
                erd.BeforeResetTime = BCDBytes6ToDateTime(bytes, i);
                // The event time uses the 5-byte form, so its seconds are 00.
                erd.OccurTime = BCDBytes5ToDateTime(bytes, i + 6);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Timestamp-only records of 6 bytes each {sec min hour day month year}. A 12-byte block
        /// yields two records and a 10-byte block returns false.
        /// </summary>
        private bool ParseEvent_Common_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_Common_6BytesDateTime)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_Common_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            DateTime dt;
            EventRecordBase erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                // Unlike the 5-byte form, the first byte of each record supplies the seconds.
                dt = BCDBytes6ToDateTime(bytes, i);
                erd = new EventRecordBase();
                erd.EventType = evttype;
                erd.OccurTime = dt;
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Card records, 14 bytes each: [0] card type, [1..7] card ID, [8..13] the 6-byte date with
        /// seconds.
        /// </summary>
        private bool ParseEvent_ReadCard_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_Card_6BytesDateTime)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_Card_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            DateTime dt;
            EventRecord_CardReading erd = null;
            int cardtype = 0;
            string cardid = string.Empty;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                cardtype = bytes[i];
                // Same 7-byte ID field and helper call as the 5-byte layout. Only the date width
                // differs.
                cardid = DataFormatProcessor.BytesToHexString(bytes, i + 1, 7, true);
                dt = BCDBytes6ToDateTime(bytes, i + 8);
                erd = new EventRecord_CardReading();
                erd.CardType = cardtype;
                erd.CardID = cardid;
                erd.OccurTime = dt;
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Reverse-flow records, 15 bytes each: [0] status byte, [1..4] total volume, [5..8]
        /// reverse volume, [9..14] the 6-byte date.
        /// </summary>
        private bool ParseEvent_FlowReverse_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_FlowReverse_6BytesDateTime)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_FlowReverse_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_FlowReverse erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_FlowReverse();
                erd.InReverse = DataFormatProcessor.GetBitValue(bytes[i], 2);
                erd.AllConsumption = Melvoro645ProtocolBase.ParseVolume(bytes, i + 1, decparam);
                erd.ReverseConsumption = Melvoro645ProtocolBase.ParseVolume(bytes, i + 5, decparam);
                // The offsets before the date are the same as the 5-byte layout, and the date
                // gains the seconds byte at i+9.
                erd.OccurTime = BCDBytes6ToDateTime(bytes, i + 9);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Low-voltage records, 8 bytes each: [0..1] voltage sample, [2..7] the 6-byte date.
        /// </summary>
        private bool ParseEvent_PowerLow_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_PowerLow_6BytesDateTime)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_PowerLow_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_PowerLow erd = null;
            Melvoro645ProtocolBase lisonprot = Melvoro645ProtocolBase.GetInstance();
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_PowerLow();
                erd.EventType = evttype;
                erd.BatteryVoltage = lisonprot.SamplingValueToBatteryVoltage(bytes, i);
                // The date still starts after the 2-byte sample, now 6 bytes long.
                erd.OccurTime = BCDBytes6ToDateTime(bytes, i + 2);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Remaining-value records, 10 bytes each: [0..3] volume, [4..9] the 6-byte date.
        /// </summary>
        private bool ParseEvent_LowRemainValue_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_LowRemainValue_6BytesDateTime)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_LowRemainValue_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_LowRemainValue erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_LowRemainValue();
                erd.EventType = evttype;
                erd.RemainValue = Melvoro645ProtocolBase.ParseVolume(bytes, i, decparam);
                erd.OccurTime = BCDBytes6ToDateTime(bytes, i + 4);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Valve-operation records, 7 bytes each: [0] operation code, [1..6] the 6-byte date.
        /// </summary>
        private bool ParseEvent_ValveOperate_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_ValveOperate_6BytesDateTime)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_ValveOperate_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_ValveOperate erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_ValveOperate();
                erd.EventType = evttype;
                erd.ValveOperateType = (eMeterValveOperateType)bytes[i];
                erd.OccurTime = BCDBytes6ToDateTime(bytes, i + 1);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Illegal-card records, 7 bytes each: [0] card operation code, [1..6] the 6-byte date.
        /// </summary>
        private bool ParseEvent_ReadIllagelCard_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_IllagelCard_6BytesDateTime)
            {
                return false;
            }

            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_IllagelCard_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_IllagelCardOperate erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_IllagelCardOperate();
                erd.EventType = evttype;
                erd.IllagelCardType = (eMeterIllagelCardOperateType)bytes[i];
                erd.OccurTime = BCDBytes6ToDateTime(bytes, i + 1);
                evtlist.Add(erd);
            }
            return true;
        }

        /// <summary>
        /// Time-reset records, 12 bytes each: [0..5] the time before the reset and [6..11] the
        /// event time, both 6 BCD bytes with seconds. A 24-byte block yields records at offsets 0
        /// and 12.
        /// </summary>
        private bool ParseEvent_ResetMeterTime_Bytes6DateTime(eMeterEventType evttype, byte[] bytes, DecimalParameter decparam, ref List<EventRecordBase> evtlist)
        {
            if (bytes == null || bytes.Length < Const_RecordLength_ResetMeterTime_6BytesDateTime)
            {
                return false;
            }
            int bytelen = bytes.Length;
            int eventreclen = Const_RecordLength_ResetMeterTime_6BytesDateTime;
            if (bytelen % eventreclen != 0)
            {
                return false;
            }

            evtlist = new List<EventRecordBase>();
            EventRecord_ResetMeterTime erd = null;
            for (int i = 0; i < bytelen; i += eventreclen)
            {
                erd = new EventRecord_ResetMeterTime();
                erd.EventType = evttype;
                erd.BeforeResetTime = BCDBytes6ToDateTime(bytes, i);
                // Here the event time also keeps its seconds, unlike the 5-byte layout, where it
                // is read as 5 bytes.
                erd.OccurTime = BCDBytes6ToDateTime(bytes, i + 6);
                evtlist.Add(erd);
            }
            return true;
        }
    }
}
