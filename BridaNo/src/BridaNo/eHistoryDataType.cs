namespace BridaNo
{
    /// <summary>
    /// Invaild (-1) marks no valid type; real types start at zero.
    /// </summary>
    public enum eHistoryDataType:int
    {
        Invaild=-1,
        HourData = 0,//时数据有前64级，后24级和后12级流量曲线
        DailyData = 1,//3级日数据165天
        EventData =2,//254级事件
        RechargeData = 3,//124级充值记录
        MonthDataByMonth = 4,//月数据
        MonthDataByIndex=5,//月数据
    }
}
