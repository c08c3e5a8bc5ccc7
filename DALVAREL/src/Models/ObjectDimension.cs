namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct ObjectDimension
    {
        /// <summary>
        /// If End and length are both stored, length may differ from End minus start; e.g. start 10
        /// and End 19 could mean length 9 or 10.
        /// </summary>
        public short start;
        public short End;
        public short length;
    }
    // ReSharper restore InconsistentNaming





}
