/*
 * Returns logged lines as a list and sets an error code through the ref argument.
 */
using Prirovio.CardManager.Core.Enums.Card;
using System.Collections.Generic;

namespace Prirovio.CardManager.Core.Abstractions
{
    public interface IReaderLogger
    {
        List<string> GetLog(ref  CardManagementErrors errorMsg);
    }
}
