namespace BridaNo
{
    #region Class: ParameterCard_ReadBackData
    /// <summary>
    /// 参数卡回读数据
    /// </summary>
    public class CardParameter_ParameterCard_ReadBackData
    {
        /// <summary>
        /// Identifies the meter whose parameter card was read back.
        /// </summary>
        public MeterID MeterID;
        /// <summary>
        /// Holds one eActionsOptType outcome for each parameter-card operation.
        /// </summary>
        public ActionsResultData_ParameterCard ActionsResult;
    }

    /// <summary>
    /// 操作结果
    /// </summary>
    public class ActionsResultData_ParameterCard
    {
        /// <summary>
        /// 公司识别卡圈存金额、限制
        /// </summary>
        public eActionsOptType ActionsSetCompany;
        /// <summary>
        /// 用户卡重新开户
        /// </summary>
        public eActionsOptType ActionsResetClient;
        /// <summary>
        /// 下合表卡
        /// </summary>
        public eActionsOptType ActionsResetMeter;
        /// <summary>
        /// 设置表日期卡
        /// </summary>
        public eActionsOptType ActionsResetDate;
    }
    #endregion Class:ParameterCard_ReadBackData
}
