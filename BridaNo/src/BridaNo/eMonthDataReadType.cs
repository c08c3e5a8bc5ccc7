namespace BridaNo
{
    /// <summary>
    /// Selects which monthly history value is read; the digit counts in the summaries give the
    /// field width.
    /// </summary>
    public enum eMonthDataReadType : int
    {
        /// <summary>
        /// 2101低位在后16位总用量2104
        /// </summary>
        MonthHistoryTotalUsageVolume = 0, 
        /// <summary>
        /// 2103以kg为单位15位总量7F 7F 7F 7F 7F 7F 7F 7F 7F 7F 7F 7F 7F 7F FF
        /// </summary>
        TotalConsumption = 1,
        /// <summary>
        /// 7位总用气量金额
        /// </summary>
        HistoricalMonthlyTotalConsumptionAmount = 2,
        /// <summary>
        /// 7位用水量金额
        /// </summary>
        HistoricalMonthlyWaterConsumptionAmount =3,
        /// <summary>
        /// 7位污水处理费
        /// </summary>
        HistoricalMonthlySewageFeeAmount = 4,
        /// <summary>
        /// 5位表类费
        /// </summary>
        HistoricalMonthlyPerMeterFeesAmount =5,
        /// <summary>
        /// 5位基本表费
        /// </summary>
        HistoricalMonthlyFixedFeesAmount = 6,
        /// <summary>
        /// 5位单位用量
        /// </summary>
        HistoricalMonthlyPerUnitFeesAmount = 7,
        /// <summary>
        /// 8位阶梯累计金额
        /// </summary>
        HistoricalMonthlyStepFeesAmount = 8,
        /// <summary>
        /// 39位阶梯累计气量
        /// </summary>
        HistoricalMonthlyStepPerUnitFeesAmount = 9,
        /// <summary>
        /// 7位三项费用总额
        /// </summary>
        HistoricalMonthlyDeduction = 10,
    }
}
