namespace DALVAREL.Models
{   
    // ReSharper disable InconsistentNaming
    public struct MalFun
    {
        /// <summary>
        /// A byte count stops at 255; wrapping past that is not handled here.
        /// </summary>
        public byte malFunCount;
        public byte month;
        public byte day;
    }

    // ReSharper restore InconsistentNaming
}
