/*
 * Numbers display screens from 0x01 to 0x25 with no gaps or repeats, so each of the 37 members is
 * one more than the last. Zero is unnamed, so default(ScreenTypes) matches no screen.
 */
namespace DALVAREL.Water
{
    public enum ScreenTypes
    {
        WELCOME_MESSAGE_SCREEN = 0x01,
        TOTAL_ACCUMULATIVE_FLOW_SCREEN = 0x02,
        TOTAL_ACCUMLATIVE_CHARGE_SCREEN = 0x03,
        REMAINING_CREDIT_SCREEN = 0x04,
        LOW_CREDIT_LIMIT_SCREEN = 0x05,
        CURRENT_MONTH_FLOW_SCREEN = 0x06,
        PREVIOUS_MONTH_FLOW_SCREEN = 0x07,
        CURRENT_BILL_SCREEN = 0x08,
        PREVIOUS_BILL_SCREEN = 0x09,
        DATE_SCREEN = 0x0A,
        TIME_SCREEN = 0x0B,
        CLIENT_ID_SCREEN = 0x0C,
        DEPARTEMENT_ID_SCREEN = 0x0D,
        METER_ID_SCREEN = 0x0E,
        CHARGE_NUMBER_SCREEN = 0x0F,
        ACTIVITY_ID_SCREEN = 0x10,
        Body_SERIAL_SCREEN = 0x11,
        SEWAGE_SERVICE_SCREEN = 0x12,
        NUMBER_OF_UNITS_SCREEN = 0x13,
        TENDER_YEAR_SCREEN = 0x14,
        METER_DIAMETER_SCREEN = 0x15,
        METER_MANUFACTURE_SCREEN = 0x16,

        CURRENT_STEP_TARIFF_NUMBER = 0x17,
        BATTERY_LEVEL_SCREEN = 0x18,
        REMAINING_LOAN = 0x19,
        /// <summary>
        /// Lowercase hex such as 0x1a has the same value as 0x1A, which is 26; this run ends at
        /// 0x1e (30).
        /// </summary>
        BATTERY_ERROR_MESSAGE_SCREEN = 0x1a,
        COVER_OPEN_EEROR_MESSAGE_SCREEN = 0x1b,
        MAGNET_ERROR_MESSAGE_SCREEN = 0x1c,
        METERING_ERROR_MESSAGE_SCREEN = 0x1d,
        VALVE_ERROR_MESSAGE_SCREEN = 0x1e,


        /// <summary>
        /// The blank lines above break no numbering; 0x1F (31) directly follows
        /// VALVE_ERROR_MESSAGE_SCREEN at 0x1e (30).
        /// </summary>
        LOW_CREDIT_EVENT_MESSAGE_SCREEN = 0x1F,
        OVER_DRAFT_EVENT_MESSAGE_SCREEN = 0x20,
        GRACE_PERIOD_EVENT_SCREEN = 0x21,
        FRIENDLY_EVENT_MESSAGE_SCREEN = 0x22,
        LACK_OF_CREDIT_ERROR_SCREEN = 0x23,
        LAST_DATE_EVENT_ERROR_SCREEN = 0x24,
        /// <summary>
        /// LAST_TIME_EVENT_ERROR_SCREEN is the highest value at 0x25 (37); a new screen added
        /// without renumbering would take 0x26.
        /// </summary>
        LAST_TIME_EVENT_ERROR_SCREEN = 0x25,
    }
}
