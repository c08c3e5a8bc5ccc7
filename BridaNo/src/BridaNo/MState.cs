/*
 * Holds a list of MalFun entries, an error byte and a list of dates, all unset until assigned.
 */
using System;
using System.Collections.Generic;

namespace BridaNo
{
    public class MState
    {
        public List<MalFun> meterState;
        public byte meterErrors;
        public List<DateTime> meterStateDates;
        public MState() { }
    }
}
