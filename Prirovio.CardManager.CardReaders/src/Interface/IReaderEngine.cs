/*
 * Declares reader contracts: detecting a card, exchanging raw commands through unmanaged pointers,
 * fetching a log with an error message, and holding a settable reader state.
 */
using System;
using System.Collections.Generic;

namespace Prirovio.CardManager.CardReaders.Interface
{
    public interface IReaderEngine
    {
        bool Detect(ref int slotType, IntPtr ptr, ref int atrLen);
        unsafe bool ExcuteCommand(char* command, out char* resultBuffer, out int recevedLen);
    }
    public interface IReaderLogger
    {
        List<string> GetLog(ref string errorMsg);
    }
    interface IState
    {
        Core.Enums.Reader.ReaderState CurrentState { get; set; }
    }
}
