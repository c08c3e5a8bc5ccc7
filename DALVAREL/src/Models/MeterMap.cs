namespace DALVAREL.Models
{
    // ReSharper disable InconsistentNaming
    public struct MeterMap

    {
        /// <summary>
        /// dataValue is a boxed object, so the reader must know from dataName which type to unbox.
        /// </summary>
        public byte dataName;
        public object dataValue;
    }
    // ReSharper restore InconsistentNaming



}
