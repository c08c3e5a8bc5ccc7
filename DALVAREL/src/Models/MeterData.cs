namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct MeterData
    {
        /// <summary>
        /// returnedMeterDataCount is kept apart from the array, so the two can disagree; check both
        /// before indexing.
        /// </summary>
        public MeterID aMeterID;
        public byte returnedMeterDataCount;
        public MeterMap[] returnedMeterData;


    }
    // ReSharper restore InconsistentNaming



}
