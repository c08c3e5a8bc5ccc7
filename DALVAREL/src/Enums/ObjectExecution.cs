/*
 * Numbers the kinds of card and meter data objects, starting at CardID = 1. Each later member is
 * one more than the one before, so UMMIdentifier is 37. Inserting or reordering members shifts
 * every value after that point, and zero has no name.
 */
using System;

namespace DALVAREL.Enums
{
    public enum ObjectExecution
    {
        CardID=1,
        InitializeObject,
        ClientID,
        MeterID,
        SetClientCard,
        MeterActions,
        PriceSched,
        DeductionFees,
        Deductions,
        OffTimes,
        ThisCreditInfo,
        OverCraftCredit,
        CreditBalance,
        ReadingsQty,
        MState,
        MalFun,
        MeterMap,
        MultiMeterExt,
        DateTime,
        ConfigActions,
        CardConfigObject,
        RetrievalCard,
        RetrievalCardMultiMeterExt,
        RetrievalCardReqData,
        SetMaintainCard,
        MaintainActivity,
        MaintainDate,
        ReplaceCardObj,
        ClientCard,
        MaintainCard,
        ConfigurationCard,
        SewagePercentage,
        SewagePrice,
        WorkDays,
        PricingValue,
        PricingLevels,
        UMMIdentifier,
    }
}
