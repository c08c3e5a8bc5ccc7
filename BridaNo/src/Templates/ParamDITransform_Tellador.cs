/*
 * Turns user-card parameter objects (client, meter, price schedule, deductions, off times and
 * credit) into a dictionary that maps 8-digit hex data identifiers to string values, and parses
 * such dictionaries back into those objects. It also builds the list of identifiers to read back.
 * GetSetMeterDIData_UserCard_OnePriceScheme is the entry point: it calls the writer for the client
 * block and for each other group whose flag is set, then fills the read list through
 * GetUserCardReadDIList. A range of identifiers is walked by adding each identifier's data length
 * from DIParameters to its numeric value to get the next one, so the price-item converters and
 * GetReadDIList_StartDIToEndDI all depend on that table. Hundredth-valued ushorts are stored as
 * value/100 text, doubles as the hex of their 8 bytes, and holidays as two 24-byte half-year
 * bitmaps holding four bytes per month.
 */
namespace Templates
{
    using BridaNo;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds only static members. Each writer takes one parameter object and a ref dictionary,
    /// creates the dictionary when it is null, and returns false without writing when the object is
    /// null or fails its check. Each reader returns false when its leading key is missing;
    /// otherwise it replaces the ref object with a new one and fills every field, using 0 or a
    /// fixed minimum for keys that are absent.
    /// </summary>
    public class ParamDITransform_Tellador
    {
        #region User Card - One Price Scheme

        #region 接口为读写算法ID层下全部数据标识提供读写数据

        /// <summary>
        /// 获取预写数据数据
        /// </summary>
        /// <param name="setActivityType"></param>
        /// <param name="clientID"></param>
        /// <param name="is20block_clientID"></param>
        /// <param name="setMeterID"></param>
        /// <param name="meterID"></param>
        /// <param name="is20block_meterID"></param>
        /// <param name="setPriceSched"></param>
        /// <param name="priceSch"></param>
        /// <param name="setDeductions"></param>
        /// <param name="deduction"></param>
        /// <param name="setOffTimes"></param>
        /// <param name="offTimes"></param>
        /// <param name="setThisCreditInfo"></param>
        /// <param name="thisCredit"></param>
        /// <param name="setOverDraftCredit"></param>
        /// <param name="overDraftCredit"></param>
        /// <param name="readdilist"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetSetMeterDIData_UserCard_OnePriceScheme(
            bool setActivityType,
            ClientID clientID, bool is20block_clientID,
            bool setMeterID, MeterID meterID, bool is20block_meterID,
            bool setPriceSched, PriceSched priceSch,
            bool setDeductions, Deductions deduction,
            bool setOffTimes, OffTimes offTimes,
            bool setThisCreditInfo, ThisCreditInfo thisCredit,
            bool setOverDraftCredit, double overDraftCredit,
            ref List<string> readdilist)
        {
            // A fresh dictionary is made on each call and passed by ref to every group writer. The
            // group writers assign through the indexer, and GetPriceItemCardData checks
            // ContainsKey before it adds. So the Add for 10001700 below is the only call here that
            // could throw on a duplicate key, and none of the group writers uses that key.
            Dictionary<string, string> dicdata = new Dictionary<string, string>();
            // Any list the caller passed in is dropped here, and GetUserCardReadDIList replaces it
            // once more. The caller therefore gets back only the read list built by this call.
            readdilist = new List<string>();

            #region 0200块

            //客户编号信息
            GetSetMeterDataInformationFromClientID(is20block_clientID == true ? "10002000" : "10001000", setActivityType, clientID, ref dicdata);
            // The client block has just been written without any condition, at 10002000 or
            // 10001000 according to is20block_clientID. The meter block follows only when
            // setMeterID is true, and its start key is picked by is20block_meterID in the same
            // way.
            if (setMeterID == true)
            {
                GetSetMeterDataInformationFromMeterID(is20block_meterID == true ? "10002100" : "10001100", meterID, ref dicdata);
            }
            if (setPriceSched == true)
            {
                // The price writer uses fixed 10001200-series keys and has no 20-block form. The
                // read list built at the end of this method asks for the 10002200 series of the
                // price table instead.
                GetSetMeterDataFromPriceSched_10Block(priceSch, ref dicdata);
            }
            if (setDeductions == true)
            {
                GetSetMeterDataFromDeductions(deduction, ref dicdata);
            }
            if (setOffTimes == true)
            {
                GetSetMeterDataFromOffTimes(offTimes, ref dicdata);
            }
            if (setThisCreditInfo == true)
            {
                GetSetMeterDataFromThisCreditInfo(thisCredit, ref dicdata);
            }
            if (setOverDraftCredit == true)
            {
                // Overdraft credit is stored as the hex of the double's eight bytes, in the same
                // way as the deduction total and the accumulated credit.
                dicdata.Add("10001700", Get8BytesHexStringFromDouble(overDraftCredit));
            }
            // checkaction is passed as false, so the read list gets every group whatever set flags
            // are given. It also gets the fixed tail of identifiers that GetUserCardReadDIList
            // adds on every call.
            GetUserCardReadDIList(false, setActivityType, setMeterID, setPriceSched, setDeductions, setOffTimes, setThisCreditInfo, setOverDraftCredit, ref readdilist);

            #endregion 0200块

            return dicdata;
        }
        //GetReadDIDataToRefreshUI 刷卡
        public static void GetUserCardReadDIList(
            bool checkaction,
            bool setActivityType,
            bool setMeterID,
            bool setPriceSched,
            bool setDeductions,
            bool setOffTimes,
            bool setThisCreditInfo,
            bool setOverDraftCredit,
            ref List<string> readdilist)
        {
            // The incoming list is replaced by a new one, so entries from an earlier call are not
            // kept and the duplicate checks below only see keys added during this call.
            readdilist = new List<string>();

            // When checkaction is false every group is read. When it is true, a group is read only
            // if it is not being written; for example, setMeterID true with checkaction true
            // leaves out 10002100 to 10002109.
            if (checkaction == false || (checkaction == true && setActivityType == false))
            {
                GetReadMeterDataForClientID(ref readdilist);
            }
            if (checkaction == false || (checkaction == true && setMeterID == false))
            {
                GetReadMeterDataForMeterID(ref readdilist);
            }
            if (checkaction == false || (checkaction == true && setPriceSched == false))
            {
                GetReadMeterDataForPriceSched_20Block(ref readdilist);
            }
            if (checkaction == false || (checkaction == true && setDeductions == false))
            {
                GetReadMeterDataForDeductions(ref readdilist);
            }
            if (checkaction == false || (checkaction == true && setOffTimes == false))
            {
                GetReadMeterDataForOffTimes(ref readdilist);
            }
            if (checkaction == false || (checkaction == true && setThisCreditInfo == false))
            {
                GetReadMeterDataForThisCreditInfo(ref readdilist);
            }
            // 10001700 is a single identifier with no range helper, so it is added on its own. The
            // Contains guard keeps the list free of duplicates.
            if (!readdilist.Contains("10001700"))
            {
                readdilist.Add("10001700");
            }
            // These two ranges are added whatever the flags are. GetReadDIList_StartDIToEndDI
            // skips keys that are already present, so a repeat would not duplicate entries. The
            // end key of each range is included because hasenddi is true.
            GetReadDIList_StartDIToEndDI("10001800", "10001810", true, ref readdilist);
            GetReadDIList_StartDIToEndDI("10001900", "10001927", true, ref readdilist);
            // The 10001A00 to 10001A36 range is added as a whole only when its first key is not
            // listed yet. On the list created above in this method, that key is not present when
            // this check runs.
            if (!readdilist.Contains("10001A00"))
            {
                GetReadDIList_StartDIToEndDI("10001A00", "10001A36", true, ref readdilist);
            }
        }

        #endregion 接口为读写算法ID层下全部数据标识提供读写数据

        #region 参数与上下键读数据数字标识表

        #region ClientInformation - 客户编号信息

        //GetSetMeterDataBeforeChargeCard
        public static bool GetSetMeterDataInformationFromClientID(string startDI, bool setActivityType, ClientID clientID, ref Dictionary<string, string> dicdata)
        {
            // A null client writes nothing and returns false, and dicdata stays as passed, even if
            // it is null.
            if (clientID == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }

            #region 0002

            //客户编号
            string key = startDI;//"10001000";
            // Assignment through the indexer overwrites any earlier value under the same key, so
            // writing the same block twice keeps only the last values. The number is written as
            // plain decimal text.
            dicdata[key] = clientID.clientID.ToString();//注意要为10位

            // Without setActivityType only the client-number key is written. The four keys that
            // follow come from stepping the key with NextDI from startDI, so they move to
            // whichever block startDI chooses.
            if (setActivityType == true)
            {
                //客户类型
                key = Melvoro645ProtocolBase.NextDI(key);//"10001001";
                dicdata[key] = clientID.clientActivity.ToString();

                //客户种类
                key = Melvoro645ProtocolBase.NextDI(key);//"10001002";
                dicdata[key] = clientID.clientCat.ToString();

                //业务扩展标识 : 判断是充值还是补贴
                key = Melvoro645ProtocolBase.NextDI(key);//"10001003";
                dicdata[key] = clientID.sewdgeSrv.ToString();

                //户号
                key = Melvoro645ProtocolBase.NextDI(key);//"10001004";
                dicdata[key] = clientID.noOfUnits.ToString();
            }

            #endregion 0002

            return true;
        }

        /// <summary>
        /// 如果dicdata中包含了客户编号的数据元项，则从中取值保存到clientID中（若存在Key中的值，但解析为对象类型都失败，则ClientID对象为默认值）
        /// </summary>
        /// <param name="dicdata"></param>
        /// <param name="clientID"></param>
        /// <returns></returns>
        //GetClientDataFromMeterData
        private static bool GetClientIDFromCardData(Dictionary<string, string> dicdata, ref ClientID clientID)
        {
            // Null or empty input returns false and leaves the caller's clientID unchanged.
            if (dicdata == null || dicdata.Count < 1)
            {
                return false;
            }
            if (dicdata == null || dicdata.Count < 1)
            {
                return false;
            }

            string startdi = null;
            // When both client numbers are present, the 20 block is used and the 10 block is
            // ignored.
            if (dicdata.ContainsKey("10002000"))
            {
                startdi = "10002000";
            }
            else if (dicdata.ContainsKey("10001000"))
            {
                startdi = "10001000";
            }
            else
            {
                return false;
            }

            string key = startdi;
            // The ref target is replaced only once a start key is found. Field values from the
            // caller's old object are therefore never merged into the result.
            clientID = new BridaNo.ClientID();
            int latemp = 0;

            //10001000 客户编号
            clientID.clientID = GetUInt32FromDataString(dicdata[key]);

            #region 0002

            //10001001-客户类型
            key = Melvoro645ProtocolBase.NextDI(key);
            // Each optional byte field falls back to 0 when its key is missing. Parsed values
            // above 255 are capped before the byte cast, so "300" gives 255 rather than wrapping
            // round to 44.
            if (dicdata.ContainsKey(key))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata[key], 0);
                latemp = latemp > 255 ? 255 : latemp;
                clientID.clientActivity = (byte)latemp;
            }
            else
            {
                clientID.clientActivity = 0;
            }

            //10001002-客户种类
            key = Melvoro645ProtocolBase.NextDI(key);//"10001002";
            if (dicdata.ContainsKey(key))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata[key], 0);
                latemp = latemp > 255 ? 255 : latemp;
                clientID.clientCat = (byte)latemp;
            }
            else
            {
                clientID.clientCat = 0;
            }

            //10001003-业务扩展标识
            key = Melvoro645ProtocolBase.NextDI(key);//"10001003";
            if (dicdata.ContainsKey(key))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata[key], 0);
                latemp = latemp > 255 ? 255 : latemp;
                clientID.sewdgeSrv = (byte)latemp;
            }
            else
            {
                clientID.sewdgeSrv = 0;
            }

            //10001004-户号
            key = Melvoro645ProtocolBase.NextDI(key);//"10001004";
            // The unit count is a ushort, so the cap here is 0xffff. For example, "70000" gives
            // 65535.
            if (dicdata.ContainsKey(key))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata[key], 0);
                latemp = latemp > 0xffff ? 0xffff : latemp;
                clientID.noOfUnits = (ushort)latemp;
            }
            else
            {
                clientID.noOfUnits = 0;
            }

            #endregion 0002

            return true;
        }

        //GetReadDIDataBeforeChargeCard
        private static void GetReadMeterDataForClientID(ref List<string> readlist)
        {
            //10002000-客户编号
            if (readlist.Contains("10002000"))
            {
                return;
            }
            // The first key acts as a marker for the whole block: if 10002000 is already listed
            // nothing is added. Otherwise every key from 10002000 through 10002007 is appended,
            // and the end key is included.
            GetReadDIList_StartDIToEndDI("10002000", "10002007", true, ref readlist);
        }

        #endregion ClientInformation - 客户编号信息

        #region MeterInformation - 表信息

        //GetSetMeterDataBeforeChargeCard
        public static bool GetSetMeterDataInformationFromMeterID(string startDI, MeterID meterID, ref Dictionary<string, string> dicdata)
        {
            //注意：startDI 为10001100或10002100
            if (meterID == null || string.IsNullOrEmpty(startDI) || (startDI != "10001100" && startDI != "10002100"))
            {
                // A null meter, or any start key other than the two meter blocks, writes nothing
                // and returns false.
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }

            #region 0202

            //表号
            string key = startDI;//"10002100";
            // The meter number is written as the decimal text of the stored number.
            dicdata[key] = meterID.meterID.ToString();//10位数字

            //表计量位数
            key = Melvoro645ProtocolBase.NextDI(key);//"10002101";
            dicdata[key] = meterID.meterDim.ToString();

            //表原始行度
            key = Melvoro645ProtocolBase.NextDI(key);//"10002102";
            dicdata[key] = meterID.meterOrigin.ToString();

            //表厂家
            string temp = DataFormatProcessor.BytesToString(meterID.meterMan, true);
            // A manufacturer that converts to an empty string is written as "00", so this key does
            // not carry an empty value.
            if (string.IsNullOrEmpty(temp))
            {
                temp = "00";
            }
            key = Melvoro645ProtocolBase.NextDI(key);//"10002103";
            dicdata[key] = temp;

            //表记费模式
            key = Melvoro645ProtocolBase.NextDI(key);//"10002104";
            dicdata[key] = meterID.chargeMode.ToString();

            #endregion 0202

            return true;
        }

        //GetReadDIDataBeforeChargeCard
        private static void GetReadMeterDataForMeterID(ref List<string> readlist)
        {
            //10002100-表信息
            if (readlist.Contains("10002100"))
            {
                return;
            }
            // The same marker rule applies as for the client block: when 10002100 is already
            // listed, the range 10002100 to 10002109 is not added again.
            GetReadDIList_StartDIToEndDI("10002100", "10002109", true, ref readlist);
        }

        //GetMeterIDFromMeterData
        private static bool GetMeterIDFromCardData(Dictionary<string, string> dicdata, ref MeterID meterID)
        {
            if (dicdata == null || dicdata.Count < 1)
            {
                return false;
            }

            //6KDI:10002100 ，4KDI:10001100
            string startdi = null;//"10002100";
            // When both meter blocks are present, 10002100 is used.
            if (dicdata.ContainsKey("10002100"))
            {
                startdi = "10002100";
            }
            else if (dicdata.ContainsKey("10001100"))
            {
                startdi = "10001100";
            }
            else
            {
                return false;
            }

            // A new MeterID replaces the caller's object. Its numeric fields are preset to their
            // minimum values below, so a missing key leaves that field at 0.
            meterID = new MeterID();

            string key = startdi;

            //10001100 表号
            meterID.meterID = GetUInt32FromDataString(dicdata[key]);

            //temp
            int latemp = 0;

            //10001101 表计量位数
            key = Melvoro645ProtocolBase.NextDI(key);
            meterID.meterDim = byte.MinValue;
            if (dicdata.ContainsKey(key))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata[key], 0);
                latemp = latemp > 0xff ? 0xff : latemp;
                meterID.meterDim = (byte)latemp;
            }

            //10001102 表原始行度
            key = Melvoro645ProtocolBase.NextDI(key);
            meterID.meterOrigin = ushort.MinValue;
            if (dicdata.ContainsKey(key))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata[key], 0);
                latemp = latemp > 0xffff ? 0xffff : latemp;
                meterID.meterOrigin = (ushort)latemp;
            }

            //10001103 表表厂家
            key = Melvoro645ProtocolBase.NextDI(key);
            if (dicdata.ContainsKey(key))
            {
                // The manufacturer text is turned back into bytes with the same true flag the
                // writer passes to BytesToString. A missing key gives two zero bytes.
                meterID.meterMan = DataFormatProcessor.StringToBytes(dicdata[key], true);
            }
            else
            {
                meterID.meterMan = new byte[2];
            }

            //10001104-表类费模式
            key = Melvoro645ProtocolBase.NextDI(key);
            meterID.chargeMode = byte.MinValue;
            if (dicdata.ContainsKey(key))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata[key], 0);
                latemp = latemp > 255 ? 255 : latemp;
                meterID.chargeMode = (byte)latemp;
            }
            return true;
        }

        #endregion MeterInformation - 表信息

        #region PriceSched - 价格表

        //GetReadDIDataBeforeChargeCard
        private static void GetReadMeterDataForPriceSched_20Block(ref List<string> readlist)
        {
            //10002200-价格表
            if (readlist.Contains("10002200"))
            {
                return;
            }
            // The read range for the price table runs from 10002200 through 100022DC with the end
            // key included. It therefore covers the same fields the writer places from 10001200 to
            // 100012DC.
            GetReadDIList_StartDIToEndDI("10002200", "100022DC", true, ref readlist);
        }

        //GetSetMeterDataBeforeChargeCard
        /// <summary>
        /// 获取价格表的预写数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dicdata"></param>
        /// <returns></returns>
        public static bool GetSetMeterDataFromPriceSched_10Block(PriceSched data, ref Dictionary<string, string> dicdata)
        {
            //数据正确性
            if (data == null || data.monthFees.Length != 2)
            {
                // Exactly two monthly fees are required. Any other length writes nothing to the
                // dictionary and returns false.
                return false;
            }
            // Monthly fees, the per-meter fee and the subsidy amount are ushort hundredths written
            // as value/100; for example, 1234 becomes "12.34". The month step fees are written
            // from 10001208 up to, but not including, 10001248, one key per array item.
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }

            #region 价格表

            //1000 - 1200 - 月租费
            dicdata["10001200"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[0]);

            //1000 - 1204 - 月租费2
            dicdata["10001204"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[1]);

            //第一块的数据的开始index
            int lastblockdigitindex = 16;

            //1000 - 1208 - 1000-1247 - 阶梯嗲费
            GetPriceItemCardData("10001208", "10001248", data.monthStepFees, "1000128F", ref dicdata, ref lastblockdigitindex, false);

            //1000 - 1248 - 月租费计费模式 - 是否分摊
            dicdata["10001248"] = data.monthFeesOptions.ToString();

            //1000 - 1249 - 月租费分摊金额
            dicdata["10001249"] = GetWriteDataValueFromUIShownData_Divide100(data.perMeterFees);

            //1000 - 124D - 表计费模式
            dicdata["1000124D"] = GetPriceModeCardData(data.pricing);

            // The index is reset to 16 before the step-quantity and price passes, which share it
            // by ref. Quantities run first because, when the checks are on, that pass sets the
            // index the price pass reads. Quantities start at 1000128F, equal to startvolume, so
            // they are written as plain integers; prices are divided by 100.
            lastblockdigitindex = 16;

            //1000 - 128F - 1000-12CE - 阶梯量数
            GetPriceItemCardData("1000128F", "100012CF", data.aStepMax, "1000128F", ref dicdata, ref lastblockdigitindex, false);

            //1000 - 124F - 1000-128E - 价格
            GetPriceItemCardData("1000124F", "1000128F", data.aPrice, "1000128F", ref dicdata, ref lastblockdigitindex, false);

            //1000 - 12CF - 价格指定生效日期 - 年月日
            dicdata["100012CF"] = data.appDate.ToString("yyyy/MM/dd");

            //1000 - 12D6 - 补贴百分比
            dicdata["100012D6"] = data.swgPerCent.ToString();

            //1000 - 12D8 - 补贴固定金额
            dicdata["100012D8"] = GetWriteDataValueFromUIShownData_Divide100(data.swgPrice);

            //1000 - 12DC -单价中包含户号参数量
            dicdata["100012DC"] = data.noOfUnitsIncludedInCalc.ToString();

            #endregion 价格表

            return true;
        }

        /// <summary>
        /// 根据UserCard数据解析价格表数据
        /// </summary>
        /// <param name="dicdata"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        //GetPriceSchedFromMeterData
        private static bool GetPriceSchedFromCardData_10Block(Dictionary<string, string> dicdata, ref PriceSched data)
        {
            // Null input, empty input, or a dictionary without the first monthly-fee key returns
            // false and leaves data unchanged.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001200"))
            {
                return false;
            }

            int latemp = 0;

            // A new PriceSched replaces the caller's object. Each price-item array is then
            // reallocated with 16 slots by GetPriceItemInt16FromCardData, and slots whose keys are
            // missing stay 0.
            data = new PriceSched();

            data.monthFees = new ushort[2];

            //10001200-月租费
            data.monthFees[0] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10001200"]);

            //10001204-月租费2
            data.monthFees[1] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10001204"]);

            //10001208-阶梯嗲费
            GetPriceItemInt16FromCardData("10001208", "10001248", "1000128F", dicdata, ref data.monthStepFees);

            //10001248-月租费计费模式
            if (dicdata.ContainsKey("10001248"))
            {
                // Byte fields use the same rule as the client block: a value above 255 is capped
                // and a missing key gives 0.
                latemp = DataFormatProcessor.StringToInt(dicdata["10001248"], 0);
                latemp = latemp > 255 ? 255 : latemp;
                data.monthFeesOptions = (byte)latemp;
            }
            else
            {
                data.monthFeesOptions = 0;
            }

            //10001249-月租费分摊金额
            if (dicdata.ContainsKey("10001249"))
            {
                data.perMeterFees = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10001249"]);
            }
            else
            {
                data.perMeterFees = 0;
            }

            //1000124D-表计费模式
            if (dicdata.ContainsKey("1000124D"))
            {
                // The parsed mode is a short and is cast to ushort here. For example, text with
                // all 16 flags set gives -1, which becomes 65535 in pricing.
                data.pricing = (ushort)GetPriceModeShownFromCardData(dicdata["1000124D"]);
            }
            else
            {
                data.pricing = 0;
            }

            //1000124F-价格
            GetPriceItemInt16FromCardData("1000124F", "1000128F", "1000128F", dicdata, ref data.aPrice);

            //1000128F-阶梯量数
            GetPriceItemInt16FromCardData("1000128F", "100012CF", "1000128F", dicdata, ref data.aStepMax);

            // 2000-01-01 is used when the date key is missing. It is also handed to
            // GetDateTimeFromMeterData together with the full date-and-time pattern.
            DateTime minvalidtime = new DateTime(2000, 1, 1);

            //100012CF - 价格指定生效日期
            if (dicdata.ContainsKey("100012CF"))
            {
                data.appDate = DataFormatProcessor.GetDateTimeFromMeterData(dicdata["100012CF"], "yyyy/MM/dd HH:mm:ss", minvalidtime);
            }
            else
            {
                data.appDate = minvalidtime;
            }

            //100012D6-补贴百分比
            if (dicdata.ContainsKey("100012D6"))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata["100012D6"], 0);
                latemp = latemp > 255 ? 255 : latemp;
                data.swgPerCent = (byte)latemp;
            }
            else
            {
                data.swgPerCent = 0;
            }

            //100012D8-补贴固定金额
            if (dicdata.ContainsKey("100012D8"))
            {
                data.swgPrice = GetUIShownDataFromCardWriteData_Multiply100(dicdata["100012D8"]);
            }
            else
            {
                data.swgPrice = 0;
            }

            //100012DC-单价中包含户号参数量
            if (dicdata.ContainsKey("100012DC"))
            {
                latemp = DataFormatProcessor.StringToInt(dicdata["100012DC"], 0);
                latemp = latemp > 255 ? 255 : latemp;
                data.noOfUnitsIncludedInCalc = (byte)latemp;
            }
            else
            {
                data.noOfUnitsIncludedInCalc = 0;
            }

            return true;
        }

        #endregion PriceSched - 价格表

        #region Deductions - 抵扣信息

        //GetReadDIDataBeforeChargeCard
        private static void GetReadMeterDataForDeductions(ref List<string> readlist)
        {
            //10001400-抵扣信息块
            if (readlist.Contains("10001400"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10001400", "10001410", true, ref readlist);
        }

        //GetSetMeterDataBeforeChargeCard
        public static bool GetSetMeterDataFromDeductions(Deductions data, ref Dictionary<string, string> dicdata)
        {
            // A null Deductions object writes nothing. The monthly total is stored as double hex
            // at 10001400. The date at 10001408, eight past it, carries the time of day as well.
            // The month is written as decimal text.
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }

            #region 10001400-抵扣信息块

            //10001400-月度累计用电量
            dicdata["10001400"] = Get8BytesHexStringFromDouble(data.monthFees);

            //10001408-上次抵扣日期
            dicdata["10001408"] = data.appDate.ToString("yyyy/MM/dd HH:mm:ss");

            //1000140F-月抵扣月份
            dicdata["1000140F"] = data.month.ToString();

            #endregion 10001400-抵扣信息块

            return true;
        }

        //GetDeductionsFromMeterData
        private static bool GetDeductionsFromCardData(Dictionary<string, string> dicdata, ref Deductions data)
        {
            // Null input, empty input, or a dictionary without the total key returns false and
            // leaves data unchanged.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001400"))
            {
                return false;
            }

            // A new Deductions object replaces the caller's one. The total is rebuilt from its
            // eight-byte hex before the optional fields are read.
            data = new Deductions();

            //10001400-月度累计用电量
            data.monthFees = GetDoubleFrom8BytesHexString(dicdata["10001400"]);

            DateTime minvalidtime = new DateTime(2000, 1, 1);

            //10001408-上次抵扣日期
            if (dicdata.ContainsKey("10001408"))
            {
                // The date is parsed with the same pattern the writer emits. An unparsable or
                // missing date falls back to 2000-01-01.
                data.appDate = DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001408"], "yyyy/MM/dd HH:mm:ss", minvalidtime);
            }
            else
            {
                data.appDate = minvalidtime;
            }

            //1000140F-月抵扣月份
            if (dicdata.ContainsKey("1000140F"))
            {
                // The month is capped at 255 like the other byte fields, and a missing key gives
                // 0.
                int temp = DataFormatProcessor.StringToInt(dicdata["1000140F"], 0);
                temp = temp > 255 ? 255 : temp;
                data.month = (byte)temp;
            }
            else
            {
                data.month = 0;
            }

            //预留
            if (dicdata.ContainsKey("10001410"))
            {
                int temp = DataFormatProcessor.StringToInt(dicdata["10001410"], 0);
            }
            return true;
        }

        #endregion Deductions - 抵扣信息

        #region OffTimes - 断电时间信息

        //GetReadDIDataBeforeChargeCard
        private static void GetReadMeterDataForOffTimes(ref List<string> readlist)
        {
            //10001500-断电信息
            if (readlist.Contains("10001500"))
            {
                return;
            }
            // The off-times block is read from 10001500 through 1000151F, with the end key
            // included. That is the second holiday key the writer fills.
            GetReadDIList_StartDIToEndDI("10001500", "1000151F", true, ref readlist);
        }

        //GetSetMeterDataBeforeChargeCard
        public static bool GetSetMeterDataFromOffTimes(OffTimes data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            // Hours are written as two-digit text followed by ":00"; for example, 7 becomes
            // "07:00", and the reader parses the first two characters back. Both holiday keys are
            // built from the same month and day arrays, and each keeps only its own half of the
            // year.
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }

            #region 10001500-断电信息

            //10001500-工作日
            dicdata["10001500"] = GetCardDataForWorkDays(data.WrkDays);

            //10001501-断电-维持供电天数
            dicdata["10001501"] = data.CutOffTime.ToString();

            //10001502-断电-到期可透支衡量时间
            dicdata["10001502"] = data.GracePeriod.ToString();

            //10001503-断电-维持供电-开始时间(小时)
            dicdata["10001503"] = data.WEndHr.ToString("D2") + ":00";

            //10001505-断电-维持供电-结束时间(小时)
            dicdata["10001505"] = data.WStartHr.ToString("D2") + ":00";

            //10001507-一年中节假日设置参数 1-6月份
            dicdata["10001507"] = GetOneHalfYearHolidayForCardData(data.HolidayMonth, data.HolidayDay, true);

            //1000151F-一年中节假日设置参数 7-12月份
            dicdata["1000151F"] = GetOneHalfYearHolidayForCardData(data.HolidayMonth, data.HolidayDay, false);

            #endregion 10001500-断电信息

            return true;
        }

        //GetOffTimesFromMeterData
        private static bool GetOffTimesFromCardData(Dictionary<string, string> dicdata, ref OffTimes data)
        {
            // Null input, empty input, or a dictionary without the work-day key returns false and
            // leaves data unchanged.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001500"))
            {
                return false;
            }

            // A new OffTimes object replaces the caller's one. Its work-day byte comes from the
            // label list at 10001500, which must hold at least seven items.
            data = new OffTimes();

            //10001500-工作日
            data.WrkDays = GetShownDataForCardWorkDays(dicdata["10001500"]);

            int temp;

            //10001501-断电-维持供电天数
            if (dicdata.ContainsKey("10001501"))
            {
                // Each byte field is capped at 255, and a missing key gives 0.
                temp = DataFormatProcessor.StringToInt(dicdata["10001501"], 0);
                temp = temp > 255 ? 255 : temp;
                data.CutOffTime = (byte)temp;
            }
            else
            {
                data.CutOffTime = 0;
            }

            //10001502-断电-到期可透支衡量时间
            if (dicdata.ContainsKey("10001502"))
            {
                temp = DataFormatProcessor.StringToInt(dicdata["10001502"], 0);
                temp = temp > 255 ? 255 : temp;
                data.GracePeriod = (byte)temp;
            }
            else
            {
                data.GracePeriod = 0;
            }

            //10001503-断电-维持供电-开始时间(小时:格式是xx:00)
            if (dicdata.ContainsKey("10001503"))
            {
                // Only the first two characters are parsed, so "07:00" gives 7 and the ":00"
                // suffix is ignored.
                temp = DataFormatProcessor.StringToInt(dicdata["10001503"].Substring(0, 2), 0);
                temp = temp > 255 ? 255 : temp;
                data.WEndHr = (byte)temp;
            }
            else
            {
                data.WEndHr = 0;
            }

            //10001505-断电-维持供电-结束时间(小时:格式是xx:00)
            if (dicdata.ContainsKey("10001505"))
            {
                temp = DataFormatProcessor.StringToInt(dicdata["10001505"].Substring(0, 2), 0);
                temp = temp > 255 ? 255 : temp;
                data.WStartHr = (byte)temp;
            }
            else
            {
                data.WStartHr = 0;
            }

            //10001507-第一半年
            string firsthalfdata = dicdata.ContainsKey("10001507") ? dicdata["10001507"] : "";

            //1000151F-最后半年
            string lasthalfdata = dicdata.ContainsKey("1000151F") ? dicdata["1000151F"] : "";

            // A missing half arrives as an empty string and is skipped. When both halves are
            // empty, the holiday arrays are left as the new OffTimes object created them.
            GetOneYearHolidayShownDataFromCardDataByHalfData(firsthalfdata, lasthalfdata, ref data.HolidayMonth, ref data.HolidayDay);

            return true;
        }

        #endregion OffTimes - 断电时间信息

        #region ThisCreditInfo - 充值信息

        //GetReadDIDataBeforeChargeCard
        private static void GetReadMeterDataForThisCreditInfo(ref List<string> readlist)
        {
            //10001600-充值应急信息
            if (readlist.Contains("10001600"))
            {
                return;
            }
            // The credit block is read from 10001600 through 10001609: eight bytes of accumulated
            // credit, then the warning limit and the charge count.
            GetReadDIList_StartDIToEndDI("10001600", "10001609", true, ref readlist);
        }

        //GetSetMeterDataBeforeChargeCard
        public static bool GetSetMeterDataFromThisCreditInfo(ThisCreditInfo data, ref Dictionary<string, string> dicdata)
        {
            // A null credit object writes nothing. The accumulated amount is stored as double hex,
            // and the warning limit and the count are written as decimal text.
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }

            #region 10001600-充值应急信息

            //10001600-累计充值
            dicdata["10001600"] = Get8BytesHexStringFromDouble(data.chargeAmount);

            //10001608-透支到期报警金额
            dicdata["10001608"] = data.cutOffWarnLmt.ToString();

            //10001609-充值次数
            dicdata["10001609"] = data.chargeNo.ToString();

            #endregion 10001600-充值应急信息

            return true;
        }

        //GetThisCreditInfoFromMeterData
        private static bool GetThisCreditInfoFromCardData(Dictionary<string, string> dicdata, ref ThisCreditInfo data)
        {
            // Null input, empty input, or a dictionary without the accumulated-credit key returns
            // false and leaves data unchanged.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001600"))
            {
                return false;
            }

            data = new ThisCreditInfo();

            //10001600-累计充值
            data.chargeAmount = GetDoubleFrom8BytesHexString(dicdata["10001600"]);

            //10001608-透支到期报警金额
            if (dicdata.ContainsKey("10001608"))
            {
                // The warning limit is capped at 255, and a missing key gives 0.
                int temp = DataFormatProcessor.StringToInt(dicdata["10001608"], 0);
                temp = temp > 255 ? 255 : temp;
                data.cutOffWarnLmt = (byte)temp;
            }
            else
            {
                data.cutOffWarnLmt = 0;
            }

            //10001609-充值次数
            if (dicdata.ContainsKey("10001609"))
            {
                // The charge count is cast from int to uint without a cap, and a missing key gives
                // 0.
                data.chargeNo = (uint)DataFormatProcessor.StringToInt(dicdata["10001609"], 0);
            }
            else
            {
                data.chargeNo = 0;
            }

            return true;
        }

        #endregion ThisCreditInfo - 充值信息

        #region 卡内数据转换

        /// <summary>
        /// 获取价格表中的价格数据项的预写数据(UShort类型)
        /// </summary>
        /// <param name="startdi"></param>
        /// <param name="enddi"></param>
        /// <param name="itemlist"></param>
        /// <param name="startvolume"></param>
        /// <param name="dicdata"></param>
        /// <param name="systemcheck"></param>
        /// <param name="laststepindex"></param>
        //GetPriceItemMeterData
        private static void GetPriceItemCardData(string startdi, string enddi, ushort[] itemlist, string startvolume, ref Dictionary<string, string> dicdata, ref int laststepindex, bool systemcheck = true)
        {
            // An empty array writes nothing and leaves laststepindex unchanged.
            if (itemlist.Length < 1)
            {
                return;
            }

            // Only a range that begins at startvolume, which is 1000128F in every call here, is
            // written as plain integers. Every other range is divided by 100.
            bool checkhasvalue = (startdi == startvolume); //价格块的价格数据项名称和量数名称一致，表示是价格数据项部分

            string keystring = string.Empty;
            string key = startdi;

            int ditemp = 0;//DI项索引值的整形表示
            int ditempint16 = 0;//DI项的数据长度的整形表示

            // hasfound0 is set once in a quantity pass and then stays set, so every later item in
            // that pass is replaced as well.
            bool hasfound0 = false;//是否遇到后续为0的数据

            //循环价格步骤数
            for (int i = 0; i < itemlist.Length; i++)
            {
                //获取DI索引的int32值
                DataFormatProcessor.HexStringToInt32(key, ref ditemp, false);

                //获取该DI的数据长度
                ditempint16 = GetDIDataLength(key);

                //写数据值
                string copydata = itemlist[i].ToString();
                // For example, a price of 1234 is written as "12.34", while a step quantity of
                // 1234 stays "1234".
                if (!checkhasvalue)
                {
                    copydata = GetWriteDataValueFromUIShownData_Divide100(itemlist[i]);
                }

                // With systemcheck on, a quantity pass stores in laststepindex the first index
                // after 0 whose value is 0. In a price pass, each index at or past laststepindex
                // repeats the price at laststepindex, or the one before it when that price is 0.
                // With the default of 16 and at most 16 items, this price branch does not trigger.
                if (systemcheck)
                {
                    if (checkhasvalue)
                    {
                        if (!hasfound0 && i > 0 && itemlist[i] == 0)
                        {
                            hasfound0 = true;

                            //价格或量数中，从某个价格或量数为0开始一直到后面的元素都是0，假设是第0个元素，确保0是下标0，这儿这儿存的是0之前的下标i-1
                            laststepindex = i;
                        }
                    }
                    else
                    {
                        if (i >= laststepindex)
                        {
                            if (itemlist[laststepindex] == 0)
                            {
                                //则写数据值为割价格或量数最后一个值
                                copydata = GetWriteDataValueFromUIShownData_Divide100(itemlist[laststepindex - 1]);
                            }
                            else
                            {
                                //则写数据值为割价格或量数最后一个值
                                copydata = GetWriteDataValueFromUIShownData_Divide100(itemlist[laststepindex]);
                            }
                        }
                    }
                    // Once a zero quantity has been found, it and each later quantity are written
                    // as the Int16 made from the bytes {255, 255}.
                    if (hasfound0)
                    {
                        copydata = DataFormatProcessor.BytesToInt16(new byte[] { 255, 255 }, true).ToString();
                    }
                }

                // Keys already in the dictionary are kept. An earlier value is therefore not
                // overwritten by this pass, unlike the indexer writes used elsewhere.
                if (!dicdata.ContainsKey(key))
                {
                    dicdata.Add(key, copydata);
                }

                //迭代
                keystring = DataFormatProcessor.Int32ToHexString(ditemp + ditempint16, false);
                // The next key is the current key's numeric value plus its data length, formatted
                // back to hex. Reaching enddi stops the loop before enddi is written, and running
                // out of items also ends it. For example, if each key is 4 long, 10001208 steps to
                // 1000120C, and 16 items end exactly at 10001248.
                if (keystring == enddi)
                {
                    break;
                }
                key = keystring;
            }
        }

        /// <summary>
        /// 价格表中的价格数据项的预写数据解析（UShort类型）
        /// </summary>
        /// <param name="startdi"></param>
        /// <param name="enddi"></param>
        /// <param name="startvolume"></param>
        /// <param name="dicdata"></param>
        /// <param name="itemlist"></param>
        //GetPriceItemFromMeterData
        private static void GetPriceItemInt16FromCardData(string startdi, string enddi, string startvolume, Dictionary<string, string> dicdata, ref ushort[] itemlist)
        {
            // Exactly 16 slots are allocated whatever the range. A range with fewer keys leaves
            // the trailing slots at 0, and a longer one stops after slot 16.
            itemlist = new ushort[16];

            // Quantities are read as rounded integers clamped to 0 to 65535; for example, "12.6"
            // gives 13. Prices go through the ×100 conversion instead.
            bool checkhasvalue = (startdi == startvolume);

            string keystring = string.Empty;
            string key = startdi;

            int ditemp = 0;
            int ditempint16 = 0;
            for (int i = 0; i < 16; i++)
            {
                //获取DI索引的int32值
                DataFormatProcessor.HexStringToInt32(key, ref ditemp, false);

                //获取该DI的数据长度
                ditempint16 = GetDIDataLength(key);

                // A missing key leaves its slot at 0 but still moves on to the next key, so the
                // later slots stay aligned with their keys.
                if (dicdata.ContainsKey(key))
                {
                    if (checkhasvalue)
                    {
                        int temp = (int)Math.Round(DataFormatProcessor.StringToDouble(dicdata[key]), 0);
                        if (temp < 0)
                        {
                            itemlist[i] = 0;
                        }
                        else if (temp > 65535)
                        {
                            itemlist[i] = ushort.MaxValue;
                        }
                        else
                        {
                            itemlist[i] = (ushort)temp;
                        }
                    }
                    else
                    {
                        itemlist[i] = GetUIShownDataFromCardWriteData_Multiply100(dicdata[key]);
                    }
                }

                //迭代
                keystring = DataFormatProcessor.Int32ToHexString(ditemp + ditempint16, false);
                if (keystring == enddi)
                {
                    break;
                }
                key = keystring;
            }
        }

        /// <summary>
        /// 从mode中每2个位解释计费方式（计费方式列表中会添加相应的计费方式）
        /// </summary>
        /// <param name="mode">byte格式的计费方式</param>
        /// <param name="modedatalist">计费方式中文描述列表，从索引8开始添加解释的mode数据到列表中</param>
        //PriceSchedPricingModeRemarkOne
        private static void GetperPricingModeData(byte mode, ref List<string> modedatalist)
        {
            // A null list is created here, so callers may pass null.
            if (modedatalist == null)
            {
                modedatalist = new List<string>();
            }

            #region 解析方式：mode 值 0 按月定值（不累积）1 按年累积（每年从1月1日开始累计）

            // One label is added for each boolean ByteToBooleanArray returns, in its order: false
            // gives NonCumulative and true gives Cumulative.
            bool[] per1bits = DataFormatProcessor.ByteToBooleanArray(mode);
            foreach (var item in per1bits)
            {
                String datastring = !item ? "NonCumulative" : "Cumulative";
                modedatalist.Add(datastring);
            }

            #endregion 解析方式：mode 值 0 按月定值（不累积）1 按年累积（每年从1月1日开始累计）
        }

        /// <summary>
        /// 将价格表界面显示的表计算费模式数据转化为预写带预写DI表示的数据项数据
        /// </summary>
        /// <param name="pricing"></param>
        //PriceSchedPricingModeShown_2_DIData
        private static string GetPriceModeCardData(ushort pricing)
        {
            // Int16ToBytes splits pricing into two bytes using the true flag. Byte 0 is labelled
            // first and byte 1 second, so the result should be 16 labels joined by ';'. Any other
            // count gives an empty string, which the reader turns back into 0.
            byte[] per2bytes = null;
            DataFormatProcessor.Int16ToBytes(pricing, ref per2bytes, true);
            List<string> modedatalist = new List<string>();
            GetperPricingModeData(per2bytes[0], ref modedatalist);
            GetperPricingModeData(per2bytes[1], ref modedatalist);
            if (modedatalist.Count != 16)//个数和价格表阶梯个数一致
            {
                return "";
            }
            return DataFormatProcessor.ListToString(modedatalist, ";");
        }

        /// <summary>
        /// 解析计费方式
        /// </summary>
        /// <param name="showndata"></param>
        //PriceSchedPricingModeShown_2_UPDataFromDI
        private static short GetPriceModeShownFromCardData(string showndata)
        {
            // Null or empty text gives 0. So does any text that does not split into exactly 16
            // items.
            if (string.IsNullOrEmpty(showndata))
            {
                return 0;
            }

            List<string> datalist = new List<string>();
            if (!DataFormatProcessor.StringToList(showndata, ";", ref datalist, true, true)
                || datalist.Count != 16)
            {
                return 0;
            }

            byte[] per2bytes = new byte[2];
            bool[] per1bits = new bool[8];
            // Items 0 to 7 build byte 0 and items 8 to 15 build byte 1. Any label other than
            // NonCumulative counts as set. The byte is rebuilt on every pass, so only its value
            // after the last item is kept.
            for (int i = 0; i < 8; i++)
            {
                bool data = datalist[i] == "NonCumulative" ? false : true;
                per1bits[i] = data;
                per2bytes[0] = DataFormatProcessor.BooleanArrayToByte(per1bits);
            }
            per1bits = new bool[8];
            for (int i = 8; i < datalist.Count; i++)
            {
                bool data = datalist[i] == "NonCumulative" ? false : true;
                per1bits[i - 8] = data;
                per2bytes[1] = DataFormatProcessor.BooleanArrayToByte(per1bits);
            }

            // The two bytes are joined with the same true flag that GetPriceModeCardData uses when
            // splitting. The result is cast to a short, which the caller widens to ushort.
            return (Int16)DataFormatProcessor.BytesToInt16(per2bytes, true);
        }

        /// <summary>
        /// 将double类型数据转化为8字节
        /// </summary>
        /// <param name="datadouble"></param>
        /// <returns></returns>
        //GetString8BytesFromDouble
        public static string Get8BytesHexStringFromDouble(double datadouble)
        {
            // BitConverter gives the bytes in the machine's byte order; for example, 1.0 is 00 00
            // 00 00 00 00 F0 3F on a little-endian machine. The reader passes the same true flag
            // to HexStringToBytes.
            return DataFormatProcessor.BytesToHexString(BitConverter.GetBytes(datadouble), true);
        }

        /// <summary>
        /// 将8字节转化为Double类型数据
        /// </summary>
        /// <param name="datahexstr"></param>
        /// <returns></returns>
        //GetDouble8BytesFromString8Bytes
        public static double GetDoubleFrom8BytesHexString(string datahexstr)
        {
            byte[] lestr = DataFormatProcessor.HexStringToBytes(datahexstr, true);
            return BitConverter.ToDouble(lestr, 0);
        }

        /// <summary>
        /// 字符串类型转为UInt32
        /// </summary>
        /// <param name="datastr"></param>
        /// <returns></returns>
        //GetPriceItemUInt32Long
        private static uint GetUInt32FromDataString(string datastr)
        {
            // The text is parsed as a double and truncated to uint. For example, "1234567890"
            // stays 1234567890 and "12.9" gives 12.
            return (uint)DataFormatProcessor.StringToDouble(datastr);
        }

        /// <summary>
        /// 将UShort数据按照2位小数数据/100转化为预写的double数值转为string类型（或者string类型的数据转为预写或解析的数据）
        /// </summary>
        /// <param name="uidata"></param>
        private static string GetWriteDataValueFromUIShownData_Divide100(ushort uidata)
        {
            //数据值除以100先转为存到卡内的double数值然后转换为string字符串
            return ((Double)(Decimal.Divide((decimal)uidata, 100))).ToString();
        }

        /// <summary>
        /// 将解析后的Double数据按照2位小数数*100据转化为UShor类型（或者string类型的数据转为预写或解析的数据）
        /// </summary>
        /// <param name="carddata"></param>
        /// <returns></returns>
        private static ushort GetUIShownDataFromCardWriteData_Multiply100(string carddata)
        {
            // The parsed value is capped at 655.35 so that ×100 fits a ushort. "12.34" gives 1234,
            // "700" gives 65535, and "12.345" truncates to 1234.
            double tprice = DataFormatProcessor.StringToDouble(carddata);
            tprice = tprice > 655.35 ? 655.35 : tprice;
            return ((ushort)(Decimal.Multiply(new decimal(tprice), 100)));
        }

        /// <summary>
        /// 插入卡片界面的工作日数据转字符串显示
        /// </summary>
        /// <param name="wrk"></param>
        //GetStringForCardWorkDays
        private static string GetCardDataForWorkDays(byte wrk)
        {
            // The bits are reversed first. Booleans 6 down to 1, then boolean 7, are labelled Yes
            // or No, which gives seven items separated by ';'. Boolean 0 is not written.
            CommonCompute.ReverseBitsInByte(ref wrk);
            bool[] weeks = DataFormatProcessor.ByteToBooleanArray(wrk);
            List<String> worklist = new List<string>();
            String data = "";
            for (int i = weeks.Length - 2; i > 0; i--)
            {
                data = weeks[i] ? "Yes" : "No";
                worklist.Add(data);
            }
            data = weeks[7] ? "Yes" : "No";
            worklist.Add(data);
            return DataFormatProcessor.ListToString(worklist, ';');
        }

        /// <summary>
        /// 将插入卡片界面的工作日数据（字符串）解析
        /// </summary>
        /// <param name="wrkcarddata"></param>
        //GetWorkdaysArrayFromCardWorkDaysData
        private static byte GetShownDataForCardWorkDays(string wrkcarddata)
        {
            // At least seven items are expected. Items 0 to 5 fill booleans 6 down to 1 and item 6
            // fills boolean 7, with "Yes" stored as false and any other text as true. Boolean 0
            // stays false.
            bool[] bits = new bool[8];
            List<string> worklist = new List<string>();
            DataFormatProcessor.StringToList(wrkcarddata, ';', ref worklist, true, true);
            bool data = false;
            for (int i = 0; i < 6; i++)
            {
                data = worklist[i] == "Yes" ? false : true;
                bits[bits.Length - 2 - i] = data;
            }
            bits[7] = worklist[6] == "Yes" ? false : true;
            return DataFormatProcessor.BooleanArrayToByte(bits);
        }

        /// <summary>
        /// 解析一个月中的节假日设置参数
        /// </summary>
        /// <param name="onemongthBytes">节假日设置参数</param>
        /// <param name="maxdaycount">指定月最大的天数</param>
        private static List<int> GetHolidayDate_OneMonth(byte[] onemongthBytes, int maxdaycount)
        {
            // Bit i of the four bytes marks day i+1. Only the first maxdaycount bits are checked,
            // so in a 28-day February bits 28 to 31 are ignored.
            List<int> daylist = new List<int>();

            //该月中第几天有效
            for (int i = 0; i < maxdaycount; i++)
            {
                if (CommonCompute.GetBitValue(onemongthBytes, i))
                {
                    daylist.Add(i + 1);
                }
            }
            return daylist;
        }

        //根据日集合获取一个月的节假日设置参数
        private static byte[] GetHolidaySetParameterByte_OneMonth(List<int> daylist)
        {
            // Day 1 sets bit 0 and day 31 sets bit 30 of the four-byte mask. A repeated day just
            // sets the same bit again.
            byte[] onemongthBytes = new byte[4];
            foreach (var day in daylist)
            {
                CommonCompute.SetBitValue(onemongthBytes, day - 1, true);
            }
            return onemongthBytes;
        }

        private static List<DateTime> GetOneYearHolidayDateTime(byte[] monthlist, byte[] daylist)
        {
            // Null arrays give null, which GetOneHalfYearHolidayForCardData turns into its default
            // value.
            if (monthlist == null || daylist == null)
            {
                return null;
            }

            List<DateTime> olddata = new List<DateTime>();
            // Months and days are each cut at their first 0 or out-of-range entry, then paired by
            // position and dated in the current year. For example, months {3, 3, 0} with days {8,
            // 15, 0} give 8 March and 15 March.
            List<int> mongths = GetHolidayIntList(monthlist, 12);
            List<int> days = GetHolidayIntList(daylist, 32);
            for (int i = 0; i < mongths.Count; i++)
            {
                DateTime time = new DateTime(DateTime.Now.Year, mongths[i], days[i]);
                olddata.Add(time);
            }
            return olddata;
        }

        /// <summary>
        /// 节假日时间数据转为整形的集合
        /// </summary>
        /// <param name="timebytes"></param>
        /// <returns></returns>
        private static List<int> GetHolidayIntList(byte[] timebytes, int maxtime)
        {
            // Zero works as a terminator: everything after the first 0, or after the first value
            // above maxtime, is dropped.
            List<int> timelist = new List<int>();
            for (int i = 0; i < timebytes.Length; i++)
            {
                int timeint = timebytes[i];
                if (timeint == 0 || timeint > maxtime)
                {
                    break;
                }
                timelist.Add(timeint);
            }

            return timelist;
        }

        /// <summary>
        /// 将一年中的节假日从int数组转为byte数组
        /// </summary>
        /// <param name="timelist">检查过是否有超过最大值的int整数值</param>
        /// <returns></returns>
        private static byte[] GetHolidayBytes(List<int> timelist)
        {
            // The result is always 25 bytes, zero-padded after the last value, so a shorter list
            // is followed by the zero terminator that GetHolidayIntList stops at.
            byte[] timebytes = new byte[25];

            for (int i = 0; i < timelist.Count; i++)
            {
                timebytes[i] = (byte)timelist[i];
            }
            return timebytes;
        }

        /// <summary>
        /// 获取卡片界面半年的节假日日期的解析数据
        /// </summary>
        /// <param name="isfirst">是否是前半年</param>
        /// <param name="shownstr">卡片上的数据值</param>
        /// <param name="mongthintlist">月份数据集合</param>
        /// <param name="dayintlist">日数据集合</param>
        //GetFirstHalfYearHolidayDateFromCardParameter
        private static bool GetHalfYearHolidayDateFromCardParameter(bool isfirst, string shownstr, ref List<int> mongthintlist, ref List<int> dayintlist)
        {
            // An empty half returns false without touching either list.
            if (string.IsNullOrEmpty(shownstr))
            {
                return false;
            }

            if (mongthintlist == null)
            {
                mongthintlist = new List<int>();
            }

            if (dayintlist == null)
            {
                dayintlist = new List<int>();
            }

            // FixHolidayData is applied to the decoded bytes, and the result must be exactly 24
            // bytes, four for each of the six months. Any other length returns false.
            byte[] fulldata = DataFormatProcessor.HexStringToBytes(shownstr, true);
            fulldata = Melvoro645ProtocolBase.FixHolidayData(fulldata);
            if (fulldata.Length != 24)
            {
                return false;
            }

            //6个月的节假日数据
            for (int i = 0; i < 6; i++)
            {
                int month = isfirst ? i + 1 : i + 7;
                // Both lists can be shared with the other half-year call, so this 25-entry cap
                // covers the whole year and matches the 25 bytes of GetHolidayBytes.
                if (mongthintlist.Count >= 25)
                {
                    break;
                }
                byte[] daydatabytes = new byte[4];
                // Month i of the half starts at byte i*4. Days past that month's length in the
                // current year are ignored.
                Array.Copy(fulldata, i * 4, daydatabytes, 0, daydatabytes.Length);
                int currentdaycount = DateTime.DaysInMonth(DateTime.Now.Year, month);
                List<int> daylist = GetHolidayDate_OneMonth(daydatabytes, currentdaycount);
                if (daylist != null && daylist.Count >= 1)
                {
                    foreach (int day in daylist)
                    {
                        if (dayintlist.Count >= 25)
                        {
                            break;
                        }
                        mongthintlist.Add(month);
                        dayintlist.Add(day);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取卡片格式半年的节假日设置参数
        /// </summary>
        /// <param name="isfirst"></param>
        /// <param name="dic_holidayday"></param>
        /// <returns>卡片上的格式</returns>
        //GetHolidaySetParameter_OneHalfYear
        private static string GetHolidaySetParameter_OneHalfYear(bool isfirst, Dictionary<int, List<int>> dic_holidayday)
        {
            // The buffer holds 24 bytes, four per month. Months without holidays stay zero before
            // FixHolidayData is applied and the result is hex-encoded.
            byte[] halfyearBytes = new byte[6 * 4];

            //月份1-6,7-12
            for (int i = 0; i < 6; i++)
            {
                int month = isfirst ? i + 1 : i + 7;
                if (dic_holidayday.ContainsKey(month))
                {
                    Array.Copy(GetHolidaySetParameterByte_OneMonth(dic_holidayday[month]), 0, halfyearBytes, i * 4, 4);
                }
            }
            halfyearBytes = Melvoro645ProtocolBase.FixHolidayData(halfyearBytes);
            return DataFormatProcessor.BytesToHexString(halfyearBytes, true);
        }

        /// <summary>
        /// 获取卡片界面半年的节假日日期的预写数据
        /// </summary>
        /// <param name="holidaymonthlist">月份数据集合</param>
        /// <param name="holidaydaylist">日数据集合</param>
        /// <param name="isfirst">是否是前半年</param>
        /// <returns>卡片上的格式</returns>
        //GetHalfYearHolidayWriteDataFromCardParameter
        private static string GetOneHalfYearHolidayForCardData(byte[] holidaymonthlist, byte[] holidaydaylist, bool isfirst)
        {
            //默认值
            byte[] halfyearBytes = new byte[24];
            // The default is 24 bytes passed through ReverseBitsInBytes and hex-encoded. It is
            // returned for null arrays, for a null date list and for an empty month map.
            CommonCompute.ReverseBitsInBytes(halfyearBytes);
            string defaultvalue = DataFormatProcessor.BytesToHexString(halfyearBytes, true);

            if (holidaymonthlist == null || holidaydaylist == null)
            {
                return defaultvalue;
            }

            //获取节假日日期数据集合
            var tempdata = GetOneYearHolidayDateTime(holidaymonthlist, holidaydaylist);
            if (tempdata == null)
            {
                return defaultvalue;
            }

            //从基本数据得到的月到日的Hashtable
            Dictionary<int, List<int>> dic_holidayday = new Dictionary<int, List<int>>();
            // Dates are grouped by month, with repeated days dropped. The whole year is grouped
            // here, and GetHolidaySetParameter_OneHalfYear later keeps only months 1 to 6 or 7 to
            // 12.
            foreach (var item in tempdata)
            {
                int month = item.Month;
                int day = item.Day;
                if (dic_holidayday.ContainsKey(month))
                {
                    if (!dic_holidayday[month].Contains(day))
                    {
                        dic_holidayday[month].Add(day);
                    }
                }
                else
                {
                    List<int> templist = new List<int>();
                    templist.Add(day);
                    dic_holidayday.Add(month, templist);
                }
            }

            // Arrays with no valid pair, such as ones that start with 0, give the default value.
            if (dic_holidayday.Count < 1)
            {
                return defaultvalue;
            }

            return GetHolidaySetParameter_OneHalfYear(isfirst, dic_holidayday);
        }

        /// <summary>
        /// 解析卡片界面半年的节假日设置参数
        /// </summary>
        /// <param name="isfirst"></param>
        /// <param name="cardata"></param>
        /// <param name="holidaymonthlist"></param>
        /// <param name="holidaydaylist"></param>
        //GetHalfYearHolidayShownDataFromCardData
        private static bool GetOneHalfYearHolidayShownDataFromCardData(bool isfirst, string cardata, ref byte[] holidaymonthlist, ref byte[] holidaydaylist)
        {
            // One half is parsed into new lists. The ref arrays are filled only on success; on
            // failure they keep whatever they held before.
            if (string.IsNullOrEmpty(cardata))
            {
                return false;
            }
            List<int> daylist = new List<int>();
            List<int> monthlist = new List<int>();
            if (!GetHalfYearHolidayDateFromCardParameter(isfirst, cardata, ref monthlist, ref daylist))
            {
                return false;
            }
            //卡数据的格式
            holidaymonthlist = GetHolidayBytes(monthlist);
            holidaydaylist = GetHolidayBytes(daylist);
            return true;
        }

        /// <summary>
        /// 合并上半年和下半年的数据为一年的数据
        /// </summary>
        /// <param name="firsthalfdata"></param>
        /// <param name="lasthalfdata"></param>
        /// <param name="holidaymonthlist"></param>
        /// <param name="holidaydaylist"></param>
        public static bool GetOneYearHolidayShownDataFromCardDataByHalfData(string firsthalfdata, string lasthalfdata, ref byte[] holidaymonthlist, ref byte[] holidaydaylist)
        {
            // Returns false only when both halves are empty. Otherwise it returns true, even if
            // one half is malformed and adds nothing.
            if (string.IsNullOrEmpty(firsthalfdata) && string.IsNullOrEmpty(lasthalfdata))
            {
                return false;
            }

            List<int> daylist = new List<int>();
            List<int> monthlist = new List<int>();
            // The first half adds months 1 to 6 before the second adds 7 to 12, and days within a
            // month come out in ascending order. The resulting arrays are therefore in date order.
            GetHalfYearHolidayDateFromCardParameter(true, firsthalfdata, ref monthlist, ref daylist);
            GetHalfYearHolidayDateFromCardParameter(false, lasthalfdata, ref monthlist, ref daylist);
            holidaymonthlist = GetHolidayBytes(monthlist);
            holidaydaylist = GetHolidayBytes(daylist);
            return true;
        }

        #endregion 卡内数据转换
        #region 通用方法

        /// <summary>
        /// 获取和修改从开始到结束的数据标识
        /// </summary>
        /// <param name="startdi"></param>
        /// <param name="enddi"></param>
        /// <param name="hasenddi"></param>
        /// <param name="readlist"></param>
        //GetAllDICrossStartDIAndEndDI
        public static void GetReadDIList_StartDIToEndDI(string startdi, string enddi, bool hasenddi, ref List<string> readlist)
        {
            // A null list is created here. Keys already listed are skipped, so the list stays free
            // of duplicates.
            if (readlist == null)
            {
                readlist = new List<string>();
            }

            string keystring = string.Empty;
            string key = startdi;

            int ditemp = 0;//DI项索引值的整形表示
            int ditempint16 = 0;//DI项的数据长度的整形表示
            int index = 0;//循环控制

            // The walk steps in the same way as GetPriceItemCardData, by adding each key's data
            // length. It stops only when the next key equals enddi, which is added when hasenddi
            // is true. enddi must therefore be reachable from startdi and spelled exactly as
            // Int32ToHexString formats it.
            while (true)
            {
                //获取DI索引的int32值
                DataFormatProcessor.HexStringToInt32(key, ref ditemp, false);

                //获取该DI的数据长度
                ditempint16 = GetDIDataLength(key);

                if (!readlist.Contains(key))
                {
                    readlist.Add(key);
                }

                //迭代
                keystring = DataFormatProcessor.Int32ToHexString(ditemp + ditempint16, false);

                if (keystring == enddi)
                {
                    if (hasenddi && !readlist.Contains(keystring))
                    {
                        readlist.Add(keystring);
                    }
                    break;
                }
                key = keystring;

                index++;
            }
        }

        /// <summary>
        /// 获取一个数据标识在DI协议里定义的长度
        /// </summary>
        /// <param name="di"></param>
        //GetDIDataItemLength
        public static int GetDIDataLength(string di)
        {
            // An empty identifier, or one that DIParameters does not know, gives length 0.
            if (string.IsNullOrEmpty(di))
            {
                return 0;
            }

            DIIndex lediindex = DIParameters.GetDIIndexByDI(di);
            if (lediindex == null)
            {
                return 0;
            }

            return lediindex.DataLength;
        }

        #endregion 通用方法
        #endregion 参数与上下键读数据数字标识表

        #endregion User Card - One Price Scheme
    }
}
