using System;
using System.Linq;

namespace Template1.Water
{
    public enum ScreenTypes
    {
        //**********************************************************  
        // Welcome screen consist the hello string OEM Version 
        // and the string " OEM" 
        //********************************************************** 
        WELCOME_MESSAGE_SCREEN = 1,
        //********************************************************** 
        // Total active consumption screen consist the label string "Liter"       
        //and the total active consumption in liter 
        //********************************************************** 
        TOTAL_ACCUMULATIVE_FLOW_SCREEN,
        //********************************************************** 
        // Total money taken from the client screen  
        // consist the label string "Money"                
        // and the total active money  taken from the client 
        //********************************************************** 
        TOTAL_ACCUMLATIVE_CHARGE_SCREEN,
        //********************************************************** 
        // Remaining Credit screen consist the label string "Credit"      
        // and the remaining credit of the client 
        //********************************************************** 
        REMAINING_CREDIT_SCREEN,
        //********************************************************** 
        // Current Month Flow Accumulative screen consist  the label string "CMIU" 
        // and the accumlative consumption of the current  month 
        //********************************************************** 
        CURRENT_MONTH_FLOW_SCREEN,
        //********************************************************** 
        // Previous Month Flow Accumulative screen consist the label string "LMIU"   
        // and the accumlative consumption of the previous  month 
        //********************************************************** 
        PREVIOUS_MONTH_FLOW_SCREEN,
        //********************************************************** 
        // Current Month Accumulative money screen consist  the label string "CMFF" 
        // and the accumlative money of the current  month 
        //********************************************************** 
        CURRENT_BILL_SCREEN,
        //********************************************************** 
        // Previous Month Accumulative money screen consist the label string "LMFF"   
        // and the accumlative money of the previous  month 
        //********************************************************** 
        PREVIOUS_BILL_SCREEN,
        //********************************************************** 
        // Date screen consist the the current Day and month  and year 
        //********************************************************** 
        DATE_SCREEN,

        //********************************************************** 
        // Time screen consist the the current hour  and minutes and seconds 
        //********************************************************** 
        TIME_SCREEN,
        //********************************************************** 
        // Client ID screen consist the label string "Client ID"     
        // and the Client ID number 
        //********************************************************** 
        CLIENT_ID_SCREEN,

        //********************************************************** 
        // Department ID screen consist the label string "Dept. ID"
        //  and  the Department ID number 
        //********************************************************** 
        DEPARTEMENT_ID_SCREEN,
        //********************************************************** 
        // Meter ID screen consist the label string "Meter ID"     
        // and the Meter ID number 
        //********************************************************** 
        METER_ID_SCREEN,
        //********************************************************** 
        //  Charge number screen consist the label string "Cr No"     
        // and the last charge No. 
        //********************************************************** 
        CHARGE_NUMBER_SCREEN,

        //********************************************************** 
        // Activity ID screen consist the label string "Activity tye"     
        // and the activity type of this client according to the enum 
        //********************************************************** 
        ACTIVITY_ID_SCREEN,

        //********************************************************** 
        // Category ID screen consist the label string "Category"     
        // and the category of this client  according to the enum 
        //********************************************************** 
        CATEGORY_ID_SCREEN,

        //********************************************************** 
        // Sewege Service screen indecate that Sewege Service has been selected or not   
        //and the text ON or OFF               
        //********************************************************** 
        SEWAGE_SERVICE_SCREEN,

        //********************************************************** 
        // Number Of consuming units screen consist the label string "Units"     
        // and the the Number of consuming units { EX: 2 of 5 , 2 of 10 Ampir} 
        //********************************************************** 
        NUMBER_OF_UNITS_SCREEN,

        //********************************************************** 
        // Tender Year screen consist the label string "Made"     
        // and the Tender Year number 
        //********************************************************** 
        TENDER_YEAR_SCREEN,

        //********************************************************** 
        // Current Meter diameter screen consist the label string "Size"     
        // and the the current diameter of the Water pipe at client house { EX: 1/2 inch , 1/2 inch } 
        //********************************************************** 
        METER_DIAMETER_SCREEN,

        //********************************************************** 
        // Meter Manufacture screen consist the label string "Made By"     
        // and the text of the meter Manufactor 
        //********************************************************** 
        METER_MANUFACTURE_SCREEN,
        //********************************************************** 
        // Current steps number screen consist the label string "Steps"     
        // and the nomber of current tariff step { EX: 1, 2 ,3} 
        //********************************************************** 
        CURRENT_STEP_TARIFF_NUMBER,
        //********************************************************** 
        // Battery mode screen consist the label string "Battery"     
        // and the Battery mode { EX: Normal or Low (Low battery)} 
        //********************************************************** 
        BATTERY_LEVEL_SCREEN,
        //********************************************************** 
        // Remaining loan screen consist the label string "Debit"     
        // and the remaining loan that has to be paid before the current period ended 
        //********************************************************** 
        REMAINING_LOAN,

        //********************************************************** 
        // Bettary Error Message screen consist the label string "ERROR"     
        // and the remaining days to show the Bettary Error Message  
        //********************************************************** 
        BATTERY_ERROR_MESSAGE_SCREEN,

        //**********************************************************   
        // Over Cover Error Message screen consist the label string "ERROR"     
        // and the remaining days to show the Cover Open Error Message 
        //********************************************************** 
        COVER_OPEN_EEROR_MESSAGE_SCREEN,

        //********************************************************** 
        // Magnet Error Message screen consist the label string "ERROR"     
        // and the remaining days to show the Magnet Error Message 
        //********************************************************** 
        MAGNET_ERROR_MESSAGE_SCREEN,

        //**********************************************************   
        // Valve Error Message screen consist the label string "ERROR"     
        // and the remaining days to show the Valve Error Message 
        //********************************************************** 
        VALVE_ERROR_MESSAGE_SCREEN,

        //**********************************************************   
        // Low Event Message screen consist the label string "ERROR"     
        // and the remaining days to show the Low Event Message 
        //********************************************************** 
        LOW_CREDIT_EVENT_MESSAGE_SCREEN,

        //********************************************************** 
        // OverDraft Event Message screen consist the label string "ERROR"     
        // and the remaining days to show the OverDraft Event Message 
        //**********************************************************  
        OVER_DRAFT_EVENT_MESSAGE_SCREEN,

        //********************************************************** 
        // Friendly Event Message screen consist the label string "ERROR"     
        // and the remaining days to show the Friendly Event Message 
        //********************************************************** 
        FRIENDLY_EVENT_MESSAGE_SCREEN,

        //********************************************************** 
        // Grace Period Event Message screen consist the label string "ERROR"     
        // and the remaining days to show the Grace Period Event Message 
        //********************************************************** 
        GRACE_PERIOD_EVENT_SCREEN,

        //********************************************************** 
        // Lack Of Credit Event Message screen consist the label string "ERROR"     
        // and the remaining days to show the Lack Of Credit Event Message 
        //********************************************************** 
        LACK_OF_CREDIT_ERROR_SCREEN,

        //********************************************************** 
        // Last Date Event Error Message screen consist the label string "ERROR"     
        // and the remaining days to show the Last Date Event Error Message 
        //********************************************************** 
        LAST_DATE_EVENT_ERROR_SCREEN,

        //********************************************************** 
        // Last Time Event Error Message screen consist the label string "ERROR"     
        // and the remaining days to show the Last Time Event Error Message 
        //********************************************************** 
        LAST_TIME_EVENT_ERROR_SCREEN,

        //********************************************************** 
        // Alarm message Event Error Message screen consist the label string "ALARM"     
        // and the message typed by the EDC.
        //********************************************************** 
        ALARM_FOR_USER_EVENT_SCREEN,

    }
}
