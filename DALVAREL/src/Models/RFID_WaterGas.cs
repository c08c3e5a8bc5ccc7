/*
 * Turns a raw water/gas RFID card buffer into customer, configuration, maintenance and retrieval
 * card models. PrepareVirtualCard must run first to fill virtualCard. The Read* methods then build
 * their result from the Create* and GetCommand* helpers, which cut fields at fixed character
 * offsets out of the strings in virtualCard.CardModel.MeterData and convert them with Converter.
 * When PutOnMeter, isMeterGenerated or a positive MeterCount is set, the helpers read named
 * sections such as "ClientAndMeterData" and honour an optional "IsLittleEndian" entry; otherwise
 * most of them read entries keyed by MeterCommands names. Most helpers catch their own exceptions
 * and return defaults, while the four card readers map any exception that escapes to
 * StatusCode.ParseFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVAREL.Common;
using DALVAREL.Enums;
using DALVAREL.Models;
using DALVAREL.Water.Model;
using MeterCommands = DALVAREL.Water.MeterCommands;

namespace DALVAREL.Models
{
    /// <summary>
    /// Relies on members inherited from RFIDCard_1107: virtualCard holds the parsed card model that
    /// every method here reads, and the constructor fills isLittleEndian, FirmwareVersion,
    /// MeterType, CardSize and the payment integrator.
    /// </summary>
    public class RFID_WaterGas : RFIDCard_1107
    {
        /// <summary>
        /// Byte order handed to the Converter calls unless a named-section helper finds an
        /// "IsLittleEndian" entry. The MeterCommands-keyed branches and the meter list parser
        /// always use this value. It is separate from the inherited isLittleEndian, which the
        /// constructor sets to false.
        /// </summary>
        protected bool DefaultLittleEndian = true;

        #region Constructors

        /// <summary>
        /// Stores the meter type, firmware version and card size, then registers a payment
        /// integrator with the same fixed string in both branches; a supplied integrator is
        /// registered with the caller's cardSize.
        /// </summary>
        public RFID_WaterGas(MeterModelCode meterType, int firmwareVersion = 265, int cardSize = 32768, PaymentIntegrator paymentIntegrator = null) : base(meterType, firmwareVersion, cardSize, paymentIntegrator)
        {
            isLittleEndian = false;
            FirmwareVersion = firmwareVersion;
            MeterType = meterType;
            CardSize = cardSize;
            if (paymentIntegrator != null)
            {
                SetPaymentIntegrator(paymentIntegrator, "FFFFFFFFFFFF", cardSize);
            }
            else
            {
                // Without an integrator the WATER_GAS_WRITE default is used and the size passed
                // along is always 32768, whatever cardSize was given; the CardSize property still
                // takes the argument.
                SetPaymentIntegrator(PaymentIntegrator.WATER_GAS_WRITE, "FFFFFFFFFFFF", 32768);
            }
        }

        #endregion

        #region Read Cards

        /// <summary>
        /// Loads the raw buffer stored under the "CardBuffer" key into virtualCard. Every Read*
        /// method depends on this having run first. A missing key makes First() throw, and the
        /// exception is passed on to the caller. Returns whether the buffer was read into the
        /// virtual card.
        /// </summary>
        public bool PrepareVirtualCard(List<KeyValuePair<string, byte[]>> bufferData, bool lastestReadingMeter = false)
        {
            var cardBuffer = bufferData.Where(kvp => kvp.Key == "CardBuffer").First().Value;
            // The reader parameters are sized from the buffer itself: the first argument is twice
            // the byte count, so a 1024-byte buffer gives 2048, and the sector count comes from
            // CommonOperations.GetTotalBufferSector. The two trailing flags are passed as false.
            var readParams = new PaymentIntegrator(cardBuffer.Length * 2, DALVAREL.Common.CommonOperations.GetTotalBufferSector(cardBuffer.Length), cardBuffer.Length, false, false);
            // The buffer is passed on as the text from Bravovio1107Utility.ToHexString, together
            // with lastestReadingMeter, and the call's result is returned unchanged.
            var result = virtualCard.GetVirtualCardFromToken(readParams, Bravovio1107Utility.ToHexString(cardBuffer), lastestReadingMeter);
            return result;
        }

        /// <summary>
        /// Returns the card header alone. Nothing here catches exceptions, and GetCardID reads the
        /// expiration date outside its try block, so a null CardModel or AuthenticationData makes
        /// this call throw.
        /// </summary>
        public DALVAREL.Models.CardID ReadCardInfo()
        {
            return GetCardID();
        }
        /// <summary>
        /// Builds the customer view from one card model. Every section helper reads the same
        /// virtualCard.CardModel, and a section that fails to parse comes back as its default
        /// object instead of failing the whole card.
        /// </summary>
        public DALVAREL.Water.CustomerCardData ReadCustomerCard()
        {
            try
            {
                // Filled by CreateCreditBalance through its out parameter. Object initializers
                // assign in the order written, so the MaxOverDraft member below already sees the
                // value set while creditBalance was being built.
                var MaxOverDraft = 0.0;
                var cardData = new DALVAREL.Water.CustomerCardData()
                {
                    cardIdObject = GetCardID(),
                    clientIdObject = CreateClientId(),
                    meterIdObject = CreateMeterID(),
                    meterAction = virtualCard.CardModel.Identifiers.MeterActions,
                    priceScedule = CreatePriceSchedule(),
                    deductions = CreateDeduction(),
                    offtimes = CreateOfftimes(),
                    creditInfo = CreateCreditInfo(),
                    creditBalance = CreateCreditBalance(out MaxOverDraft),
                    meterStateObj = CreateMState(),
                    readingQuantity = CreateReadingsQty(),
                    MaxOverDraft = MaxOverDraft,
                    StatusCode = DALVAREL.Enums.StatusCode.Success
                };
                return cardData;
            }
            catch (Exception)
            {
                // Reached only when something outside the helpers' own catch blocks throws, such
                // as reading MeterActions or the expiration date from a missing model. The
                // returned object carries only the status.
                return new DALVAREL.Water.CustomerCardData() { StatusCode = DALVAREL.Enums.StatusCode.ParseFailed };
            }
        }

        /// <summary>
        /// Describes a configuration card: its header, the start and end customer IDs and
        /// timesEffective from CreateMultiMeterExt, the action mask, the configuration date and the
        /// meters the card was put on.
        /// </summary>
        public DALVAREL.Water.ConfigurationCardData ReadConfigurationCard()
        {
            try
            {
                // A negative difference selects TimeEffective, otherwise MeterCount, which amounts
                // to the smaller of the two: TimeEffective 3 and MeterCount 5 give 3, while 5 and
                // 2 give 2. The same rule recurs in the other readers and in the meter list
                // parsers.
                var metersCount = (virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
                var cardData = new DALVAREL.Water.ConfigurationCardData()
                {
                    cardIdObject = GetCardID(),
                    meterExtObject = CreateMultiMeterExt(),
                    meterAction = virtualCard.CardModel.Identifiers.MeterActions,
                    configurationDate = virtualCard.CardModel.Identifiers.configurationDate == null ? new DateTime() : DateTime.Parse(virtualCard.CardModel.Identifiers.configurationDate.ToString()),
                    metersCount = metersCount < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount,
                    metersList = CreatePutOnMetersList(),
                    StatusCode = DALVAREL.Enums.StatusCode.Success
                };
                return cardData;
            }
            catch (Exception)
            {
                return new DALVAREL.Water.ConfigurationCardData() { StatusCode = DALVAREL.Enums.StatusCode.ParseFailed };
            }
        }
        /// <summary>
        /// Adds tariff data carried as meter commands to the configuration-style header: category,
        /// pricing, off-times and client fields come from GetCommandCatagory, GetCommandPricing,
        /// GetCommandOfftimes and GetPriceSchduleClientId, which read MeterCommands-keyed entries
        /// whatever PutOnMeter says.
        /// </summary>
        public DALVAREL.Water.MaintenanceCardData ReadMaintenanceCard()
        {
            try
            {
                var metersCount = (virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
                var cardData = new DALVAREL.Water.MaintenanceCardData()
                {
                    cardIdObject = GetCardID(),
                    meterExtObject = CreateMultiMeterExt(),
                    meterAction = virtualCard.CardModel.Identifiers.MeterActions,
                    configurationDate = virtualCard.CardModel.Identifiers.configurationDate == null ? new DateTime() : DateTime.Parse(virtualCard.CardModel.Identifiers.configurationDate.ToString()),
                    metersCount = metersCount < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount,
                    clientCatagory = GetCommandCatagory(),
                    priceScedule = GetCommandPricing(),
                    offtimes = GetCommandOfftimes(),
                    ClientID = GetPriceSchduleClientId(),
                    StatusCode = DALVAREL.Enums.StatusCode.Success
                };
                // Parsed once and projected twice, so metersList and returnMeterActions stay
                // index-aligned: entry i of each comes from the same 22-character record.
                var _metersLsit = CreatePutOnMetersListwithActions();
                cardData.metersList = _metersLsit.Select(s => s.aMeterID).ToList();
                var action = cardData.meterAction;
                // A record whose returnMeterAction byte is 0 gets the bitwise complement of the
                // card's action mask, and any other value gets the mask itself. With mask 5
                // (00000101) a zero byte yields 250 (11111010); the byte cast keeps the low eight
                // bits of the complement.
                cardData.returnMeterActions = _metersLsit.Select(s => s.returnMeterAction == 0 ? (byte)~action : action).ToList();
                return cardData;
            }
            catch (Exception)
            {
                return new DALVAREL.Water.MaintenanceCardData() { StatusCode = DALVAREL.Enums.StatusCode.ParseFailed };
            }
        }
        /// <summary>
        /// Builds the retrieval view: ReqDataAction is the card's action mask, and MeterData holds
        /// one decoded entry per meter from CreateMeterDataList, each carrying the sections that
        /// mask selects.
        /// </summary>
        public DALVAREL.Water.CardModels.RetrievalCardModel ReadRetrievalCard()
        {
            try
            {
                var metersCount = (virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
                var cardData = new DALVAREL.Water.CardModels.RetrievalCardModel()
                {
                    CardIdObject = GetCardID(),
                    MeterExtObject = CreateMultiMeterExt(),
                    ReqDataAction = virtualCard.CardModel.Identifiers.MeterActions,
                    MeterCount = metersCount < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount,
                    MeterData = CreateMeterDataList(),
                    StatusCode = DALVAREL.Enums.StatusCode.Success
                };
                return cardData;
            }
            catch (Exception)
            {
                return new DALVAREL.Water.CardModels.RetrievalCardModel() { StatusCode = DALVAREL.Enums.StatusCode.ParseFailed };
            }
        }

        /// <summary>
        /// Decodes the data returned by each meter on a retrieval card. The meter count follows the
        /// smaller-of rule, and RetrievalData must hold at least that many entries. There is no try
        /// block here, so an indexing failure reaches ReadRetrievalCard and becomes ParseFailed.
        /// </summary>
        public MeterData[] CreateMeterDataList()
        {
            var _metersCount = (virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
            var totalMeters = _metersCount < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount;
            var _meterData = new MeterData[totalMeters];
            for (int mc = 0; mc < totalMeters; mc++)
            {
                // Points the shared CardModel.MeterData at this meter's entry, so CreateMeterID
                // and the section helpers below parse this meter and not the card's own data. The
                // assignment is not undone: after the loop MeterData still refers to the last
                // meter's entry, and later helper calls read that meter.
                virtualCard.CardModel.MeterData = virtualCard.CardModel.RetrievalData[mc];
                var _actions = virtualCard.CardModel.Identifiers.MeterActions;
                _meterData[mc].aMeterID= CreateMeterID();
                // Counts the ones in the binary string of the action mask: a mask of 145 becomes
                // "10010001", which gives 3, so three MeterMap slots are allocated.
                _meterData[mc].returnedMeterDataCount = (byte)Convert.ToString(_actions, 2).ToCharArray().Count(c => c == '1');
                _meterData[mc].returnedMeterData = new MeterMap[_meterData[mc].returnedMeterDataCount];
                // _dc packs the returned sections densely in position order. If only positions 0,
                // 4 and 7 report 1, slot 0 holds PriceSched, slot 1 CreditInfo and slot 2 MState,
                // with no gaps left for the unset positions.
                int _dc = 0;
                if (CommonOperations.GetBitValue(_actions, 0) == 1)
                {
                    PriceSched _data = CreatePriceSchedule();
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.PriceSched;
                    _meterData[mc].returnedMeterData[_dc].dataValue = _data;
                    _dc++;
                }
                if (CommonOperations.GetBitValue(_actions, 1) == 1)
                {
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.Deductions;
                    _meterData[mc].returnedMeterData[_dc].dataValue = CreateDeduction();
                    _dc++;
                }
                if (CommonOperations.GetBitValue(_actions, 2) == 1)
                {
                    var _data = CreateOfftimes();
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.OffTimes;
                    _meterData[mc].returnedMeterData[_dc].dataValue = _data;
                    _dc++;
                }
                if (CommonOperations.GetBitValue(_actions, 3) == 1)
                {
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.ClientId;
                    _meterData[mc].returnedMeterData[_dc].dataValue = CreateClientId();
                    _dc++;
                }
                if (CommonOperations.GetBitValue(_actions, 4) == 1)
                {
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.CreditInfo;
                    _meterData[mc].returnedMeterData[_dc].dataValue = CreateCreditInfo();
                    _dc++;
                }
                if (CommonOperations.GetBitValue(_actions, 5) == 1)
                {
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.ReadingsQty;
                    _meterData[mc].returnedMeterData[_dc].dataValue = CreateReadingsQty();
                    _dc++;
                }
                if (CommonOperations.GetBitValue(_actions, 6) == 1)
                {
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.CreditBalance;
                    // The overdraft limit from the out parameter is not kept in the retrieval
                    // model; only the CreditBalance object is stored.
                    var MaxOverDraft = 0.0;
                    _meterData[mc].returnedMeterData[_dc].dataValue = CreateCreditBalance(out MaxOverDraft);
                    _dc++;
                }
                if (CommonOperations.GetBitValue(_actions, 7) == 1)
                {
                    _meterData[mc].returnedMeterData[_dc].dataName = (byte)DataName.MState;
                    _meterData[mc].returnedMeterData[_dc].dataValue = CreateMState();
                    _dc++;
                }

            }
            return _meterData;
        }

        /// <summary>
        /// Decodes the meter identity for the current MeterData. Either source yields fields 8, 2,
        /// 4, 4 and 2 characters wide for meterID, meterDim, meterOrigin, meterMan and chargeMode,
        /// and meterMan turns each decoded byte into a char.
        /// </summary>
        public MeterID CreateMeterID()
        {
            var _meterID = new MeterID();
            var _littleEndian = DefaultLittleEndian;
            try
            {
                // The double negation reduces to PutOnMeter || isMeterGenerated || MeterCount > 0.
                // The same test chooses the named-section branch in every Create* helper here.
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    // An "IsLittleEndian" entry overrides DefaultLittleEndian for this call only.
                    // Text that bool.Parse rejects throws, and the method then returns an empty
                    // MeterID.
                    if (virtualCard.CardModel.MeterData.ContainsKey("IsLittleEndian"))
                        _littleEndian = bool.Parse(virtualCard.CardModel.MeterData["IsLittleEndian"]);
                    var clientAndMeterData = virtualCard.CardModel.MeterData.ContainsKey("ClientAndMeterData") ? virtualCard.CardModel.MeterData["ClientAndMeterData"] : "";
                    if (!string.IsNullOrEmpty(clientAndMeterData))
                    {
                        // The meter fields take characters 0 to 19 of ClientAndMeterData, and
                        // CreateClientId reads the client fields from character 20 on. A missing
                        // or empty section leaves the default MeterID.
                        _meterID = new MeterID()
                        {
                            meterID = Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(0, 8)), 0, _littleEndian),
                            meterDim = Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(8, 2))[0],
                            meterOrigin = Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(10, 4)), 0, _littleEndian),
                            meterMan = Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(14, 4)).Select(s => (Char)s).ToArray(),
                            chargeMode = Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(18, 2))[0]
                        };
                    }
                }
                else
                {
                    // Command branch: the serial number entry supplies meterID from its first 8
                    // characters, and the RFID_Card_Meter_ID entry supplies the other fields from
                    // offset 0. If either lookup fails, the catch returns an empty MeterID.
                    var meterIDData = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Meter_ID.ToString()];
                    var meterSerialNoData = virtualCard.CardModel.MeterData[MeterCommands.SetMeterSerialNumber.ToString()];
                    _meterID = new MeterID()
                    {
                        meterID = Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(meterSerialNoData.Substring(0, 8)), 0, DefaultLittleEndian),
                        meterDim = Bravovio1107Utility.ToDigitsBytes(meterIDData.Substring(0, 2))[0],
                        meterOrigin = Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(meterIDData.Substring(2, 4)), 0, DefaultLittleEndian),
                        meterMan = Bravovio1107Utility.ToDigitsBytes(meterIDData.Substring(6, 4)).Select(s => (Char)s).ToArray(),
                        chargeMode = Bravovio1107Utility.ToDigitsBytes(meterIDData.Substring(10, 2))[0]
                    };
                }

            }
            catch (Exception) { }
            // The object initializer only assigns _meterID after every field has parsed, so a
            // failure part-way returns a fully default MeterID, never a half-filled one.
            return _meterID;
        }
        /// <summary>
        /// Gathers the card's customer ID range and the number of remaining uses. The difference is
        /// computed before the try, so a null AuthenticationData throws to the caller.
        /// </summary>
        public MultiMeterExt CreateMultiMeterExt()
        {
            var metersCount = (virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
            var meterEx = new MultiMeterExt();
            try
            {
                // Remaining uses are TimeEffective minus MeterCount, floored at zero: 10 and 4
                // give 6, while 3 and 5 give 0.
                meterEx.timesEffective = (UInt16)(metersCount < 0 ? 0 : virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
                meterEx.startConusmerID = virtualCard.CardModel.AuthenticationData.StartCustomerId;
                meterEx.endConusmerID = virtualCard.CardModel.AuthenticationData.EndCustomerId;
            }
            catch (Exception) { }
            return meterEx;
        }
        /// <summary>
        /// Returns the first byte of the RFID_Card_Set_Catagory_Type command entry, or 0 when the
        /// entry is missing or too short.
        /// </summary>
        public byte GetCommandCatagory()
        {
            byte clientCategory = 0;
            try
            {
                var data = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Catagory_Type.ToString()];
                clientCategory = Bravovio1107Utility.ToDigitsBytes(data.Substring(0, 2))[0];
            }
            catch (Exception) { }
            return clientCategory;
        }
        /// <summary>
        /// Assembles the card header. Fields are assigned one by one, so if a later step throws,
        /// the fields already set are kept and the rest stay default.
        /// </summary>
        private CardID GetCardID()
        {
            var _cardID = new CardID();
            // Read before the try block: a null CardModel or AuthenticationData throws here and
            // reaches the caller.
            var expiryDate = virtualCard.CardModel.AuthenticationData.ExpirationDate;
            try
            {
                _cardID.CardFun = virtualCard.CardModel.Identifiers.CardFun;
                _cardID.CardNo = virtualCard.CardModel.Identifiers.CardNo;
                _cardID.CompID = GetCompanyId();
                // A null date becomes DateTime's default value. Otherwise the value goes through
                // its string form and DateTime.Parse, which uses the current culture.
                _cardID.IssueDate = virtualCard.CardModel.Identifiers.IssueDate == null ? new DateTime() : DateTime.Parse(virtualCard.CardModel.Identifiers.IssueDate.ToString());
                _cardID.LastTransDate = virtualCard.CardModel.AuthenticationData.LastTransactionDate == null ? new DateTime() : DateTime.Parse(virtualCard.CardModel.AuthenticationData.LastTransactionDate.ToString());
                _cardID.Min = virtualCard.CardModel.Identifiers.Min;
                // A card number of 0 skips the expiry test. Otherwise an expiration date on or
                // after today keeps the stored mode and an earlier one forces the fixed value 5. A
                // null expiration date throws on .Value, leaving mode at its default.
                _cardID.mode = ((_cardID.CardNo == 0 || expiryDate.Value.Date >= System.DateTime.Now.Date) ? virtualCard.CardModel.Identifiers.mode : (byte)5);
            }
            catch (Exception) { }
            return _cardID;
        }
        /// <summary>
        /// Picks the source of the company byte: configuration cards whose action mask reports
        /// position 0 set take the department ID from the command entry, and all other cards take
        /// AuthenticationData.DepartmentId.
        /// </summary>
        public byte GetCompanyId()
        {
            byte compID = 0;
            try
            {
                if (CommonOperations.GetBitValue(virtualCard.CardModel.Identifiers.MeterActions, 0) == 1 && virtualCard.CardModel.Identifiers.CardFun == (int)BRAVOVIO1107Constants.CardType.ConfigurationCard)
                {
                    compID = GetCommandDepartmentId();
                }
                else
                {
                    // Convert.ToByte throws on values that do not fit a byte, and the catch turns
                    // that into 0.
                    compID = Convert.ToByte(virtualCard.CardModel.AuthenticationData.DepartmentId);
                }

            }
            catch (Exception) { }
            return compID;
        }
        /// <summary>
        /// Reads the department ID from the RFID_Card_Set_Department_ID command. A null MeterData,
        /// or a missing or short entry, yields 0.
        /// </summary>
        public byte GetCommandDepartmentId()
        {
            byte _dept_Id = 0;
            try
            {
                if (virtualCard.CardModel.MeterData != null)
                {
                    var data = virtualCard.CardModel?.MeterData[MeterCommands.RFID_Card_Set_Department_ID.ToString()];
                    // The first 4 characters decode as a UInt16, and the cast keeps only the low
                    // byte, so a decoded 261 becomes 5.
                    _dept_Id = (byte)Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(data.Substring(0, 4)), 0, DefaultLittleEndian);
                }
            }
            catch (Exception) { }
            return _dept_Id;
        }
        /// <summary>
        /// Takes sewdgeSrv and clientCat from characters 166 and 168 of the tax configuration
        /// entry; the other ClientID fields stay default, and any failure returns the empty
        /// ClientID.
        /// </summary>
        public ClientID GetPriceSchduleClientId()
        {
            var clientID = new ClientID();
            try
            {
                var paymentTaxData = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Tax_Configuration.ToString()];
                clientID.sewdgeSrv = Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(166, 2))[0];
                clientID.clientCat = Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(168, 2))[0];
            }
            catch (Exception) { }
            return clientID;
        }
        /// <summary>
        /// Rebuilds a PriceSched from two command entries: the tax configuration supplies the fees
        /// and options, and the tariff configuration supplies the date, pricing flags, step limits
        /// and prices. Both lookups happen before any field is set, so a missing entry returns the
        /// zero-filled defaults, while a string that is too short returns whatever parsed before
        /// the failure.
        /// </summary>
        public PriceSched GetCommandPricing()
        {
            var _priceSched = new PriceSched() { aPrice = new UInt16[16], aStepMax = new UInt16[16], monthFees = new UInt16[2], monthStepFees = new UInt16[16] };
            try
            {
                var data = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Tariff_Configuration.ToString()];
                var paymentTaxData = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Tax_Configuration.ToString()];
                for (int i = 0; i < 16; i++)
                {
                    // Monetary fields are stored as 8-character UInt32 values at hundredfold
                    // scale. Integer division by 100 drops the remainder, so 12345 becomes 123,
                    // and the UInt16 cast then keeps only the low 16 bits.
                    _priceSched.monthStepFees[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(8 * i, 8)), 0, DefaultLittleEndian) / 100);
                }
                for (int i = 0; i < 2; i++)
                {
                    _priceSched.monthFees[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(128 + 8 * (i), 8)), 0, DefaultLittleEndian) / 100);
                }
                // Tax entry layout: monthStepFees at 0 to 127, monthFees at 128 and 136,
                // perMeterFees at 144, swgPrice at 152, then the single bytes swgPercent at 160,
                // noOfUnitsIncludedInCalc at 162 and monthFeesOptions at 164.
                _priceSched.perMeterFees = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(144, 8)), 0, DefaultLittleEndian) / 100);
                _priceSched.swgPrice = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(152, 8)), 0, DefaultLittleEndian) / 100);
                _priceSched.swgPercent = Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(160, 2))[0];
                _priceSched.noOfUnitsIncludedInCalc = Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(162, 2))[0];
                _priceSched.monthFeesOptions = Bravovio1107Utility.ToDigitsBytes(paymentTaxData.Substring(164, 2))[0];
                // Reverses the bit order of monthFeesOptions through its 8-character binary
                // string: 3 (00000011) becomes 11000000, which is 192.
                var chStrmonthFeesOptions = Convert.ToString(_priceSched.monthFeesOptions, 2).PadLeft(8, '0');
                var newStrmonthFeesOptions = "";
                for (int i = chStrmonthFeesOptions.Length - 1; i >= 0; i--)
                {
                    newStrmonthFeesOptions += chStrmonthFeesOptions[i];
                }
                _priceSched.monthFeesOptions = Convert.ToByte(newStrmonthFeesOptions, 2);
                // The date bytes are day at 6, month at 8 and year at 10, counted from 2000. An
                // invalid day or month leaves appDate at its default, and the fields after this
                // point are still parsed.
                try
                {
                    _priceSched.appDate = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(data.Substring(10, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(data.Substring(8, 2))[0],
                        Bravovio1107Utility.ToDigitsBytes(data.Substring(6, 2))[0]).ToString());
                }
                catch { }
                // The 16-bit pricing flags at characters 12 to 15 of the tariff entry get the same
                // bit reversal over 16 places, so 1 becomes 32768.
                _priceSched.pricing = Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(data.Substring(12, 4)), 0, DefaultLittleEndian);
                var chStrpricing = Convert.ToString(_priceSched.pricing, 2).PadLeft(16, '0');
                var newStrpricing = "";
                for (int i = chStrpricing.Length - 1; i >= 0; i--)
                {
                    newStrpricing += chStrpricing[i];
                }
                _priceSched.pricing = Convert.ToUInt16(newStrpricing, 2);
                for (int i = 0; i < 16; i++)
                {
                    // Tariff entry layout after the date and flags: 16 step limits at 16 to 143,
                    // stored unscaled, then 16 prices at 144 to 271, divided by 100 like the fees.
                    _priceSched.aStepMax[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(data.Substring(16 + 8 * i, 8)), 0, DefaultLittleEndian));
                }
                for (int i = 0; i < 16; i++)
                {
                    _priceSched.aPrice[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(data.Substring(16 + 128 + 8 * (i), 8)), 0, DefaultLittleEndian) / 100);
                }
            }
            catch (Exception) { }
            return _priceSched;
        }
        /// <summary>
        /// Rebuilds off-times from three command entries: hours from the friendly configuration,
        /// the holiday calendar and working-day byte from the vacation configuration, and the grace
        /// period from its own entry. A missing entry, or a vacation string shorter than 96
        /// characters, returns the defaults: WrkDays 255 and zero-filled holiday arrays.
        /// </summary>
        public OffTimes GetCommandOfftimes()
        {
            var offTimes = new OffTimes()
            { WrkDays = 0b11111111, HolidayMonth = new byte[25], HolidayDay = new byte[25] };
            try
            {
                var mdp1 = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Vacation_Configuration.ToString()];
                var mdp2 = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Friendly_Configuration.ToString()];
                var mdp3 = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Grace_Period_Hour.ToString()];
                offTimes = new OffTimes()
                {
                    WEndHr = Bravovio1107Utility.ToDigitsBytes(mdp2.Substring(2, 2))[0],
                    WStartHr = Bravovio1107Utility.ToDigitsBytes(mdp2.Substring(0, 2))[0],
                    CutOffTime = Bravovio1107Utility.ToDigitsBytes(mdp2.Substring(0, 2))[0],
                    HolidayMonth = new byte[25],
                    HolidayDay = new byte[25],
                    WrkDays = Bravovio1107Utility.ToDigitsBytes(mdp1.Substring(94, 2))[0],
                    GracePeriod = Bravovio1107Utility.ToDigitsBytes(mdp3.Substring(0, 2))[0]
                };
                // Characters 0 to 93 of the vacation entry form a calendar bitmap. It is indexed
                // by month times 31 plus day, so each month gets 31 positions whatever its length,
                // and 12 months need 372 positions.
                var holidays = Bravovio1107Utility.ToDigitsBytes(mdp1.Substring(0, 94));
                string binStr = "";
                if (holidays.Count() > 0)
                {
                    for (int i = 0; i < holidays.Count(); i++)
                    {
                        // Each byte becomes its binary digits reversed and right-padded to 8, so
                        // the string lists bits lowest first: 6 gives "011", then "01100000",
                        // which marks the second and third positions.
                        binStr += new string(Convert.ToString(holidays[i], 2).Reverse().ToArray()).PadRight(8, '0');

                    }
                    if (!string.IsNullOrEmpty(binStr))
                    {
                        int index = 0;
                        for (int mon = 0; mon < 12; mon++)
                        {
                            for (int day = 0; day < 31; day++)
                            {
                                // Set positions fill HolidayMonth and HolidayDay in calendar order
                                // as a 1-based month and day; position 33 is month 2, day 3. A
                                // 26th set bit overruns the 25-slot arrays and throws, as does a
                                // bitmap shorter than 372 bits, and the outer catch then returns
                                // the holidays stored so far with WrkDays not yet converted.
                                if (binStr[mon * 31 + day] == '1')
                                {
                                    offTimes.HolidayMonth[index] = (byte)(mon + 1);
                                    offTimes.HolidayDay[index] = (byte)(day + 1);
                                    index++;
                                }
                            }
                        }
                    }
                    // Converts the raw working-day byte with GetWorkingDays. This runs only after
                    // the calendar loop succeeds and only when the bitmap produced bytes.
                    offTimes.WrkDays = GetWorkingDays(offTimes.WrkDays);
                }

            }
            catch (Exception) { }
            return offTimes;
        }
        #endregion

        #region Putonmeter
        /// <summary>
        /// Decodes the client identity for the current MeterData: from ClientAndMeterData in the
        /// named-section branch, otherwise from the client and customer ID commands. Any failure
        /// returns an empty ClientID.
        /// </summary>
        public ClientID CreateClientId()
        {
            var _clientId = new ClientID();
            var _littleEndian = DefaultLittleEndian;
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    if(virtualCard.CardModel.MeterData.ContainsKey("IsLittleEndian"))
                    _littleEndian = bool.Parse(virtualCard.CardModel.MeterData["IsLittleEndian"]);
                    var clientAndMeterData = virtualCard.CardModel.MeterData.ContainsKey("ClientAndMeterData") ? virtualCard.CardModel.MeterData["ClientAndMeterData"] : "";
                    if (!string.IsNullOrEmpty(clientAndMeterData))
                    {
                        // Client fields follow the 20 meter characters: clientID at 20 to 27,
                        // clientActivity at 28, clientCat at 30, sewdgeSrv at 32 and noOfUnits at
                        // 34 to 37, so the section must be at least 38 characters long.
                        _clientId = new ClientID()
                        {
                            clientID = Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(20, 8)), 0, _littleEndian),
                            clientActivity = Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(28, 2))[0],
                            clientCat = Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(30, 2))[0],
                            sewdgeSrv = Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(32, 2))[0],
                            noOfUnits = Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(clientAndMeterData.Substring(34, 4)), 0, _littleEndian)
                        };
                    }
                }
                else
                {
                    // Command branch: clientID comes from the first 8 characters of the customer
                    // ID entry, and the other four fields come from offsets 0, 2, 4 and 6 of the
                    // client ID entry, always with DefaultLittleEndian.
                    var clientData = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Client_ID.ToString()];
                    var customerIDData = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Customer_ID.ToString()];
                    _clientId = new ClientID()
                    {
                        clientID = Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(customerIDData.Substring(0, 8)), 0, DefaultLittleEndian),
                        clientActivity = Bravovio1107Utility.ToDigitsBytes(clientData.Substring(0, 2))[0],
                        clientCat = Bravovio1107Utility.ToDigitsBytes(clientData.Substring(2, 2))[0],
                        sewdgeSrv = Bravovio1107Utility.ToDigitsBytes(clientData.Substring(4, 2))[0],
                        noOfUnits = Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(clientData.Substring(6, 4)), 0, DefaultLittleEndian)
                    };
                }
            }
            catch (Exception) { }
            return _clientId;
        }
        /// <summary>
        /// Decodes the price schedule. In the named-section branch it reads one "PriceSchedule"
        /// string whose first 166 characters follow the tax entry layout used by GetCommandPricing.
        /// Otherwise it returns GetCommandPricing's result directly.
        /// </summary>
        public PriceSched CreatePriceSchedule()
        {
            var _littleEndian = DefaultLittleEndian;
            var _priceSched = new PriceSched() { aPrice = new UInt16[16], aStepMax = new UInt16[16], monthFees = new UInt16[2], monthStepFees = new UInt16[16] };
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    if (virtualCard.CardModel.MeterData.ContainsKey("IsLittleEndian"))
                        _littleEndian = bool.Parse(virtualCard.CardModel.MeterData["IsLittleEndian"]);
                    // A missing or empty section leaves the zero-filled schedule; the command
                    // entries are not consulted in that case.
                    var priceScheduleData = virtualCard.CardModel.MeterData.ContainsKey("PriceSchedule") ? virtualCard.CardModel.MeterData["PriceSchedule"] : "";
                    if (!string.IsNullOrEmpty(priceScheduleData))
                    {
                        for (int i = 0; i < 16; i++)
                        {
                            _priceSched.monthStepFees[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(8 * i, 8)), 0, _littleEndian) / 100);
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            _priceSched.monthFees[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(128 + 8 * (i), 8)), 0, _littleEndian) / 100);
                        }
                        _priceSched.perMeterFees = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(144, 8)), 0, _littleEndian) / 100);
                        _priceSched.swgPrice = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(152, 8)), 0, _littleEndian) / 100);
                        _priceSched.swgPercent = Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(160, 2))[0];
                        _priceSched.noOfUnitsIncludedInCalc = Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(162, 2))[0];
                        _priceSched.monthFeesOptions = Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(164, 2))[0];
                        var chStrmonthFeesOptions = Convert.ToString(_priceSched.monthFeesOptions, 2).PadLeft(8, '0');
                        var newStrmonthFeesOptions = "";
                        for (int i = chStrmonthFeesOptions.Length - 1; i >= 0; i--)
                        {
                            newStrmonthFeesOptions += chStrmonthFeesOptions[i];
                        }
                        _priceSched.monthFeesOptions = Convert.ToByte(newStrmonthFeesOptions, 2);
                        try
                        {
                            // The application date bytes sit at 166 (day), 168 (month) and 170
                            // (year from 2000). An invalid combination leaves appDate at its
                            // default, and parsing continues with the pricing flags.
                            _priceSched.appDate = DateTime.Parse(
                                new DateTime(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(170, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(168, 2))[0],
                                         Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(166, 2))[0]).ToString()
                                         );
                        }
                        catch { }
                        // The pricing flags at 172 to 175 get the same 16-place bit reversal as in
                        // GetCommandPricing.
                        _priceSched.pricing = Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(172, 4)), 0, _littleEndian);
                        var chStrpricing = Convert.ToString((int)_priceSched.pricing, 2).PadLeft(16, '0');
                        var newStrpricing = "";
                        for (int i = chStrpricing.Length - 1; i >= 0; i--)
                        {
                            newStrpricing += chStrpricing[i];
                        }
                        _priceSched.pricing = Convert.ToUInt16(newStrpricing, 2);
                        for (int i = 0; i < 16; i++)
                        {
                            // In this section the prices come first, 16 values at 176 to 303
                            // scaled by 100, followed by unscaled step limits at 304 to 431, which
                            // is the reverse of the tariff entry's order. The section must be at
                            // least 432 characters long for every step limit to parse.
                            _priceSched.aPrice[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(176 + 8 * (i), 8)), 0, _littleEndian) / 100);
                        }
                        for (int i = 0; i < 16; i++)
                        {
                            _priceSched.aStepMax[i] = (UInt16)(Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(priceScheduleData.Substring(304 + 8 * i, 8)), 0, _littleEndian));
                        }
                    }
                }
                else
                {
                    // Command branch: the tariff and tax command entries are read instead, with
                    // DefaultLittleEndian whatever any IsLittleEndian entry holds.
                    _priceSched = GetCommandPricing();
                }
            }
            catch (Exception) { }
            return _priceSched;
        }
        /// <summary>
        /// Decodes the deduction from the "Deduction" section or from the Loan_Configuration_Set
        /// command. Both use the same layout: characters 0 to 3 are skipped, monthFees is a signed
        /// 16-character value at 4, then month at 20 and the application day, month and year at 22,
        /// 24 and 26.
        /// </summary>
        public Deductions CreateDeduction()
        {
            var _deductions = new Deductions();
            var _littleEndian = DefaultLittleEndian;
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    if (virtualCard.CardModel.MeterData.ContainsKey("IsLittleEndian"))
                        _littleEndian = bool.Parse(virtualCard.CardModel.MeterData["IsLittleEndian"]);
                    var deductionData = virtualCard.CardModel.MeterData.ContainsKey("Deduction") ? virtualCard.CardModel.MeterData["Deduction"] : "";
                    if (!string.IsNullOrEmpty(deductionData))
                    {
                        // monthFees is stored at millionfold scale, so a raw 2500000 gives 2.5.
                        // The date is built inside the initializer, so an invalid day or month
                        // discards the whole object and the empty Deductions is returned.
                        _deductions = new Deductions()
                        {
                            monthFees = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(deductionData.Substring(4, 16)), 0, _littleEndian) / 1000000d,
                            month = Bravovio1107Utility.ToDigitsBytes(deductionData.Substring(20, 2))[0],
                            appDate = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(deductionData.Substring(26, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(deductionData.Substring(24, 2))[0],
                                     Bravovio1107Utility.ToDigitsBytes(deductionData.Substring(22, 2))[0]).ToString())
                        };
                    }
                }
                else
                {
                    var mddata = virtualCard.CardModel.MeterData[MeterCommands.Loan_Configuration_Set.ToString()];
                    _deductions = new Deductions()
                    {
                        monthFees = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(mddata.Substring(4, 16)), 0, DefaultLittleEndian) / 1000000d,
                        month = Bravovio1107Utility.ToDigitsBytes(mddata.Substring(20, 2))[0],
                        appDate = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(mddata.Substring(26, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(mddata.Substring(24, 2))[0],
                                                                        Bravovio1107Utility.ToDigitsBytes(mddata.Substring(22, 2))[0]).ToString())
                    };
                }
            }
            catch (Exception) { }
            return _deductions;
        }
        /// <summary>
        /// Decodes off-times from the "OffTimes" section, or outside the named-section case from
        /// the three command entries through GetCommandOfftimes. No IsLittleEndian lookup is made,
        /// since every field is read as a single byte.
        /// </summary>
        public OffTimes CreateOfftimes()
        {
            var offTimes = new OffTimes()
            { WrkDays = 0b11111111, HolidayMonth = new byte[25], HolidayDay = new byte[25] };
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    var offTimesData = virtualCard.CardModel.MeterData.ContainsKey("OffTimes") ? virtualCard.CardModel.MeterData["OffTimes"] : "";
                    if (!string.IsNullOrEmpty(offTimesData))
                    {
                        // Section layout: start hour at 0, end hour at 2, cut-off time at 4, a
                        // 94-character holiday bitmap at 6 to 99, the working-day byte at 100 and
                        // the grace period at 102. The string needs 104 characters, or the
                        // defaults are returned.
                        offTimes = new OffTimes()
                        {
                            WStartHr = Bravovio1107Utility.ToDigitsBytes(offTimesData.Substring(0, 2))[0],
                            WEndHr = Bravovio1107Utility.ToDigitsBytes(offTimesData.Substring(2, 2))[0],
                            CutOffTime = Bravovio1107Utility.ToDigitsBytes(offTimesData.Substring(4, 2))[0],
                            HolidayMonth = new byte[25],
                            HolidayDay = new byte[25],
                            WrkDays = Bravovio1107Utility.ToDigitsBytes(offTimesData.Substring(100, 2))[0],
                            GracePeriod = Bravovio1107Utility.ToDigitsBytes(offTimesData.Substring(102, 2))[0]
                        };
                        // The bitmap is decoded as in GetCommandOfftimes: lowest bit first,
                        // position month times 31 plus day, and at most 25 holidays before the
                        // arrays overflow into the catch.
                        var holidays = Bravovio1107Utility.ToDigitsBytes(offTimesData.Substring(6, 94));
                        string binStr = "";
                        if (holidays.Count() > 0)
                        {
                            for (int i = 0; i < holidays.Count(); i++)
                            {
                                binStr += new string(Convert.ToString(holidays[i], 2).Reverse().ToArray()).PadRight(8, '0');

                            }
                            if (!string.IsNullOrEmpty(binStr))
                            {
                                int index = 0;
                                for (int mon = 0; mon < 12; mon++)
                                {
                                    for (int day = 0; day < 31; day++)
                                    {
                                        if (binStr[mon * 31 + day] == '1')
                                        {
                                            offTimes.HolidayMonth[index] = (byte)(mon + 1);
                                            offTimes.HolidayDay[index] = (byte)(day + 1);
                                            index++;
                                        }
                                    }
                                }
                            }
                            offTimes.WrkDays = GetWorkingDays(offTimes.WrkDays);
                        }
                    }
                }
                else
                {
                    offTimes = GetCommandOfftimes();
                }
            }
            catch (Exception) { }
            return offTimes;
        }
        /// <summary>
        /// Turns the stored working-day byte into an inverted, reordered mask. Reading the 8-digit
        /// binary string left to right, the result takes the inverse of input bit 6, then the
        /// inverses of bits 0 through 5, then a 0, and input bit 7 is ignored. So 0 gives 11111110
        /// (254), 255 gives 0, and 1 gives 10111110 (190).
        /// </summary>
        public static byte GetWorkingDays(byte wrkdays)
        {

            try
            {
                var chStr = Convert.ToString(wrkdays, 2).PadLeft(8, '0');
                var newStr = "";
                // chStr[1] is input bit 6 because the padded string lists the most significant bit
                // first.
                newStr += chStr[1] == '0' ? "1" : "0";
                // Walks from chStr[7] (bit 0) down to chStr[2] (bit 5), inverting each digit into
                // result bits 6 through 1.
                for (int i = 7; i >= 2; i--)
                {
                    newStr += chStr[i] == '0' ? "1" : "0";
                }
                newStr += '0';
                return Convert.ToByte(newStr, 2);
            }
            catch { }
            return 0;
        }
        /// <summary>
        /// Decodes the last charge. The "CreditInfo" section or the Charge_Money command supplies
        /// chargeNo at 0 to 7 and chargeAmount at 10 to 25, skipping characters 8 and 9; the
        /// warning limit comes from character 26 of the section or from the start of the low-credit
        /// command.
        /// </summary>
        public ThisCreditInfo CreateCreditInfo()
        {
            var _creditInfo = new ThisCreditInfo();
            var _littleEndian = DefaultLittleEndian;
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    if (virtualCard.CardModel.MeterData.ContainsKey("IsLittleEndian"))
                        _littleEndian = bool.Parse(virtualCard.CardModel.MeterData["IsLittleEndian"]);
                    var creditInfoData = virtualCard.CardModel.MeterData.ContainsKey("CreditInfo") ? virtualCard.CardModel.MeterData["CreditInfo"] : "";
                    if (!string.IsNullOrEmpty(creditInfoData))
                    {
                        // chargeAmount is a signed value at millionfold scale, so a raw 75000000
                        // becomes 75.
                        _creditInfo = new ThisCreditInfo()
                        {
                            chargeNo = Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(creditInfoData.Substring(0, 8)), 0, _littleEndian),
                            chargeAmount = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(creditInfoData.Substring(10, 16)), 0, _littleEndian) / 1000000d,
                            cutOffWarnLmt = Bravovio1107Utility.ToDigitsBytes(creditInfoData.Substring(26, 2))[0]
                        };
                    }
                }
                else
                {
                    var chargeData = virtualCard.CardModel.MeterData[MeterCommands.Charge_Money.ToString()];
                    var cutOffData = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Low_Credit_Percentage.ToString()];
                    _creditInfo = new ThisCreditInfo()
                    {
                        chargeNo = Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(chargeData.Substring(0, 8)), 0, DefaultLittleEndian),
                        chargeAmount = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(chargeData.Substring(10, 16)), 0, DefaultLittleEndian) / 1000000d,
                        cutOffWarnLmt = Bravovio1107Utility.ToDigitsBytes(cutOffData.Substring(0, 2))[0]
                    };
                }
            }
            catch (Exception) { }
            return _creditInfo;
        }
        /// <summary>
        /// Decodes the balance section. Only the named-section branch fills the balance itself; the
        /// command branch sets just the overdraft limit through the out parameter and returns the
        /// zeroed balance.
        /// </summary>
        public CreditBalance CreateCreditBalance(out double MaxOverdraft)
        {
            var _littleEndian = DefaultLittleEndian;
            var _creditBalance = new CreditBalance()
            {
                remainCredit = 0,
                overDraftCredit = 0,
                consumedCredit = 0,
                usedMonthly = new double[12],
                appDate = new DateTime()
            };
            // C# requires the out parameter to be assigned on every path, including the exception
            // path, so it starts at 0 before anything can throw.
            MaxOverdraft = 0.0;
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    if (virtualCard.CardModel.MeterData.ContainsKey("IsLittleEndian"))
                        _littleEndian = bool.Parse(virtualCard.CardModel.MeterData["IsLittleEndian"]);
                    var cbdata = virtualCard.CardModel.MeterData.ContainsKey("CreditBalance") ? virtualCard.CardModel.MeterData["CreditBalance"] : "";
                    if (!string.IsNullOrEmpty(cbdata))
                    {
                        // The overdraft limit at 16 to 31 is parsed first, so it survives if later
                        // fields fail. Characters 32 to 47 are not read.
                        MaxOverdraft = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(16, 16)), 0, _littleEndian) / 1000000d;
                        var rcredit = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(0, 16)), 0, _littleEndian) / 1000000d;
                        try
                        {
                            // The signed remaining credit is split by sign: 40.5 gives
                            // remainCredit 40.5 and overDraftCredit 0, while -12.5 gives
                            // remainCredit 0 and overDraftCredit 12.5. If consumedCredit at 48 to
                            // 63 fails, the inner catch keeps the zeroed balance and the monthly
                            // loop still runs.
                            _creditBalance = new CreditBalance()
                            {
                                remainCredit = rcredit < 0 ? 0 : rcredit,
                                overDraftCredit = rcredit < 0 ? rcredit * -1 : 0,
                                consumedCredit = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(48, 16)), 0, _littleEndian) / 1000000d,
                                usedMonthly = new double[12],
                            };

                        }
                        catch { }
                        for (int i = 0; i < 12; i++)
                        {
                            // Twelve monthly usage values follow at 64 to 255, 16 characters each,
                            // at millionfold scale.
                            _creditBalance.usedMonthly[i] = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(64 + 16 * i, 16)), 0, _littleEndian) / 1000000d;
                        }
                        // cumlativeCharge sits at 256, and the date at 272 (day), 274 (month) and
                        // 276 (year from 2000). An invalid date throws into the outer catch, which
                        // keeps the fields already set.
                        _creditBalance.cumlativeCharge = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(256, 16)), 0, _littleEndian) / 1000000d;
                        _creditBalance.appDate = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(276, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(274, 2))[0],
                                                                                                Bravovio1107Utility.ToDigitsBytes(cbdata.Substring(272, 2))[0]).ToString());
                    }
                }
                else
                {
                    // Command branch: only the overdraft limit is read, from the first 16
                    // characters of RFID_Card_Set_OverDraft.
                    var maxoddata = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_OverDraft.ToString()];
                    MaxOverdraft = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(maxoddata.Substring(0, 16)), 0, DefaultLittleEndian) / 1000000d;
                }
            }
            catch (Exception) { }
            return _creditBalance;


        }
        /// <summary>
        /// Decodes meter readings from the "ReadingQuantity" section. There is no command branch,
        /// so cards outside the named-section case, or without this section, get zero readings.
        /// </summary>
        public ReadingsQty CreateReadingsQty()
        {
            var _littleEndian = DefaultLittleEndian;
            var _readingsQty = new ReadingsQty()
            {
                quantityTotalNeg = 0,
                monthConusmption = new double[12],
                reading = 0
            };
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    if (virtualCard.CardModel.MeterData.ContainsKey("IsLittleEndian"))
                        _littleEndian = bool.Parse(virtualCard.CardModel.MeterData["IsLittleEndian"]);
                    var readingQtyData = virtualCard.CardModel.MeterData.ContainsKey("ReadingQuantity") ? virtualCard.CardModel.MeterData["ReadingQuantity"] : "";
                    if (!string.IsNullOrEmpty(readingQtyData))
                    {
                        _readingsQty = new ReadingsQty()
                        {
                            reading = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(readingQtyData.Substring(0, 16)), 0, _littleEndian) / 1000d,
                            monthConusmption = new double[12],
                        };
                        // Monthly consumption sits at 16 to 207, 16 characters per month. A short
                        // string stops the loop here, but quantityTotalNeg is still attempted.
                        try
                        {
                            for (int i = 0; i < 12; i++)
                            {
                                _readingsQty.monthConusmption[i] = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(readingQtyData.Substring(16 + 16 * i, 16)), 0, _littleEndian) / 1000d;
                            }
                        }
                        catch { }
                        // quantityTotalNeg sits at 208 to 223. If it fails, the outer catch
                        // returns the reading and any months already parsed.
                        _readingsQty.quantityTotalNeg = Converter.ToInt64(Bravovio1107Utility.ToDigitsBytes(readingQtyData.Substring(208, 16)), 0, _littleEndian) / 1000d;
                    }
                }
            }
            catch (Exception) { }
            return _readingsQty;
        }
        /// <summary>
        /// Decodes the malfunction state from the "MState" section. Five 12-character groups at 0,
        /// 12, 24, 36 and 48 each give a count and a timestamp, character 60 holds the error byte,
        /// and four 10-character timestamps follow from 62. Without the section, the five default
        /// MalFun entries and five empty dates are returned.
        /// </summary>
        public MState CreateMState()
        {
            var _mState = new MState() { meterState = new[] { new MalFun(), new MalFun(), new MalFun(), new MalFun(), new MalFun() }, MeterErrors = 0, MeterStateDates = new DateTime[5] };
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    var muStrData = virtualCard.CardModel.MeterData.ContainsKey("MState") ? virtualCard.CardModel.MeterData["MState"] : "";
                    if (!string.IsNullOrEmpty(muStrData))
                    {
                        var _MalFun = new MalFun[5];
                        try
                        {
                            // Within a group at base b: count at b, minute at b+2, hour at b+4,
                            // day at b+6, month at b+8 and year from 2000 at b+10. Only the day
                            // and month of the timestamp are kept in MalFun.
                            var _count = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(0, 2))[0];
                            var _muDate = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(6, 2))[0] == 0 ? default(DateTime?) :
                                 new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(10, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(8, 2))[0],
                                 Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(6, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(4, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(2, 2))[0], 0);
                            // A day byte of 0 makes _muDate null, and .Value then throws, so the
                            // slot keeps its array default whatever the count. Each group has its
                            // own try, so one bad group does not stop the others.
                            _MalFun[(int)MStateType.TAMPERS] = new MalFun() { malFunCount = _count, day = (byte)_muDate.Value.Day, month = (byte)_muDate.Value.Month };
                        }
                        catch (Exception) { }
                        try
                        {
                            var _count = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(12, 2))[0];
                            var _muDate = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(18, 2))[0] == 0 ? default(DateTime?) :
                                 new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(22, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(20, 2))[0],
                                 Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(18, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(16, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(14, 2))[0], 0);
                            _MalFun[(int)MStateType.STRONGKEY] = new MalFun() { malFunCount = _count, day = (byte)_muDate.Value.Day, month = (byte)_muDate.Value.Month };
                        }
                        catch (Exception) { }
                        try
                        {
                            var _count = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(24, 2))[0];
                            var _muDate = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(30, 2))[0] == 0 ? default(DateTime?) :
                                 new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(34, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(32, 2))[0],
                                 Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(30, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(28, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(26, 2))[0], 0);
                            _MalFun[(int)MStateType.FRIENDLYKEY] = new MalFun() { malFunCount = _count, day = (byte)_muDate.Value.Day, month = (byte)_muDate.Value.Month };
                        }
                        catch (Exception) { }
                        try
                        {
                            var _count = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(36, 2))[0];
                            var _muDate = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(42, 2))[0] == 0 ? default(DateTime?) :
                                 new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(46, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(44, 2))[0],
                                 Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(42, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(40, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(38, 2))[0], 0);
                            _MalFun[(int)MStateType.INTERNAL_ERROR] = new MalFun() { malFunCount = _count, day = (byte)_muDate.Value.Day, month = (byte)_muDate.Value.Month };
                        }
                        catch (Exception) { }
                        try
                        {
                            var _count = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(48, 2))[0];
                            var _muDate = Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(54, 2))[0] == 0 ? default(DateTime?) :
                                 new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(58, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(56, 2))[0],
                                 Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(54, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(52, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(50, 2))[0], 0);
                            _MalFun[(int)MStateType.LEAKAGE_ALAMR] = new MalFun() { malFunCount = _count, day = (byte)_muDate.Value.Day, month = (byte)_muDate.Value.Month };
                        }
                        catch (Exception) { }
                        try
                        {
                            // The error byte at 60 goes through CommonOperations.Reverse before it
                            // is stored.
                            _mState.MeterErrors = CommonOperations.Reverse(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(60, 2))[0]);
                            // The five default dates are replaced by four, taken from 10-character
                            // groups at 62, 72, 82 and 92 in minute, hour, day, month, year order.
                            // Each date has its own try and stays default if invalid.
                            _mState.MeterStateDates = new DateTime[4];
                            try { _mState.MeterStateDates[0] = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(70, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(68, 2))[0],
                                         Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(66, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(64, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(62, 2))[0], 0).ToString()); } catch (Exception) { }
                            try { _mState.MeterStateDates[1] = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(80, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(78, 2))[0],
                                  Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(76, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(74, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(72, 2))[0], 0).ToString()); } catch (Exception) { }
                            try { _mState.MeterStateDates[2] = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(90, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(88, 2))[0],
                                  Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(86, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(84, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(82, 2))[0], 0).ToString()); } catch (Exception) { }
                            try { _mState.MeterStateDates[3] = DateTime.Parse(new DateTime(Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(100, 2))[0] + 2000, Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(98, 2))[0],
                                  Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(96, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(94, 2))[0], Bravovio1107Utility.ToDigitsBytes(muStrData.Substring(92, 2))[0], 0).ToString()); } catch (Exception) { }
                        }
                        catch (Exception) { }
                        // Assigned only after every group has been tried, replacing the five
                        // default entries with the parsed array.
                        _mState.meterState = _MalFun;
                    }
                }
            }
            catch (Exception) { }
            return _mState;
        }
        /// <summary>
        /// Drops the return-action byte from each record and keeps only the meter identities, in
        /// record order.
        /// </summary>
        public List<MeterID> CreatePutOnMetersList()
        {
            return CreatePutOnMetersListwithActions().Select(s => s.aMeterID).ToList();
        }
        /// <summary>
        /// Parses the meters a card was put on from the "MetersData" section. Records are 22
        /// characters: meterID at 0, meterDim at 8, meterOrigin at 10, meterMan at 14, chargeMode
        /// at 18 and the return-action byte at 20, all read with DefaultLittleEndian. Outside the
        /// named-section case the list is empty.
        /// </summary>
        public List<MeterDataModel> CreatePutOnMetersListwithActions()
        {
            var _metersList = new List<MeterDataModel>();
            var _metersCount = (virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    var _metersData = virtualCard.CardModel.MeterData.ContainsKey("MetersData") ? virtualCard.CardModel.MeterData["MetersData"] : "";
                    if (!string.IsNullOrEmpty(_metersData))
                    {
                        // The loop stops after this many records, the smaller of TimeEffective and
                        // MeterCount, even if the string holds more.
                        var totalMeters = (UInt16)(_metersCount < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount);
                        // Record starts step by 22: with a 66-character string and a limit of 2,
                        // the records at 0 and 22 are read and the one at 44 is ignored. A
                        // trailing partial record makes Substring throw, and the catch returns the
                        // records already added.
                        for (int i = 0; i < _metersData.Length; i = i + 22)
                        {
                            if (totalMeters <= 0)
                                break;
                            _metersList.Add(new MeterDataModel
                            {
                                aMeterID = new MeterID()
                                {
                                    meterID = Converter.ToUInt32(Bravovio1107Utility.ToDigitsBytes(_metersData.Substring(i, 8)), 0, DefaultLittleEndian),
                                    meterDim = Bravovio1107Utility.ToDigitsBytes(_metersData.Substring(i + 8, 2))[0],
                                    meterOrigin = Converter.ToUInt16(Bravovio1107Utility.ToDigitsBytes(_metersData.Substring(i + 10, 4)), 0, DefaultLittleEndian),
                                    meterMan = Bravovio1107Utility.ToDigitsBytes(_metersData.Substring(i + 14, 4)).Select(s => (Char)s).ToArray(),
                                    chargeMode = Bravovio1107Utility.ToDigitsBytes(_metersData.Substring(i + 18, 2))[0]
                                },
                                returnMeterAction = Bravovio1107Utility.ToDigitsBytes(_metersData.Substring(i + 20, 2))[0]
                            });
                            totalMeters--;
                        }
                    }
                }
            }
            catch (Exception) { }
            return _metersList;
        }
        #endregion
    }
}
