using System;

namespace TemplatesProvider.Models
{
    /// <summary>
    /// Credit Info
    /// </summary>
    public struct ThisCreditInfo
    {
        /// <summary>
        /// Eb(2) this Service in Electricity Units.
        /// </summary>
        public Double chargeAmount { get; set; }

        /// <summary>
        /// Cutoff warning Limit (Electricity Units)
        /// How much credit ahead of Cutoff.
        /// </summary>
        public byte cutOffWarnLmt { get; set; }

        /// <summary>
        /// The struct is passed to native code by ref, so field order and types must match what the
        /// library expects.
        /// </summary>
        public uint chargeNo { get; set; }
    }
}
