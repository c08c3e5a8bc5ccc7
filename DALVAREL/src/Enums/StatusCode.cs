using System;
using System.Linq;

namespace DALVAREL.Enums
{
    /// <summary>
    /// Values are numbered explicitly, so each code keeps its number when members are added or
    /// reordered.
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// Invalid Buffer
        /// </summary>
        InvalidBuffer = 0,
        /// <summary>
        /// Succeed
        /// </summary>
        Success = 1,
        /// <summary>
        /// Card Not Selling
        /// </summary>
        CardNotSelling = 2,
        /// <summary>
        /// Put on Meter
        /// </summary>
        PutOnMeter = 3,
        /// <summary>
        /// Parse Failed
        /// </summary>
        ParseFailed = 4,

        /// <summary>
        /// This card has a wrong date and therefore it is not used
        /// </summary>
        InvalidDate=5,
        /// <summary>
        /// Card must be set to retrieval state to read data from it
        /// </summary>
        CardNotRetrieval=6,
        /// <summary>
        /// Card not officially launched
        /// </summary>
        CardNotPostdefinedParameter=7,
        /// <summary>
        /// Codes 8 and 9 carry no description; the names are the only guide to their meaning.
        /// </summary>
        CardHandleCommandsNotUpdateData=8,
        UsedCard=9,





    }
}
