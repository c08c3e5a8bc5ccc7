using System;
using System.Collections.Generic;

namespace BridaNo
{
    /// <summary>
    /// 表状态信息
    /// </summary>
    public class MeterState
    {
        /// <summary>
        /// 当前表状态
        /// 表状态信息  1 个字节   BIN
        /// B0:1/关阀 0/开阀
        /// B1:1/低电压（电压达到低电压报警门限）
        /// B2:1/强磁检测 0/正常检测
        /// B3:1/附加程序错误
        /// B4：1/卡开阀失败
        /// B5:1/卡阀门故障；如果上次开阀操作是因为超过超额用气而关阀的则认为阀门故障；如果上一次是因为余额为零而关阀则不认为阀门故障 
        /// B6:保留
        /// B7:保留
        /// </summary>
        public byte MeterCurrentState;
        /// <summary>
        /// 最近8次阀门故障记录。每次阀门故障记录固定占用7个字节。当阀门故障次数小于8 时，空缺部分补0
        /// </summary>
        public List<DateTime> LastValveErrorDate;
        /// <summary>
        /// 表事件记录：最近20次事件
        /// </summary>
        public List<MeterState_OneLog> MeterEventLogs;
    }

    /// <summary>
    /// 表事件记录
    /// </summary>
    public class MeterState_OneLog
    {
        /// <summary>
        /// 充值次数、数据，BCD
        /// </summary>
        public int CurrentCount;
        /// <summary>
        /// 查看事件性质：0月事件、1 TS时间调整、2 其它、3 充值、4 开阀、5 关阀
        /// </summary>
        public int Month;
        public int Day;
        /// <summary>
        /// 发生日期和时间，BCD
        /// </summary>
        public DateTime OccurDate;
    }
}
