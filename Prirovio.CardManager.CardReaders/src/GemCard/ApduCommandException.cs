using System;

namespace Prirovio.GemCard
{
    /// <summary>
    /// A command the card answered with a failing status word, given as four hex digits.
    /// </summary>
    public class ApduCommandException : Exception
    {
        public string ApduResponseStatus { get; }

        public ApduCommandException(string message, string apduStatusHex) : base(message)
        {
            ApduResponseStatus = apduStatusHex;
        }
    }
}
