/*
 * Declares the managed signatures of the exports in a vendor's Template2 library, so that each
 * export can be bound to a delegate and called with C# structs. The read exports take the card
 * bytes as a managed array and fill structs through out parameters. The write and create exports
 * hand back a native byte buffer through a ref pointer; most of them also return its length in
 * writingBufSize. Variable-length results come back as typed pointers with a separate count.
 * DeleteArray and DeletePointer take pointers of exactly these shapes.
 */
using System;
using DALVAREL.Models;
using TemplatesProvider.Models;

namespace TemplatesProvider.Providers
{
    // The exports of a vendor's Template2 library that Template2Provider calls; each returns a MsgCode.
    internal unsafe delegate int DeleteArrayDelegate(ref byte* buffer);
    /// <summary>
    /// Takes an untyped pointer, so a MeterID* or MeterData* result has to be cast to void* before
    /// it is passed here.
    /// </summary>
    internal unsafe delegate int DeletePointerDelegate(void* ptr);
    /// <summary>
    /// None of the three Read*Info exports touches a pointer: the reading buffer goes in as a
    /// byte[], and the identity structs come back through out.
    /// </summary>
    internal delegate int ReadCardInfoDelegate(byte[] readingBuf, out CardID cardID, out MultiMeterExt multiMeterExt);
    internal delegate int ReadClientInfoDelegate(byte[] readingBuf, out ClientID clientID, out MultiMeterExt multiMeterExt);
    internal delegate int ReadMeterInfoDelegate(byte[] readingBuf, out MeterID meterID, out MultiMeterExt multiMeterExt);
    /// <summary>
    /// Unlike the Set* exports, this one returns the written buffer without a writingBufSize, so
    /// its length has to come from somewhere other than this call.
    /// </summary>
    internal unsafe delegate int InitializeCardDelegate(byte[] readingBuf, ref byte* writingBuf, ref CardID cardID, ref ClientID clientID, ref MeterID meterID);
    /// <summary>
    /// The ref structs are inputs that describe what to write; the result is a native buffer in
    /// writingBuf with its size in writingBufSize. ReplaceClientCard below has exactly the same
    /// parameter list.
    /// </summary>
    internal unsafe delegate int SetClientCardDelegate(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MeterID meterID, ref ClientID clientID,
        ref byte meterActions, ref PriceSched priceSched, ref Deductions deductions, ref OffTimes offTimes, ref ThisCreditInfo recharge, ref double maxOverdraftCredit, ref SecurityKeys securityKeys);
    internal unsafe delegate int ReplaceClientCardDelegate(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MeterID meterID, ref ClientID clientID,
        ref byte meterActions, ref PriceSched priceSched, ref Deductions deductions, ref OffTimes offTimes, ref ThisCreditInfo recharge, ref double maxOverdraftCredit, ref SecurityKeys securityKeys);
    /// <summary>
    /// The plain counterpart of SetClientCard: every field comes back through out, and there is no
    /// native buffer to release.
    /// </summary>
    internal delegate int ReadClientCardDelegate(byte[] readingBuf, out CardID cardID, out MeterID meterID, out ClientID clientID, out byte meterActions, out PriceSched priceSched,
        out Deductions deductions, out OffTimes offTimes, out ThisCreditInfo thisCreditInfo, out CreditBalance creditBalance, out ReadingsQty readingsQty, out MState mState, out double maxOverdraftCredit);
    /// <summary>
    /// Models.DateTime is qualified because using System and using TemplatesProvider.Models would
    /// otherwise both supply a DateTime. It names the Models date type, not System.DateTime.
    /// </summary>
    internal unsafe delegate int SetConfigrationCardDelegate(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MultiMeterExt multiMeterExt,
        ref byte meterActions, ref Models.DateTime datetime, ref SecurityKeys securityKeys);
    /// <summary>
    /// Returns two parallel native arrays, returnedMeterActions and meterID, whose length comes
    /// back in count.
    /// </summary>
    internal unsafe delegate int ReadConfigrationCardDelegate(byte[] readingBuf, out CardID cardID, out MultiMeterExt multiMeterExt, out byte expectedActions, ref byte* returnedMeterActions,
        out int count, ref MeterID* meterID, out Models.DateTime datetime);
    internal unsafe delegate int SetMaintainCardDelegate(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MultiMeterExt multiMeterExt,
        ref byte meterActions, ref PriceSched priceSched, ref OffTimes offTimes, ref byte category, ref Models.DateTime datetime, ref ClientID clientID);
    /// <summary>
    /// As with the configuration read, count gives the length of both meterIDs and
    /// returnedMeterActions.
    /// </summary>
    internal unsafe delegate int ReadMaintainCardDelegate(byte[] readingBuf, out CardID cardID, out MultiMeterExt multiMeterExt, out byte meterActions, out PriceSched priceSched, out OffTimes offTimes,
        out int count, ref MeterID* meterIDs, ref byte* returnedMeterActions, out byte category, out Models.DateTime datetime, out ClientID clientID);
    /// <summary>
    /// Here count is a short passed by ref, so it can carry a value in as well as out, unlike the
    /// out int counts of the other reads.
    /// </summary>
    internal unsafe delegate int ReadRetrievalCardDelegate(byte[] readingBuf, out CardID cardID, out MultiMeterExt multiMeterExt, out byte reqData, ref short count, ref MeterData* meterData);
    internal unsafe delegate int SetRetrievalCardDelegate(byte[] readingBuf, ref byte* writingBuf, out int writingBufSize, ref CardID cardID, ref MultiMeterExt multiMeterExt, ref byte reqData);
    /// <summary>
    /// The reading buffer is an IntPtr rather than a byte[], so the caller must supply an address
    /// to unmanaged or pinned memory.
    /// </summary>
    internal delegate int ClearCardDelegate(IntPtr readingBuf, byte clearMode);
    /// <summary>
    /// The output pointer comes first here, ahead of readingBuf, which is the reverse of the order
    /// the Set* exports use.
    /// </summary>
    internal unsafe delegate int CreateCardDelegate(ref byte* buffer, byte[] readingBuf, ref CardID cardID);
}
