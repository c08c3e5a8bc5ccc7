using System;
using System.Collections.Generic;
using System.Linq;
using Template1.Enums;
using Template1.BRAVOVIO;
using System.Configuration;
using Template1.Water;
using Template1.Common;
using Template1.Water.CardModels;
using Template1.BRAVOVIO.Models;

namespace Template1.Models
{
    public class RFID_WaterGas : RFIDCard_1107
    {
        public RFID_WaterGas(MeterModelCode meterType, int firmwareVersion = 0x0109, CardSize cardSize = CardSize.Card32K, PaymentIntegrator paymentIntegrator = null)
            : base(meterType, firmwareVersion, cardSize, paymentIntegrator)
        {
            // Multi-byte values on these cards are handled as big-endian. The Converter calls
            // below also pass true for their endian flag.
            isLittleEndian = false;
            FirmwareVersion = firmwareVersion;
            MeterType = meterType;
            CardSize = cardSize;
            // Without an integrator, the fixed write integrator with a 32K layout is used, and the
            // cardSize argument is ignored.
            if (paymentIntegrator != null)
            {
                SetPaymentIntegrator(paymentIntegrator, "FFFFFFFFFFFF", cardSize);
            }
            else
            {
                SetPaymentIntegrator(PaymentIntegrator.WATER_GAS_WRITE, "FFFFFFFFFFFF", CardSize.Card32K);
            }
        }

        #region Override Functions

        /// <summary>
        /// This Function will Prepare Virtual Card Using Cardbuffer, and tells whether the card
        /// buffer was read into the virtual card.
        /// </summary>
        /// <param name="bufferData"></param>
        public bool PrepareVirtualCard(List<KeyValuePair<string, byte[]>> bufferData, bool isVendingCorrection = false)
        {
            // First() throws when there is no "CardBuffer" entry, and the exception is passed on
            // to the caller.
            byte[] cardBuffer = bufferData.Where(kvp => kvp.Key == "CardBuffer").First().Value;
            // The token string passed below is the hex form of the buffer, two characters per
            // byte, so its length is twice the byte count.
            PaymentIntegrator paymentIntegrator = new PaymentIntegrator(cardBuffer.Length * 2, GetTotalBufferSector(cardBuffer.Length), cardBuffer.Length, false, false);
            bool isSuccessful = virtualCard.GetVirtualCardFromToken(paymentIntegrator, cardBuffer.ToHexString(), false);
            return isSuccessful;
        }

        /// <summary>
        /// Converts a byte length into a sector count. Lengths are first rounded up to 16-byte
        /// blocks; the first 32 sectors hold 4 blocks each and any sectors past that are counted as
        /// 16-block sectors.
        /// </summary>
        public static int GetTotalBufferSector(int length)
        {
            // Integer division drops a partial block, so the next check adds one block back for
            // any remainder. Example: a length of 33 gives 2 full blocks plus 1 partial, which is
            // 3 blocks.
            int totalBlocks = length / 16;
            if (length > (totalBlocks * 16))
            {
                totalBlocks += 1;
            }

            int totalSector = totalBlocks / 4;
            // Past 32 small sectors (128 blocks), the extra sectors are counted at 4 small-sector
            // units per large sector. Example: 160 blocks gives 40 small units, which becomes 32 +
            // (8 / 4) = 34 sectors.
            if (totalSector > 32)
            {
                totalSector = 32 + ((totalSector - 32) / 4);
                // This compares 128 blocks plus 16 per large sector against the block total, so
                // that a partly filled large sector still counts as one more.
                if ((128 + (totalSector - 32) * 16) < totalBlocks)
                {
                    totalSector += 1;
                }
            }
            else
            {
                // Example for the small range: 9 blocks gives 9 / 4 = 2 sectors, and because 2 * 4
                // < 9 the count becomes 3.
                if ((totalSector) * 4 < totalBlocks)
                {
                    totalSector += 1;
                }
            }
            return totalSector;
        }

        #endregion Override Functions

        #region Read Card Functions

        /// <summary>
        /// This function will Prepare Card Information Object.
        /// </summary>
        /// <returns></returns>
        public CardID ReadCardInfo()
        {
            return GetCardID();
        }

        /// <summary>
        /// This Function will Prepare CustomerCard Data.
        /// </summary>
        /// <returns></returns>
        public CustomerCardData ReadCustomerCard()
        {
            try
            {
                // CreateCreditBalance hands back the overdraft limit through an out parameter. It
                // must run inside this initializer before MaxOverDraft is assigned, so that the
                // value is already set when it is read.
                double maxOverdraftValue = 0;
                CustomerCardData resultObject = new CustomerCardData()
                {
                    cardIdObject = GetCardID(),
                    clientIdObject = CreateClientId(),
                    meterIdObject = CreateMeterID(),
                    meterAction = virtualCard.CardModel.Identifiers.MeterActions,
                    priceScedule = CreatePriceSchedule(),
                    deductions = CreateDeduction(),
                    offtimes = CreateOfftimes(),
                    creditInfo = CreateCreditInfo(),
                    creditBalance = CreateCreditBalance(out maxOverdraftValue),
                    meterStateObj = CreateMState(),
                    readingQuantity = CreateReadingsQty(),
                    MaxOverDraft = maxOverdraftValue,
                    StatusCode = StatusCode.Success
                };
                return resultObject;
            }
            catch(Exception ex)
            {
                // Any failure while building the record gives back an empty record marked
                // ParseFailed, not a partial one.
                return new CustomerCardData { StatusCode = StatusCode.ParseFailed };
            }
            
        }

        public ConfigurationCardData ReadConfigurationCard()
        {
            try
            {
                // When TimeEffective is smaller than MeterCount, the difference is negative and
                // TimeEffective is reported as the meter count. Otherwise MeterCount is used.
                // Example: TimeEffective 3 and MeterCount 5 gives 3.
                int timeEffective = virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount;
                ConfigurationCardData resultObject = new ConfigurationCardData()
                {
                    cardIdObject = GetCardID(),
                    configurationDate = virtualCard.CardModel.Identifiers.configurationDate.HasValue ? DateTime.Parse(virtualCard.CardModel.Identifiers.configurationDate.Value.ToString()) : new DateTime(),
                    meterExtObject = CreateMultiMeterExt(),
                    metersCount = timeEffective < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount,
                    metersList = CreatePutOnMetersList(),
                    meterAction = virtualCard.CardModel.Identifiers.MeterActions,
                    StatusCode = StatusCode.Success
                };
                return resultObject;
            }
            catch (Exception ex)
            {
                return new ConfigurationCardData { StatusCode = StatusCode.ParseFailed };
            }

        }

        public MaintenanceCardData ReadMaintenanceCard()
        {
            try
            {
                int timeEffective = virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount;
                MaintenanceCardData resultObject = new MaintenanceCardData()
                {
                    cardIdObject = GetCardID(),
                    clientCatagory = GetCommandCatagory(),
                    configurationDate = virtualCard.CardModel.Identifiers.configurationDate.HasValue ? DateTime.Parse(virtualCard.CardModel.Identifiers.configurationDate.Value.ToString()) : new DateTime(),
                    meterExtObject = CreateMultiMeterExt(),
                    metersCount = timeEffective < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount,
                    metersList = CreatePutOnMetersList(),
                    meterAction = virtualCard.CardModel.Identifiers.MeterActions,
                    priceScedule = GetCommandPricing(),
                    offtimes = GetCommandOfftimes(),
                    ClientID = GetPriceSchduleClientId(),
                    StatusCode = StatusCode.Success
                };
                return resultObject;
            }
            catch (Exception ex)
            {
                return new MaintenanceCardData { StatusCode = StatusCode.ParseFailed };
            }

        }

        public RetrievalCardModel ReadRetrievalCard()
        {
            try
            {
                int timeEffective = virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount;
                RetrievalCardModel resultObject = new RetrievalCardModel()
                {
                    CardIdObject = GetCardID(),                    
                    MeterExtObject = CreateMultiMeterExt(),
                    ReqDataAction = virtualCard.CardModel.Identifiers.MeterActions,
                    MeterCount = timeEffective < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount,
                    MeterData = CreateMeterDataList(),
                    StatusCode = StatusCode.Success
                };
                return resultObject;
            }
            catch (Exception ex)
            {
                return new RetrievalCardModel { StatusCode = StatusCode.ParseFailed };
            }

        }

        /// <summary>
        /// To prepare meter Data of meters
        /// </summary>
        /// <returns></returns>
        public MeterData[] CreateMeterDataList()
        {
            // The same min-style meter count is used here. It sets both the array size and the
            // number of RetrievalData entries that are read.
            int timeEffective = virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount;
            ushort metersCount = timeEffective < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount;
            MeterData[] data = new MeterData[metersCount];
            for (int i = 0; i < metersCount; i++)
            {
                // All the Create* helpers read from CardModel.MeterData, so each retrieval entry
                // is swapped in as the current meter data before those helpers are called.
                virtualCard.CardModel.MeterData = virtualCard.CardModel.RetrievalData[i];
                byte actions = virtualCard.CardModel.Identifiers.MeterActions;
                data[i].aMeterID = CreateMeterID();
                // The number of returned items equals the count of set bits in the actions byte.
                // Example: 0x05 is binary 101, so 2 items are returned.
                data[i].returnedMeterDataCount = (byte)Convert.ToString(actions, 2).ToCharArray().Count(c => c == '1');
                data[i].returnedMeterData = new MeterMap[data[i].returnedMeterDataCount];
                // Items are packed in bit order from 0 to 7, with no gaps. The index only advances
                // for bits that are set, so the slot order follows the bit order and not the enum
                // value.
                int index = 0;
                if (CommonOperations.GetBitValue(actions, 0) == 1)
                {
                    PriceSched priceSchedule = CreatePriceSchedule();
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.PricingSchedule;
                    data[i].returnedMeterData[index].dataValue = priceSchedule;
                    index++;
                }
                if (CommonOperations.GetBitValue(actions, 1) == 1)
                {
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.Loan;
                    data[i].returnedMeterData[index].dataValue = CreateDeduction();
                    index++;
                }
                if (CommonOperations.GetBitValue(actions, 2) == 1)
                {
                    OffTimes offtimes = CreateOfftimes();
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.ExceptionalPeriod;
                    data[i].returnedMeterData[index].dataValue = offtimes;
                    index++;
                }
                if (CommonOperations.GetBitValue(actions, 3) == 1)
                {
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.ClientIDInfo;
                    data[i].returnedMeterData[index].dataValue = CreateClientId();
                    index++;
                }
                if (CommonOperations.GetBitValue(actions, 4) == 1)
                {
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.ThisCreditData;
                    data[i].returnedMeterData[index].dataValue = CreateCreditInfo();
                    index++;
                }
                if (CommonOperations.GetBitValue(actions, 5) == 1)
                {
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.QuantityData;
                    data[i].returnedMeterData[index].dataValue = CreateReadingsQty();
                    index++;
                }
                if (CommonOperations.GetBitValue(actions, 6) == 1)
                {
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.BalanceInfo;
                    double maxOverdraft;
                    data[i].returnedMeterData[index].dataValue = CreateCreditBalance(out maxOverdraft);
                    index++;
                }
                if (CommonOperations.GetBitValue(actions, 7) == 1)
                {
                    data[i].returnedMeterData[index].dataName = (byte)ReturnedDataName.MeterState;
                    data[i].returnedMeterData[index].dataValue = CreateMState();
                    index++;
                }
            }
            return data;
        }

        /// <summary>
        /// To Prepare Meter Info Object
        /// </summary>
        /// <returns></returns>
        public MeterID CreateMeterID()
        {
            MeterID result = new MeterID();
            try
            {
                // This condition is true when the card was put on a meter, when the meter was
                // generated, or when it holds any meters. In those cases the decoded
                // "ClientAndMeterData" record is used. Otherwise each value is read from its own
                // command buffer.
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string clientMeterDatas = virtualCard.CardModel.MeterData.ContainsKey("ClientAndMeterData") ? virtualCard.CardModel.MeterData["ClientAndMeterData"] : "";
                    if (!String.IsNullOrEmpty(clientMeterDatas))
                    {
                        result = new MeterID()
                        {
                            meterID = Converter.ToUInt32(clientMeterDatas.Substring(0, 8).ToDigitsBytes(), 0, true),
                            meterDim = clientMeterDatas.Substring(8, 2).ToDigitsBytes()[0],
                            meterOrigin = Converter.ToUInt16(clientMeterDatas.Substring(10, 4).ToDigitsBytes(), 0, true),
                            meterMan = clientMeterDatas.Substring(14, 4).ToDigitsBytes().Select(s => (char)s).ToArray(),
                            chargeMode = clientMeterDatas.Substring(18, 2).ToDigitsBytes()[0]
                        };
                    }
                }
                else
                {
                    // Indexing the dictionary directly throws when a key is missing. The catch
                    // below then returns a default MeterID.
                    string meterRFIDInfo = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Meter_ID.ToString()];
                    string meterSerialNumberInfo = virtualCard.CardModel.MeterData[MeterCommands.SetMeterSerialNumber.ToString()];
                    result = new MeterID()
                    {
                        meterID = Converter.ToUInt32((meterSerialNumberInfo).Substring(0, 8).ToDigitsBytes(), 0, true),
                        meterDim = (meterRFIDInfo).Substring(0, 2).ToDigitsBytes()[0],
                        meterOrigin = Converter.ToUInt16((meterRFIDInfo).Substring(2, 4).ToDigitsBytes(), 0, true),
                        meterMan = (meterRFIDInfo).Substring(6, 4).ToDigitsBytes().Select(s => (char)s).ToArray(),
                        chargeMode = (meterRFIDInfo).Substring(10, 2).ToDigitsBytes()[0]
                    };
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public MultiMeterExt CreateMultiMeterExt()
        {
            int timeEffective = virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount;
            MultiMeterExt result = new MultiMeterExt();
            try
            {
                // A negative remainder is clamped to 0, so the cast to ushort cannot wrap.
                result.timesEffective = (ushort)(timeEffective < 0 ? 0 : virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount);
                result.startConusmerID = virtualCard.CardModel.AuthenticationData.StartCustomerId;
                result.endConusmerID = virtualCard.CardModel.AuthenticationData.EndCustomerId;
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        /// <summary>
        /// To prepare card Command data
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public string GetCommandBuffer(MeterCommands command)
        {
            string commandBuffer = "";
            try
            {
                // A missing command key leads to an empty string, not an exception.
                commandBuffer = virtualCard.CardModel.MeterData[command.ToString()];
            }
            catch (Exception ex)
            {

            }
            return commandBuffer;
        }

        public byte GetCommandCatagory()
        {
            byte categoryValue = 0;
            try
            {
                string setDepIDBuffer = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Catagory_Type.ToString()];
                // Only the first byte of the category buffer is used.
                categoryValue = setDepIDBuffer.Substring(0,2).ToDigitsBytes()[0];
            }
            catch (Exception ex)
            {

            }
            return categoryValue;
        }


        /// <summary>
        /// To prepare Card Information
        /// </summary>
        /// <returns></returns>
        CardID GetCardID()
        {
            CardID resultObject = new CardID();            
            DateTime? expiryDate = virtualCard.CardModel.AuthenticationData.ExpirationDate;
            try
            {
                resultObject.CardFun = virtualCard.CardModel.Identifiers.CardFun;
                resultObject.CardNo = virtualCard.CardModel.Identifiers.CardNo;
                resultObject.CompID = GetCompanyId();
                resultObject.IssueDate = virtualCard.CardModel.Identifiers.IssueDate.HasValue ? DateTime.Parse(virtualCard.CardModel.Identifiers.IssueDate.ToString()) : new DateTime();
                resultObject.LastTransDate = virtualCard.CardModel.AuthenticationData.LastTransactionDate.HasValue ? DateTime.Parse(virtualCard.CardModel.AuthenticationData.LastTransactionDate.ToString()) : new DateTime();
                resultObject.Min = virtualCard.CardModel.Identifiers.Min;
                // A card that has a number and an expiry date before today reports mode 5. If
                // ExpirationDate is null, .Value throws here, and the mode keeps its default.
                resultObject.mode = resultObject.CardNo != 0 && (expiryDate.Value.Date < DateTime.Now.Date) ? (byte)5 : virtualCard.CardModel.Identifiers.mode;//From Card Number and date
            }
            catch (Exception ex)
            {

            }
            return resultObject;
        }

        public byte GetCompanyId()
        {
            byte companyId = 0;
            try
            {
                // The department id comes from the command buffer only when action bit 0 is set
                // and CardFun is 1. Otherwise it comes from the authentication data.
                if (CommonOperations.GetBitValue(virtualCard.CardModel.Identifiers.MeterActions, 0) == 1 && virtualCard.CardModel.Identifiers.CardFun == 1)
                {
                    companyId = GetCommandDepartmentId();
                }
                else
                {
                    companyId = Convert.ToByte(virtualCard.CardModel.AuthenticationData.DepartmentId);
                }
            }
            catch (Exception ex)
            {

            }
            return companyId;
        }

        public byte GetCommandDepartmentId()
        {
            byte departmentId = 0;
            try
            {
                string setDepIDBuffer = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Department_ID.ToString()];
                // The department id is the second byte of the buffer, at characters 2 to 4.
                departmentId = setDepIDBuffer.Substring(2, 2).ToDigitsBytes()[0];
            }
            catch (Exception ex)
            {

            }
            return departmentId;
        }


        public ClientID GetPriceSchduleClientId()
        {
            ClientID result = new ClientID();           
            try
            {
                string payBuffer = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Tax_Configuration.ToString()];
                // These are bytes 83 and 84 of the tax buffer, at characters 166 to 170. They come
                // right after the month-fee options byte.
                result.sewdgeSrv = payBuffer.Substring(166, 2).ToDigitsBytes()[0];
                result.clientCat = payBuffer.Substring(168, 2).ToDigitsBytes()[0];
            }
            catch(Exception ex)
            {

            }
            return result;
        }

        /// <summary>
        /// to prepare card's price schedule
        /// </summary>
        /// <returns></returns>
        public PriceSched GetCommandPricing()
        {
            PriceSched result = new PriceSched()
            {
                aPrice = new ushort[16],
                aStepMax = new ushort[16],
                monthFees = new ushort[2],
                monthStepFees = new ushort[16]
            };
            try
            {
                string sppBuffer = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Tariff_Configuration.ToString()];
                string spsBuffer = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Tax_Configuration.ToString()];

                //Tax and Payment Configuration
                for (int monthStepFeesNo = 0; monthStepFeesNo < 16; monthStepFeesNo++)
                {
                    // The tax buffer holds 4-byte values that are divided by 100 and truncated.
                    // Example: 12345 stored gives 123. The layout is 16 step fees at characters 0
                    // to 128, 2 month fees at 128 to 144, then the per-meter fee and the sewage
                    // price.
                    result.monthStepFees[monthStepFeesNo] = (ushort)(Converter.ToUInt32((spsBuffer.Substring(8 * monthStepFeesNo, 8)).ToDigitsBytes(), 0, true) / 100);
                }
                for (int monthFeesNo = 0; monthFeesNo < 2; monthFeesNo++)
                {
                    result.monthFees[monthFeesNo] = (ushort)(Converter.ToUInt32((spsBuffer.Substring(128 + 8 * monthFeesNo, 8)).ToDigitsBytes(), 0, true) / 100);
                }
                result.perMeterFees = (ushort)(Converter.ToUInt32((spsBuffer.Substring(144, 8)).ToDigitsBytes(), 0, true) / 100);
                result.swgPrice = (ushort)(Converter.ToUInt32((spsBuffer.Substring(152, 8)).ToDigitsBytes(), 0, true) / 100);
                result.swgPercent = (spsBuffer.Substring(160, 2)).ToDigitsBytes()[0];
                result.noOfUnitsIncludedInCalc = (spsBuffer.Substring(162, 2)).ToDigitsBytes()[0];
                result.monthFeesOptions = (spsBuffer.Substring(164, 2)).ToDigitsBytes()[0];

                // The 8 bits of the options byte are reversed, so bit 0 on the card becomes bit 7.
                // Example: 0x01 becomes 0x80.
                string monthFeesOptionsOrder = Convert.ToString(result.monthFeesOptions, 2).PadLeft(8, '0');
                string newMonthFeesOptionsOrder = "";
                for (int i = monthFeesOptionsOrder.Length - 1; i >= 0; i--)
                {
                    newMonthFeesOptionsOrder += monthFeesOptionsOrder[i];
                }
                result.monthFeesOptions = Convert.ToByte(newMonthFeesOptionsOrder, 2);

                //Tariff Configuration
                try
                {
                    result.appDate = DateTime.Parse(new DateTime((sppBuffer.Substring(10, 2)).ToDigitsBytes()[0] + 2000, (int)(sppBuffer.Substring(8, 2)).ToDigitsBytes()[0], (int)(sppBuffer.Substring(6, 2)).ToDigitsBytes()[0]).ToString());
                }
                catch { }
                result.pricing = Converter.ToUInt16((sppBuffer.Substring(12, 4)).ToDigitsBytes(), 0, true);
                // The 16-bit pricing flags are reversed in bit order. Example: 0x0001 becomes
                // 0x8000.
                string pricingOrder = Convert.ToString((int)result.pricing, 2).PadLeft(16, '0');
                string newPricingOrder = "";
                for (int i = pricingOrder.Length - 1; i >= 0; i--)
                {
                    newPricingOrder += pricingOrder[i];
                }
                result.pricing = Convert.ToUInt16(newPricingOrder, 2);
                for (int aStepMaxNo = 0; aStepMaxNo < 16; aStepMaxNo++)
                {
                    // Step limits are not scaled, but prices are divided by 100. In this buffer
                    // the step limits come before the prices, which is the reverse of the
                    // "PriceSchedule" record.
                    result.aStepMax[aStepMaxNo] = (ushort)Converter.ToUInt32((sppBuffer.Substring(16 + 8 * aStepMaxNo, 8)).ToDigitsBytes(), 0, true);
                }
                for (int aPriceNo = 0; aPriceNo < 16; aPriceNo++)
                {
                    result.aPrice[aPriceNo] = (ushort)(Converter.ToUInt32((sppBuffer.Substring(144 + 8 * aPriceNo, 8)).ToDigitsBytes(), 0, true) / 100);
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public OffTimes GetCommandOfftimes()
        {
            OffTimes resultObject = new OffTimes()
            {
                WrkDays = 255,
                HolidayMonth = new byte[25],
                HolidayDay = new byte[25]
            };
            try
            {
                var ocrBuffer = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Vacation_Configuration.ToString()];
                var ofmBuffer = virtualCard.CardModel.MeterData[MeterCommands.Tariff_And_Payment_Friendly_Configuration.ToString()];
                var gptBuffer = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Grace_Period_Hour.ToString()];

                resultObject = new OffTimes()
                {
                    WEndHr = (ofmBuffer.Substring(2, 2)).ToDigitsBytes()[0],
                    WStartHr = (ofmBuffer.Substring(0, 2)).ToDigitsBytes()[0],
                    CutOffTime = (ofmBuffer.Substring(0, 2)).ToDigitsBytes()[0],
                    HolidayMonth = new byte[25],
                    HolidayDay = new byte[25],
                    WrkDays = (ocrBuffer.Substring(94, 2)).ToDigitsBytes()[0],
                    GracePeriod = (gptBuffer.Substring(0, 2)).ToDigitsBytes()[0]
                };

                // 94 hex characters give 47 bytes, which is 376 bits. That is enough for the 372
                // day flags, 12 months of 31 slots each.
                byte[] monthsBytes = (ocrBuffer.Substring(0, 94)).ToDigitsBytes();
                string monthValues = "";
                if (monthsBytes.Count() > 0)
                {
                    for (int i = 0; i < monthsBytes.Count(); i++)
                    {
                        // Each byte's bits are written lowest first, then padded to 8. Day flag n
                        // is therefore bit (n mod 8) of byte n / 8.
                        monthValues += new string(Convert.ToString(monthsBytes[i], 2).Reverse().ToArray()).PadRight(8, '0');
                    }
                    if (!string.IsNullOrEmpty(monthValues))
                    {
                        int monthCount = 0;
                        for (int i = 0; i < 12; i++)
                        {
                            for (int j = 0; j < 31; j++)
                            {
                                // Slot i*31+j is month i+1, day j+1. Only 25 holidays fit, and a
                                // 26th set flag throws out of the parsing.
                                if (monthValues[i * 31 + j] == '1')
                                {
                                    resultObject.HolidayMonth[monthCount] = (byte)(i + 1);
                                    resultObject.HolidayDay[monthCount] = (byte)(j + 1);
                                    monthCount++;
                                }
                            }
                        }
                    }

                    // The raw working-days byte is turned into the app's day layout only when the
                    // holiday bytes were present.
                    resultObject.WrkDays = GetWorkingDays((resultObject.WrkDays));
                }
            }
            catch (Exception ex)
            {

            }
            return resultObject;
        }

        public ClientID CreateClientId()
        {
            ClientID result = new ClientID();
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string clientMeterDatas = virtualCard.CardModel.MeterData.ContainsKey("ClientAndMeterData") ? virtualCard.CardModel.MeterData["ClientAndMeterData"] : "";
                    if (!String.IsNullOrEmpty(clientMeterDatas))
                    {
                        result = new ClientID()
                        {
                            clientID = Converter.ToUInt32((clientMeterDatas.Substring(20, 8)).ToDigitsBytes(), 0, true),
                            clientActivity = (clientMeterDatas.Substring(28, 2)).ToDigitsBytes()[0],
                            clientCat = (clientMeterDatas.Substring(30, 2)).ToDigitsBytes()[0],
                            sewdgeSrv = (clientMeterDatas.Substring(32, 2)).ToDigitsBytes()[0],
                            noOfUnits = Converter.ToUInt16((clientMeterDatas.Substring(34, 4)).ToDigitsBytes(), 0, true)
                        };
                    }
                }
                else
                {
                    string rpoBuffer = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Client_ID.ToString()];
                    string sciBuffer = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Customer_ID.ToString()];

                    result = new ClientID()
                    {
                        clientID = Converter.ToUInt32((sciBuffer.Substring(0, 8)).ToDigitsBytes(), 0, true),
                        clientActivity = (rpoBuffer.Substring(0, 2)).ToDigitsBytes()[0],
                        clientCat = (rpoBuffer.Substring(2, 2)).ToDigitsBytes()[0],
                        sewdgeSrv = (rpoBuffer.Substring(4, 2)).ToDigitsBytes()[0],
                        noOfUnits = Converter.ToUInt16((rpoBuffer.Substring(6, 4)).ToDigitsBytes(), 0, true)
                    };
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public PriceSched CreatePriceSchedule()
        {
            PriceSched result = new PriceSched()
            {
                aPrice = new ushort[16],
                aStepMax = new ushort[16],
                monthFees = new ushort[2],
                monthStepFees = new ushort[16]
            };
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string pricingData = virtualCard.CardModel.MeterData.ContainsKey("PriceSchedule") ? virtualCard.CardModel.MeterData["PriceSchedule"] : "";
                    if (!String.IsNullOrEmpty(pricingData))
                    {
                        //Tax and Payment Configuration
                        for (int monthStepFeesNo = 0; monthStepFeesNo < 16; monthStepFeesNo++)
                        {
                            result.monthStepFees[monthStepFeesNo] = (ushort)(Converter.ToUInt32((pricingData.Substring(8 * monthStepFeesNo, 8)).ToDigitsBytes(), 0, true) / 100);
                        }
                        for (int monthFeesNo = 0; monthFeesNo < 2; monthFeesNo++)
                        {
                            result.monthFees[monthFeesNo] = (ushort)(Converter.ToUInt32((pricingData.Substring(128 + 8 * monthFeesNo, 8)).ToDigitsBytes(), 0, true) / 100);
                        }
                        result.perMeterFees = (ushort)(Converter.ToUInt32((pricingData.Substring(144, 8)).ToDigitsBytes(), 0, true) / 100);
                        result.swgPrice = (ushort)(Converter.ToUInt32((pricingData.Substring(152, 8)).ToDigitsBytes(), 0, true) / 100);
                        result.swgPercent = (pricingData.Substring(160, 2)).ToDigitsBytes()[0];
                        result.noOfUnitsIncludedInCalc = (pricingData.Substring(162, 2)).ToDigitsBytes()[0];
                        result.monthFeesOptions = (pricingData.Substring(164, 2)).ToDigitsBytes()[0];

                        string monthFeesOptionsOrder = Convert.ToString(result.monthFeesOptions, 2).PadLeft(8, '0');
                        string newMonthFeesOptionsOrder = "";
                        for (int i = monthFeesOptionsOrder.Length - 1; i >= 0; i--)
                        {
                            newMonthFeesOptionsOrder += monthFeesOptionsOrder[i];
                        }
                        result.monthFeesOptions = Convert.ToByte(newMonthFeesOptionsOrder, 2);

                        //Tariff Configuration
                        try
                        {
                            // A bad tariff date is skipped on its own, so the remaining fields are
                            // still parsed.
                            result.appDate = DateTime.Parse(new DateTime((pricingData.Substring(170, 2)).ToDigitsBytes()[0] + 2000, (int)((pricingData.Substring(168, 2)).ToDigitsBytes()[0]), (int)((pricingData.Substring(166, 2)).ToDigitsBytes()[0])).ToString());
                        }
                        catch { }
                        result.pricing = Converter.ToUInt16((pricingData.Substring(172, 4)).ToDigitsBytes(), 0, true);
                        string pricingOrder = Convert.ToString((int)result.pricing, 2).PadLeft(16, '0');
                        string newPricingOrder = "";
                        for (int i = pricingOrder.Length - 1; i >= 0; i--)
                        {
                            newPricingOrder += pricingOrder[i];
                        }
                        result.pricing = Convert.ToUInt16(newPricingOrder, 2);
                        for (int aPriceNo = 0; aPriceNo < 16; aPriceNo++)
                        {
                            // In this record the prices come at 176 and the step limits at 304,
                            // which is the opposite order to GetCommandPricing.
                            result.aPrice[aPriceNo] = (ushort)(Converter.ToUInt32((pricingData.Substring(176 + 8 * aPriceNo, 8)).ToDigitsBytes(), 0, true) / 100);
                        }
                        for (int aStepMaxNo = 0; aStepMaxNo < 16; aStepMaxNo++)
                        {
                            result.aStepMax[aStepMaxNo] = (ushort)Converter.ToUInt32((pricingData.Substring(304 + 8 * aStepMaxNo, 8)).ToDigitsBytes(), 0, true);
                        }
                    }
                }
                else
                {
                    result = GetCommandPricing();
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public Deductions CreateDeduction()
        {
            Deductions result = new Deductions();
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string pdpData = virtualCard.CardModel.MeterData.ContainsKey("Deduction") ? virtualCard.CardModel.MeterData["Deduction"] : "";
                    if (!String.IsNullOrEmpty(pdpData))
                    {
                        result = new Deductions()
                        {
                            monthFees = Converter.ToInt64((pdpData.Substring(4, 16)).ToDigitsBytes(), 0, true) / 1000000D,
                            month = (pdpData.Substring(20, 2)).ToDigitsBytes()[0],
                            appDate = DateTime.Parse(new DateTime((pdpData.Substring(26, 2)).ToDigitsBytes()[0] + 2000, (int)((pdpData.Substring(24, 2)).ToDigitsBytes()[0]), (int)((pdpData.Substring(22, 2)).ToDigitsBytes()[0])).ToString())
                        };
                    }
                }
                else
                {
                    string pdpBuffer = virtualCard.CardModel.MeterData[MeterCommands.Loan_Configuration_Set.ToString()];
                    result = new Deductions()
                    {
                        monthFees = Converter.ToInt64((pdpBuffer.Substring(4, 16)).ToDigitsBytes(), 0, true) / 1000000D,
                        month = (pdpBuffer.Substring(20, 2)).ToDigitsBytes()[0],
                        appDate = DateTime.Parse(new DateTime((pdpBuffer.Substring(26, 2)).ToDigitsBytes()[0] + 2000, (int)((pdpBuffer.Substring(24, 2)).ToDigitsBytes()[0]), (int)((pdpBuffer.Substring(22, 2)).ToDigitsBytes()[0])).ToString())
                    };
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public OffTimes CreateOfftimes()
        {
            OffTimes resultObject = new OffTimes()
            {
                WrkDays = 255,
                HolidayMonth = new byte[25],
                HolidayDay = new byte[25]
            };
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string gmdpData = virtualCard.CardModel.MeterData.ContainsKey("OffTimes") ? virtualCard.CardModel.MeterData["OffTimes"] : "";
                    if (!String.IsNullOrEmpty(gmdpData))
                    {
                        resultObject = new OffTimes()
                        {
                            WStartHr = (gmdpData.Substring(0, 2)).ToDigitsBytes()[0],
                            WEndHr = (gmdpData.Substring(2, 2)).ToDigitsBytes()[0],
                            CutOffTime = (gmdpData.Substring(4, 2)).ToDigitsBytes()[0],
                            HolidayMonth = new byte[25],
                            HolidayDay = new byte[25],
                            WrkDays = (gmdpData.Substring(100, 2)).ToDigitsBytes()[0],
                            GracePeriod = (gmdpData.Substring(102, 2)).ToDigitsBytes()[0]
                        };

                        byte[] monthsBytes = (gmdpData.Substring(6, 94)).ToDigitsBytes();
                        string monthValues = "";
                        if (monthsBytes.Count() > 0)
                        {
                            for (int i = 0; i < monthsBytes.Count(); i++)
                            {
                                monthValues += new string(Convert.ToString(monthsBytes[i], 2).Reverse().ToArray()).PadRight(8, '0');
                            }
                            if (!string.IsNullOrEmpty(monthValues))
                            {
                                int monthCount = 0;
                                for (int i = 0; i < 12; i++)
                                {
                                    for (int j = 0; j < 31; j++)
                                    {
                                        if (monthValues[i * 31 + j] == '1')
                                        {
                                            resultObject.HolidayMonth[monthCount] = (byte)(i + 1);
                                            resultObject.HolidayDay[monthCount] = (byte)(j + 1);
                                            monthCount++;
                                        }
                                    }
                                }
                            }

                            resultObject.WrkDays = GetWorkingDays((resultObject.WrkDays));
                        }
                    }
                }
                else
                {
                    resultObject = GetCommandOfftimes();
                }
            }
            catch (Exception ex)
            {

            }
            return resultObject;
        }

        /// <summary>
        /// To Define Working Days
        /// </summary>
        /// <param name="wrkdays"></param>
        /// <returns></returns>
        public static byte GetWorkingDays(byte wrkdays)
        {
            try
            {
                // The output bit 7 is the inverted input bit 6. Output bits 6 to 1 are the
                // inverted input bits 0 to 5, and bit 0 is always 0. A set input bit therefore
                // marks a day that is not working. Example: 0x00 gives 0xFE.
                string defaultW = Convert.ToString(wrkdays, 2).PadLeft(8, '0');
                string newW = "";
                newW += (defaultW[1] == '0') ? "1" : "0";//S-Sat
                for (int i = 7; i >= 2; i--)
                {
                    newW += (defaultW[i] == '0') ? "1" : "0";//S-Fri --> S-Sun
                }
                newW += "0";//M-Mon
                return Convert.ToByte(newW, 2);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public ThisCreditInfo CreateCreditInfo()
        {
            ThisCreditInfo result = new ThisCreditInfo();
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string pcicData = virtualCard.CardModel.MeterData.ContainsKey("CreditInfo") ? virtualCard.CardModel.MeterData["CreditInfo"] : "";
                    if (!String.IsNullOrEmpty(pcicData))
                    {
                        result = new ThisCreditInfo()
                        {
                            chargeNo = Converter.ToUInt32((pcicData.Substring(0, 8)).ToDigitsBytes(), 0, true),
                            chargeAmount = Converter.ToInt64((pcicData.Substring(10, 16)).ToDigitsBytes(), 0, true) / 1000000D,
                            cutOffWarnLmt = (pcicData.Substring(26, 2)).ToDigitsBytes()[0]
                        };
                    }
                }
                else
                {
                    string pcrbBuffer = virtualCard.CardModel.MeterData[MeterCommands.Charge_Money.ToString()];
                    string scplaBuffer = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_Low_Credit_Percentage.ToString()];
                    result = new ThisCreditInfo()
                    {
                        chargeNo = Converter.ToUInt32((pcrbBuffer.Substring(0, 8)).ToDigitsBytes(), 0, true),
                        chargeAmount = Converter.ToInt64((pcrbBuffer.Substring(10, 16)).ToDigitsBytes(), 0, true) / 1000000D,
                        cutOffWarnLmt = (scplaBuffer.Substring(0, 2)).ToDigitsBytes()[0]
                    };
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public CreditBalance CreateCreditBalance(out double MaxOverdraft)
        {
            CreditBalance result = new CreditBalance()
            {
                remainCredit = 0,
                overDraftCredit = 0,
                consumedCredit = 0,
                usedMonthly = new double[12],
                appDate = new DateTime()
            };
            MaxOverdraft = 0;
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string pcrbData = virtualCard.CardModel.MeterData.ContainsKey("CreditBalance") ? virtualCard.CardModel.MeterData["CreditBalance"] : "";
                    if (!String.IsNullOrEmpty(pcrbData))
                    {
                        // The balance is signed. A negative balance is shown as overdraft used,
                        // and remainCredit is held at 0. Example: -3.5 gives remain 0 and
                        // overdraft 3.5.
                        MaxOverdraft = Converter.ToInt64((pcrbData.Substring(16, 16)).ToDigitsBytes(), 0, true) / 1000000D;
                        double currentBalance = Converter.ToInt64((pcrbData.Substring(0, 16)).ToDigitsBytes(), 0, true) / 1000000D;
                        try
                        {
                            result = new CreditBalance()
                            {
                                remainCredit = currentBalance < 0 ? 0 : currentBalance,
                                overDraftCredit = currentBalance < 0 ? currentBalance * -1 : 0,
                                consumedCredit = Converter.ToInt64((pcrbData.Substring(48, 16)).ToDigitsBytes(), 0, true) / 1000000D,
                                usedMonthly = new double[12]
                            };
                        }
                        catch { }
                        for (int i = 0; i < 12; i++)
                        {
                            result.usedMonthly[i] = Converter.ToInt64((pcrbData.Substring(64 + 16 * i, 16)).ToDigitsBytes(), 0, true) / 1000000D;
                        }
                        result.cumlativeCharge = Converter.ToInt64((pcrbData.Substring(256, 16)).ToDigitsBytes(), 0, true) / 1000000D;
                        result.appDate = DateTime.Parse(new DateTime((pcrbData.Substring(276, 2)).ToDigitsBytes()[0] + 2000, (int)((pcrbData.Substring(274, 2)).ToDigitsBytes()[0]), (int)((pcrbData.Substring(272, 2)).ToDigitsBytes()[0])).ToString());
                    }
                }
                else
                {
                    var pcrbBuffer = virtualCard.CardModel.MeterData[MeterCommands.RFID_Card_Set_OverDraft.ToString()];
                    MaxOverdraft = Converter.ToInt64((pcrbBuffer.Substring(0, 16)).ToDigitsBytes(), 0, true) / 1000000D;
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public ReadingsQty CreateReadingsQty()
        {
            ReadingsQty result = new ReadingsQty()
            {
                quantityTotalNeg = 0,
                monthConusmption = new double[12],
                reading = 0
            };
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string pcqData = virtualCard.CardModel.MeterData.ContainsKey("ReadingQuantity") ? virtualCard.CardModel.MeterData["ReadingQuantity"] : "";
                    if (!String.IsNullOrEmpty(pcqData))
                    {
                        result = new ReadingsQty()
                        {
                            reading = Converter.ToInt64((pcqData.Substring(0, 16)).ToDigitsBytes(), 0, true) / 1000D,
                            monthConusmption = new double[12]
                        };
                        try
                        {
                            for (int i = 0; i < 12; i++)
                            {
                                result.monthConusmption[i] = Converter.ToInt64((pcqData.Substring(16 + 16 * i, 16)).ToDigitsBytes(), 0, true) / 1000D;
                            }
                        }
                        catch
                        {
                        }
                        result.quantityTotalNeg = Converter.ToInt64((pcqData.Substring(208, 16)).ToDigitsBytes(), 0, true) / 1000D;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }
        #endregion

        public MState CreateMState()
        {
            MState result = new MState()
            {
                meterState = new MalFun[]{
                        new MalFun(){malFunCount=0,day=0,month=0},
                        new MalFun(){malFunCount=0,day=0,month=0},
                        new MalFun(){malFunCount=0,day=0,month=0},
                        new MalFun(){malFunCount=0,day=0,month=0},
                        new MalFun(){malFunCount=0,day=0,month=0}
                    },
                MeterErrors = 0,
                MeterStateDates = new DateTime[5]
            };

            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string sswData = virtualCard.CardModel.MeterData.ContainsKey("MState") ? virtualCard.CardModel.MeterData["MState"] : "";
                    if (!String.IsNullOrEmpty(sswData))
                    {
                        MalFun[] meterState = new MalFun[5];
                        byte count;
                        DateTime? date, pDate;
                        try
                        {
                            count = (sswData.Substring(0, 2)).ToDigitsBytes()[0];
                            // A day of 0 means no date. .Value then throws, and that slot of
                            // meterState stays null rather than taking the defaults set above.
                            date = Bravovio1107Utility.ToDigitsBytes(sswData.Substring(6, 2))[0] == 0 ? (DateTime?)null : new DateTime((sswData.Substring(10, 2)).ToDigitsBytes()[0] + 2000, (int)((sswData.Substring(8, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(6, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(4, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(2, 2)).ToDigitsBytes()[0]), 0);
                            // Each 12-character group is a count followed by minute, hour, day,
                            // month and year. The groups at 0, 12 and 24 go to slots 2, 0 and 1,
                            // and slots 3 and 4 stay null.
                            meterState[2] = new MalFun() { malFunCount = count, day = (byte)date.Value.Day, month = (byte)date.Value.Month };//keypadOPcount == 3
                        }
                        catch (Exception) { }
                        try
                        {
                            count = (sswData.Substring(12, 2)).ToDigitsBytes()[0];
                            pDate = Bravovio1107Utility.ToDigitsBytes(sswData.Substring(18, 2))[0] == 0 ? (DateTime?)null : new DateTime((sswData.Substring(22, 2)).ToDigitsBytes()[0] + 2000, (int)((sswData.Substring(20, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(18, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(16, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(14, 2)).ToDigitsBytes()[0]), 0);
                            meterState[0] = new MalFun() { malFunCount = count, day = (byte)pDate.Value.Day, month = (byte)pDate.Value.Month };
                        }
                        catch (Exception) { }
                        try
                        {
                            count = (sswData.Substring(24, 2)).ToDigitsBytes()[0];
                            date = Bravovio1107Utility.ToDigitsBytes(sswData.Substring(30, 2))[0] == 0 ? (DateTime?)null : new DateTime((sswData.Substring(34, 2)).ToDigitsBytes()[0] + 2000, (int)((sswData.Substring(32, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(30, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(28, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(26, 2)).ToDigitsBytes()[0]), 0);
                            meterState[1] = new MalFun() { malFunCount = count, day = (byte)date.Value.Day, month = (byte)date.Value.Month };// keypadWD
                        }
                        catch (Exception) { }
                        try
                        {
                            // This is a byte taken from character 60, passed through
                            // CommonOperations.Reverse. Characters 36 to 60 are not read.
                            result.MeterErrors = Template1.Common.CommonOperations.Reverse((sswData.Substring(60, 2)).ToDigitsBytes()[0]);
                            // This replaces the 5-slot array with 3 slots. Each date is parsed on
                            // its own, so a bad date leaves only its own slot at default.
                            result.MeterStateDates = new DateTime[3];
                            try { result.MeterStateDates[0] = DateTime.Parse(new DateTime((sswData.Substring(70, 2)).ToDigitsBytes()[0] + 2000, (int)((sswData.Substring(68, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(66, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(64, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(62, 2)).ToDigitsBytes()[0]), 0).ToString()); }
                            catch (Exception) { }
                            try { result.MeterStateDates[1] = DateTime.Parse(new DateTime((sswData.Substring(80, 2)).ToDigitsBytes()[0] + 2000, (int)((sswData.Substring(78, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(76, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(74, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(72, 2)).ToDigitsBytes()[0]), 0).ToString()); }
                            catch (Exception) { }
                            try { result.MeterStateDates[2] = DateTime.Parse(new DateTime((sswData.Substring(90, 2)).ToDigitsBytes()[0] + 2000, (int)((sswData.Substring(88, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(86, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(84, 2)).ToDigitsBytes()[0]), (int)((sswData.Substring(82, 2)).ToDigitsBytes()[0]), 0).ToString()); }
                            catch (Exception) { }
                        }
                        catch (Exception) { }
                        result.meterState = meterState;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public List<MeterID> CreatePutOnMetersList()
        {
            List<MeterID> result = new List<MeterID>();
            int timeEffective = virtualCard.CardModel.AuthenticationData.TimeEffective - virtualCard.CardModel.AuthenticationData.MeterCount;
            
            try
            {
                if (!(!virtualCard.CardModel.AuthenticationData.PutOnMeter && !virtualCard.CardModel.AuthenticationData.isMeterGenerated) || virtualCard.CardModel.AuthenticationData.MeterCount > 0)
                {
                    string putOnMeters = virtualCard.CardModel.MeterData.ContainsKey("MetersData") ? virtualCard.CardModel.MeterData["MetersData"] : "";
                    if (!String.IsNullOrEmpty(putOnMeters))
                    {
                        ushort metersCount = timeEffective < 0 ? virtualCard.CardModel.AuthenticationData.TimeEffective : virtualCard.CardModel.AuthenticationData.MeterCount;
                        // Each meter takes 20 characters. The loop stops at the effective meter
                        // count even if the string holds more.
                        for (int meterCount = 0; meterCount < putOnMeters.Length; meterCount += 20)
                        {
                            if (metersCount <= 0)
                            {
                                break;
                            }
                            result.Add(new MeterID()
                            {
                                meterID = Converter.ToUInt32((putOnMeters.Substring(meterCount, 8)).ToDigitsBytes(), 0, true),
                                meterDim = (putOnMeters.Substring(meterCount + 8, 2)).ToDigitsBytes()[0],
                                meterOrigin = Converter.ToUInt16((putOnMeters.Substring(meterCount + 10, 4)).ToDigitsBytes(), 0, true),
                                meterMan = (putOnMeters.Substring(meterCount + 14, 4)).ToDigitsBytes().Select(s => (char)s).ToArray(),
                                chargeMode = (putOnMeters.Substring(meterCount + 18, 2)).ToDigitsBytes()[0]
                            });
                            metersCount -= 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        private enum ReturnedDataName : byte
        {
            PricingSchedule = 0,
            Loan = 1,
            ExceptionalPeriod = 2,
            ClientIDInfo = 3,
            ThisCreditData = 4,
            QuantityData = 5,
            BalanceInfo = 6,
            MeterState = 7
        }
    }
}
