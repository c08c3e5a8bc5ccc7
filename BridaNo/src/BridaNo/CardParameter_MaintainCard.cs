namespace BridaNo
{
    /// <summary>
    /// 维护卡回读信息
    /// </summary>
    public class CardParameter_MaintainCard_ReadBackData
    {
        /// <summary>
        /// Identifies the meter whose maintenance card was read back.
        /// </summary>
        public MeterID MeterID;
        /// <summary>
        /// Holds one eActionsOptType outcome for each maintenance operation, from run stage through
        /// clearing meter data.
        /// </summary>
        public ActionsResultData_MaintainCard ActionsResult;
    }
    /// <summary>
    /// 操作结果
    /// </summary>
    public class ActionsResultData_MaintainCard
    {
        /// <summary>
        /// 设置计量表的运行阶段
        /// </summary>
        public eActionsOptType ActionsSetActivityType;
        /// <summary>
        /// 设置价格方案
        /// </summary>
        public eActionsOptType ActionsPriceSche;
        /// <summary>
        /// 设置关阀时段
        /// </summary>
        public eActionsOptType ActionsOffTimes;
        /// <summary>
        /// 阀门检测
        /// </summary>
        public eActionsOptType ActionsCheckValve;
        /// <summary>
        /// 启表
        /// </summary>
        public eActionsOptType ActionsEnableMeter;
        /// <summary>
        /// 停表
        /// </summary>
        public eActionsOptType ActionDisableMeter;
        /// <summary>
        /// 清零卡
        /// </summary>
        public eActionsOptType ActionsSetMeterData;
    }
}
