/*
 * Carries a MeterID, a count byte and a list of MeterMap name/value entries.
 */
using System.Collections.Generic;

namespace BridaNo
{
    public class MeterData
    {
        public MeterID aMeterID;
        public byte returnedMeterDataCount;
        public List<MeterMap> returnedMeterData;
        public MeterData() { }
    }
}
