namespace Prirovio.CardManager.Core.Enums.Meter
{
    /// <summary>
    /// Packet type byte of a data request; the meter echoes it in its reply. Types 0 (end),
    /// 1 (command), 2 (authentication) and 30 (new data list) are taken.
    /// </summary>
    public enum UserRequestMeterReplyDataPackets : byte
    {
        ReadLivedata = 3,
        ReadEnergyProfile,
        ReadPowerProfile,
        RequestStateRecordsProfile,
        RequestEventsProfile,
        RequestMoneyTransactionProfile,
        RequestLoadSurvayProfile,
        RequestConfigurationRecordsProfile,
        ProfitedUnitsLog,
        BalanceUpdateLog,
        TokenEntryLog,
        DailyConsumptionLog,
        SignificantMeterEventLog
    }
}
