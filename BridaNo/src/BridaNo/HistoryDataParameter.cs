/*
 * Carries one history read request and its results. DataType, ReadCnt, ReadEventCode and the type
 * lists select what to read, while ReadBackData and the typed lists and dictionaries receive the
 * parsed output for display or saving. List and dictionary fields start null and must be created
 * by whoever fills them.
 */
using System;
using System.Collections.Generic;

namespace BridaNo
{
    public class HistoryDataParameter
    {
        /**
         * @brief 读取数据类型 Invalid:无效；1:历史充值记录 2:历史月末数据；3:计费记录，包含当前日记录，当前月记录 4:读取事件记录（当前记录占用1条）
         */
        public eHistoryDataType DataType = eHistoryDataType.Invaild;	
        /// <summary>
        /// 读历史充值和月结算记录时：为最近或第几条,(表端默认，或远传端请至少下发1次): 当1为最新的，2为第二新的，依次类推。
        /// 读计费记录时：当日观测-当日历史冻结（未确认）0/当日历史冻结（已确认）1/当月观测-当月历史冻结（未确认）2/当月历史冻结（已确认）3/小于等于60次上电-小于等于60次上电历史冻结（未确认）4/小于等于60次上电-小于等于60次上电历史冻结（已确认）5
        /// </summary>
        public int ReadCnt;
        /*
         * 读取事件记录时可用，
         */
        public eMeterEventType ReadEventCode;	
        /// <summary>
        /// 抄读记录-充值记录类型 0 客户卡充值记录，1 客户卡回零前的剩余金额，其它预留。
        /// </summary>
        public List<eRechargeDataReadType> ReadRechargeTypeList;
        public List<eMonthDataReadType> ReadMonthRecordTypeList;
        /// <summary>
        /// The invalid-date constant and -1 mark these selectors as not set.
        /// </summary>
        public DateTime ReadDateTime = CommonCompute.Const_InvalidDate;
        public int ReadStartIndex = -1;
        /// <summary>
        /// Two zero bytes by default; ShownControlBytes renders them through BytesToHexString for
        /// display.
        /// </summary>
        public byte[] ControlBytes = new byte[2];//控制字节。根据历史信息类型的不同而定。最近N次购气记录包含 记录结束的序号（2字节），其余的为0
        /// <summary>
        /// 控制字节，显示值
        /// </summary>
        public string ShownControlBytes() { return DataFormatProcessor.BytesToHexString(ControlBytes, false); }
        /// <summary>
        /// Empty until the caller sets the DI used for the history read.
        /// </summary>
        public string HistoryReadDI = string.Empty;//历史记录读取DI
        /// <summary>
        /// 抄读出的数据
        /// </summary>
        public string ReadBackData = string.Empty;
        /// <summary>
        /// 数值型数据（如气价、累计用气量、剩余金额等），用于后续显示/保存
        /// </summary>
        public List<double> BillingDataDoubleList;
        /// <summary>
        /// 事件记录，用于后续显示/保存
        /// </summary>
        public List<EventRecordBase> EventRecordList;
        /// <summary>
        /// 事件记录（打印用），用于后续显示/保存
        /// </summary>
        public List<string> EventRecordShownDataList;
        public Dictionary<eRechargeDataReadType, List<string>> RechargeRecordData;//Invalid,CardRechargeRecord，ResidualMoney
        public Dictionary<eMonthDataReadType, List<double>> MonthRecordData;//Invalid,FlowCLJ,ResidualMoney,Credit,InningCount,SpentValue
    }
}
