/*
 * Drives a contact card reader through the SCard context and connection calls and the Lib_scardsyn
 * memory-card calls, all of which share the hContext and hCard handles. Connect must run first: it
 * opens a context, picks a reader by name, sets CardReaderType and marks the state Connected.
 * Reads and writes then go through hCard. Write and FormatCard each present oldPassword as the
 * PIN, write fixed address ranges, present the PIN again and then change it. SetCardKey sets the
 * PIN pair for later writes, and Disconnect releases the card in a way chosen by CardReaderType.
 */
using Prirovio.CardManager.CardReaders.Helper;
using Prirovio.CardManager.CardReaders.Interface;
using Prirovio.CardManager.CardReaders.Receiver.OmniKeySmartReader;
using Prirovio.CardManager.Core.Abstractions;
using Prirovio.CardManager.Core.Enums.Card;
using Prirovio.CardManager.Core.Enums.Reader;
using Prirovio.CardManager.Core.Models;
using Prirovio.CardManager.Infrastructure;
using Prirovio.GemCard;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prirovio.CardManager.CardReaders.Receiver.OmniKeySmartReader
{
    public class OmniKeySmartReader : ICardReader, ICommunicate, IReadable, IWritable, Core.Abstractions.IReaderLogger, IState
    {
        List<string> log = null;
        CardManagementErrors errorMessage = default(CardManagementErrors);
        public ReaderState CurrentState { get; set; }
        public bool IsConnected { get => CurrentState == ReaderState.Connected; }
        public bool IsOperationCompleted { get; set; }
        public CardReaderType CardReaderType { get; set; } = CardReaderType.Undefined;
        public CardConnectionType CardConnectionType { get; set; } = CardConnectionType.Direct;
        public byte[] KeyForEncrypt { get; set; } = new byte[16];
        public string CardATR { get; set; }

        /// <summary>
        /// Null or empty makes Connect scan every listed reader instead of connecting to one named
        /// reader.
        /// </summary>
        string _readerName = null;
        /// <summary>
        /// These are the handles filled by SCardEstablishContext and SCardConnect, where 0 means
        /// none. A nonzero hContext is released at the next Connect, while hCard keeps its last
        /// value after Disconnect.
        /// </summary>
        private int hContext = 0, hCard = 0;
        /// <summary>
        /// The PIN pair is kept as text. PresentPin sends oldPassword before any write, Write ends
        /// by changing it to newPassword, and SetCardKey replaces both.
        /// </summary>
        string oldPassword = "FFFF", newPassword = "FFFF";
        /// <summary>
        /// A type other than Undefined makes Connect skip name matching, so any reader name is then
        /// accepted.
        /// </summary>
        public OmniKeySmartReader(string readerName, CardReaderType cardReaderType = CardReaderType.Undefined)
        {
            _readerName = readerName;
            CardReaderType = cardReaderType;
        }
        #region Helper Methods
        /// <summary>
        /// Write data to gemcard
        /// </summary>
        /// <param name="BeginAdress"></param>
        /// <param name="BytesToWrite"></param>
        /// <returns></returns>
        bool WriteToCard(int BeginAdress, byte[] BytesToWrite)
        {
            // An empty array returns here, before BytesToWrite[0] is taken by reference, which
            // would throw on an empty array. Only library status 0 counts as success.
            int uiLen = BytesToWrite.Length;
            if (uiLen == 0)
                return false;
            int rv = Lib_scardsyn.SCard3WBPWriteData(hCard, uiLen, ref BytesToWrite[0], BeginAdress, 0);
            return (rv == 0);
        }
        /// <summary>
        /// Read data from gemcard
        /// </summary>
        /// <param name="BytesToRead"></param>
        /// <param name="StartPosition"></param>
        /// <returns></returns>
        string ReadFromCard(int BytesToRead, int StartPosition)
        {
            // The result stays null when the library reports a nonzero status or anything throws.
            // BytesToRead of 0 makes Data[0] throw, which is caught and also yields null. On
            // success the hex dump is returned with its spaces stripped.
            string szData = null;
            try
            {
                byte[] Data = new byte[BytesToRead];
                int rVar;
                rVar = Lib_scardsyn.SCard3WBPReadData(hCard, BytesToRead, ref Data[0], StartPosition);
                if (rVar == 0)
                    szData = GeneralUtility.HexDump(ref Data, BytesToRead).Replace(" ", "");
            }
            catch (Exception ex)
            {
            }
            return szData;
        }

        /// <summary>
        /// Present user pin and check validity
        /// </summary>
        /// <param name="Pin"></param>
        /// <returns></returns>
        public bool PresentPin(string Pin)
        {
            // StrToArray packs the PIN into two bytes. A zero length returns false without calling
            // the library, and only status 0 counts as a valid PIN.
            byte[] bypin = new byte[2];

            var len = GeneralUtility.StrToArray(ref bypin, Pin);
            if (len != 0)
            {
                int rv = Lib_scardsyn.SCard3WBPPresentPIN(hCard, len, ref bypin[0]);
                if (rv != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Change user PIN
        /// </summary>
        /// <param name="OldPinst"></param>
        /// <param name="NewPinst"></param>
        public bool ChangePin(string OldPinst, string NewPinst)
        {
            // Both PINs are passed to the library as exactly two bytes, whatever StrToArray
            // returns. Success means status 0.
            byte[] bypinOld = new byte[2];
            byte[] bypinNew = new byte[2];
            GeneralUtility.StrToArray(ref bypinOld, OldPinst);
            GeneralUtility.StrToArray(ref bypinNew, NewPinst);
            if (bypinOld.Length != 0)
            {
                int rv = Lib_scardsyn.SCard3WBPChangePIN(hCard, 2, ref bypinOld[0], 2, ref bypinNew[0]);
                if (rv != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
                return false;
        }
        #endregion
        /// <summary>
        /// Connects only to learn the type and disconnects in finally, even after an exception.
        /// Connect may set CardReaderType, and it stays set afterwards. The result is that enum
        /// name, or empty when no connection was made.
        /// </summary>
        public string GetCardType()
        {
            try
            {
                Connect();
                return IsConnected ? CardReaderType.ToString() : "";
            }
            catch (Exception ex)
            {
                return "";
            }
            finally
            {
                Disconnect();
            }
        }
        public void Connect()
        {
            try
            {
                // Releases any earlier card handle before the context it was opened under is
                // released below.
                Disconnect();
                int address_par_1;
                int address_par_2;
                int ret_addr;
                address_par_1 = 0;
                address_par_2 = 0;
                ret_addr = 0;

                if (hContext != 0)
                {
                    SCard.SCardReleaseContext(hContext);
                    hContext = 0;
                }

                // Failures here and below return silently and leave CurrentState unchanged, so
                // callers must check IsConnected. Exceptions are swallowed.
                int rVar = SCard.SCardEstablishContext(
                     address_par_1,
                     address_par_2,
                     address_par_2,
                     ref hContext);
                if (rVar != 0)
                {
                    return;
                }

                int dwShareMode = (int)SCARD_ShareModeType.SCARD_SHARE_SHARED;
                int dwPreferredProtocols = (int)SCARD_ProtocolType.SCARD_PROTOCOL_T0;
                if (!string.IsNullOrEmpty(_readerName))
                {
                    // detect reader type
                    if (CardReaderType == CardReaderType.Undefined)
                    {
                        // While the type is Undefined, only the two known names are accepted,
                        // mapped to OEM_3321 or OEM_5422. Any other name returns without
                        // connecting.
                        if (_readerName == "OMNIKEY CardMan 3x21 0")
                        {
                            CardReaderType = CardReaderType.OEM_3321;
                        }
                        else if (_readerName == "HID Global OMNIKEY 5422 Smartcard Reader 0")
                        {
                            CardReaderType = CardReaderType.OEM_5422;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The type set above persists even if this connect fails.
                    rVar = SCard.SCardConnect(hContext
                                    , _readerName
                                    , dwShareMode
                                    , dwPreferredProtocols
                                    , ref hCard
                                    , ref ret_addr);
                    if (rVar == 0)
                    {
                        CurrentState = ReaderState.Connected;
                        return;
                    }
                    else
                    {
                        return;
                    }

                }
                else
                {
                    // Tries each listed reader in order and stops at the first successful connect.
                    var readers = SCard.GetReadersList(hContext);
                    if (readers != null && readers.Count > 0)
                    {

                        foreach (var readerName in readers)
                        {
                            // detect reader type
                            if (CardReaderType == CardReaderType.Undefined)
                            {
                                // Once a name match sets CardReaderType, later readers skip this
                                // check. With readers [unknown, first known name but failing,
                                // other], the first is skipped, the second sets OEM_3321 and
                                // fails, and the third is then tried with no name check.
                                if (readerName == "OMNIKEY CardMan 3x21 0")
                                {
                                    CardReaderType = CardReaderType.OEM_3321;
                                }
                                else if (readerName == "HID Global OMNIKEY 5422 Smartcard Reader 0")
                                {
                                    CardReaderType = CardReaderType.OEM_5422;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            rVar = SCard.SCardConnect(hContext
                                            , readerName
                                            , dwShareMode
                                            , dwPreferredProtocols
                                            , ref hCard
                                            , ref ret_addr);
                            if (rVar == 0)
                            {
                                CurrentState = ReaderState.Connected;
                                return;
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// With type Undefined nothing is called and CurrentState is left as it is. OEM_3321 ejects
        /// the card, and any other type unpowers it. CurrentState becomes Disconnected only on
        /// status 0, and an exception counts as failure.
        /// </summary>
        public void Disconnect()
        {
            int rVarSCardDisConnect = 0;
            try
            {
                if (CardReaderType == CardReaderType.Undefined) return;
                SCARD_DisconnectType disType = CardReaderType == CardReaderType.OEM_3321 ? SCARD_DisconnectType.SCARD_EJECT_CARD : SCARD_DisconnectType.SCARD_UNPOWER_CARD;
                rVarSCardDisConnect = SCard.SCardDisconnect(hCard, (int)disType);
            }
            catch (Exception)
            {
                rVarSCardDisConnect = 1;
            }
            if (rVarSCardDisConnect == 0)
            {
                CurrentState = ReaderState.Disconnected;
            }
        }
        /// <summary>
        /// Expects a whole card image indexed by card address. Bytes 4-5 go to address 4, the data
        /// area from offset 27, then bytes 8-20 to address 8, so the block at 8 is written only
        /// after all data chunks succeed. Any failed step, or an exception such as a null buffer,
        /// returns false. The PIN change to newPassword is the last step.
        /// </summary>
        public bool Write(byte[] dataBuffer)
        {
            try
            {
                // present PIN first
                bool ret = PresentPin(oldPassword);
                if (ret)
                {
                    ret = WriteToCard(4, dataBuffer.Skip(4).Take(2).ToArray());
                    if (ret == false) return false;

                    // write data in chunks of 255 bytes
                    byte[] bufferData = dataBuffer.Skip(27).Take(dataBuffer.Length - 32).ToArray();
                    int address = 27;
                    int chunkSize = 255;
                    int remaining = bufferData.Length;
                    // With 1024 bytes the chunks go to 27, 282 and 537 with 255 bytes each, then
                    // 227 bytes at 792. A buffer under 798 bytes leaves the last chunk empty, so
                    // Write returns false.
                    for (int chunk = 0; chunk < 4; chunk++)
                    {
                        if (chunk != 0)
                            address += chunkSize;
                        int count = chunk < 3 ? chunkSize : remaining;
                        ret = WriteToCard(address, bufferData.Skip(chunk * chunkSize).Take(count).ToArray());
                        if (ret == false) return false;
                        if (chunk < 3)
                            remaining -= chunkSize;
                    }

                    ret = WriteToCard(8, dataBuffer.Skip(8).Take(13).ToArray());
                    if (ret == false) return false;

                    // The PIN is presented again before ChangePin. A failure here returns false
                    // even though the data is already on the card.
                    if (PresentPin(oldPassword))
                    {
                        return ChangePin(oldPassword, newPassword);
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads from address 0, capped at 1024 bytes. A failed read, size 0 or an exception gives
        /// null; otherwise GeneralUtility turns the hex text back into bytes.
        /// </summary>
        public byte[] Read(int size, string vendor = "")
        {
            try
            {
                var len = size > 1024 ? 1024 : size;
                string result = ReadFromCard(len, 0);
                return !string.IsNullOrEmpty(result) ? GeneralUtility.ToDigitsBytes(result) : null;
            }
            catch
            {
            }
            return null;
        }
        public bool IsNewCard(out string block)
        {
            block = null;
            try
            {
                // Address 4 holds the two bytes that Write copies from the image and FormatCard
                // sets to 0xFF, so "FFFF" marks a formatted card. block stays null if the read
                // fails.
                block = ReadFromCard(2, 4);
                return block == "FFFF";
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public string GetRFIDUniqueIDFrame()
        {
            // Returns the same constant on every call, without touching the card.
            return "4E6F556E697175654964";
        }
        /// <summary>
        /// Accepts only 9-character input such as "ABCD|1234", which gives old "ABCD" and new
        /// "1234". Other lengths are ignored silently, parts after a second pipe are dropped, and a
        /// null key is rethrown as "Invalid passwords".
        /// </summary>
        public void SetCardKey(string cardKey)
        {
            try
            {
                // old and new password like this format OLD|NEW
                if (cardKey.Length == 9)
                {
                    var passes = cardKey.Split('|');
                    if (passes.Length > 1)
                    {
                        oldPassword = passes[0];
                        newPassword = passes[1];
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Invalid passwords");
            }
        }
        /// <summary>
        /// Fills with 0xFF the two bytes at address 4, then 970 bytes at address 32 (through 1001),
        /// then 15 bytes at address 8 (through 22). It then presents the PIN again and resets it to
        /// "ffff". Every step must succeed to return true.
        /// </summary>
        public bool FormatCard(int CardSize)
        {
            try
            {
                byte[] all_FF = new byte[15];
                for (int i = 0; i < all_FF.Length; i++)
                {
                    all_FF[i] = Convert.ToByte("ff", 16);
                }
                // set 0 version & end block
                byte[] all_FF_Part = new byte[2];
                for (int i = 0; i < all_FF_Part.Length; i++)
                {
                    all_FF_Part[i] = Convert.ToByte("ff", 16);
                }
                // set data
                byte[] all_Data = new byte[970];
                for (int i = 0; i < all_Data.Length; i++)
                {
                    all_Data[i] = Convert.ToByte("ff", 16);
                }
                // present PIN first
                bool ret = PresentPin(oldPassword);
                if (ret)
                {
                    //Format // set data with 0xff
                    ret = WriteToCard(4, all_FF_Part);
                    if (ret == false) return false;

                    ret = WriteToCard(32, all_Data);
                    if (ret == false) return false;

                    ret = WriteToCard(8, all_FF);
                    if (ret == false) return false;
                    if (PresentPin(oldPassword))
                    {
                        // reset password to default
                        var result = ChangePin(oldPassword, "ffff");
                        return result;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Passes errorMessage out through the ref argument and returns the log list as held.
        /// </summary>
        public List<string> GetLog(ref CardManagementErrors errorMsg)
        {
            errorMsg = errorMessage;
            return log;
        }
        public string GetApduLog()
        {
            return null;
        }

        #region not define methodes
        /// <summary>
        /// Every method in this region throws NotImplementedException, so callers must not route
        /// these operations to this reader.
        /// </summary>
        public int GetCardType(ref int cardType)
        {
            throw new NotImplementedException();
        }
        public string GetName()
        {
            throw new NotImplementedException();
        }
        public Hashtable Read(byte secNo)
        {
            throw new NotImplementedException();
        }

        public void Write(IEnumerable<ByteBuffer> data, bool convertHexa)
        {
            throw new NotImplementedException();
        }

        public int Write(byte SectionNumber, int BlockNumber, Hashtable HtData)
        {
            throw new NotImplementedException();
        }

        public Hashtable IReadSectorZero()
        {
            throw new NotImplementedException();
        }

        public bool Write(byte[] dataBuffer, string cardType, byte[] Signaturekey, string vendorId = "")
        {
            throw new NotImplementedException();
        }

        public string ReadCardVendor()
        {
            throw new NotImplementedException();
        }

        public List<WaterReadCard> ReadRetrivalCards(string meterNumber)
        {
            throw new NotImplementedException();
        }

        public bool MakeMassCheckCard(string meterNumber)
        {
            throw new NotImplementedException();
        }

        public bool ClearCard()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
