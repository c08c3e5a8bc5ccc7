/*
 * Converts between typed meter objects and the DI-keyed string dictionaries that card packages
 * carry, for user, maintenance, configuration and data-collection cards. The typed objects cover
 * client ID, meter ID, price schedules, deductions, off times, credit info, readings, balances and
 * meter state. Write-side builders fill a Dictionary<string,string> passed by ref, where each DI
 * key maps to decimal text, a date string, an 8-byte double in hex, or an empty string for action
 * DIs. Read-side parsers look for a group's start DI, walk the following DIs with
 * Melvoro645ProtocolBase.NextDI or DI data lengths, clamp numbers into byte or ushort ranges and
 * default missing fields to 0 or 2000-01-01. Before a card is made, GetCardMakeData_SetMeterData
 * sorts the dictionary by numeric DI into parallel DI and data lists. After the card returns, the
 * pack-index methods find each action's package so GetActionsTypeResult can grade it by its
 * ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BridaNo
{
    /// <summary>
    /// 协议DI操作类
    /// </summary>
    public class CommDIProtocolManager
    {
        #region 用户卡

        #region 写数据

        /// <summary>
        /// 获取规格为One Price Scheme的设置DI/Data数据对象
        /// </summary>
        /// <param name="setActivityType">是否设定预设客标</param>
        /// <param name="clientID">预设客标：见ClientID对象</param>
        /// <param name="is20block_clientID">客标DI是否为20块规格</param>
        /// <param name="setMeterID">是否设定预设表号</param>
        /// <param name="meterID">预设表号：见MeterID对象</param>
        /// <param name="is20block_meterID">表号DI是否为20块规格</param>
        /// <param name="setPriceSched">是否设定预设价格</param>
        /// <param name="priceSch">预设价格：见PriceSched对象</param>
        /// <param name="setDeductions">是否设定预设扣费</param>
        /// <param name="deduction">预设扣费：见Deductions对象</param>
        /// <param name="setOffTimes">是否设定预设工作日</param>
        /// <param name="offTimes">预设工作日：见OffTimes对象</param>
        /// <param name="setThisCreditInfo">是否设定预设充值信息</param>
        /// <param name="thisCredit">预设充值信息：见ThisCreditInfo对象</param>
        /// <param name="setOverDraftCredit">是否设定透支信用点</param>
        /// <param name="overDraftCredit">透支信用点：单位为千瓦时</param>
        /// <param name="readdilist">回抄的DI对象</param>
        /// <returns>设置的DI/Data数据对象</returns>
        public static Dictionary<string, string> GetSetMeterDIData_UserCard_OnePriceScheme(
            bool setActivityType, ClientID clientID, bool is20block_clientID,
            bool setMeterID, MeterID meterID, bool is20block_meterID, bool setPriceSched, 
            PriceSched priceSch, bool setDeductions, Deductions deduction,
            bool setOffTimes, OffTimes offTimes, bool setThisCreditInfo, 
            ThisCreditInfo thisCredit, bool setOverDraftCredit, double overDraftCredit,
            ref List<string> readdilist)
        {
            // Every builder below adds its own DI group to this one dictionary, so a group whose
            // flag is off simply leaves its keys absent, and all keys are later sorted together by
            // GetCardMakeData_SetMeterData.
            Dictionary<string, string> setdatadic = new Dictionary<string, string>();
            // readdilist is replaced rather than appended to, so whatever list the caller passed
            // in is discarded; GetUserCardReadDIList below rebuilds it again anyway.
            readdilist = new List<string>();
            // The client group is written even when setActivityType is false; then only the client
            // number goes in at the start DI and the following client DIs are left out. The
            // 20-block flag only switches the start DI between the two ranges.
            GetSetMeterDataInformationFromClientID(is20block_clientID ? "10002000" : "10001000", setActivityType, clientID, ref setdatadic);
            if (setMeterID)
            {
                GetSetMeterDataInformationFromMeterID(is20block_meterID ? "10002100" : "10001100", meterID, ref setdatadic);
            }
            if (setPriceSched)
            {
                // The one-price user card writes the 10-block schedule at the 100012xx DIs, while
                // the two-price variant writes the 100022xx range.
                GetSetMeterDataFromPriceSched_10Block(priceSch, ref setdatadic);
            }
            if (setDeductions)
            {
                GetSetMeterDataFromDeductions(deduction, ref setdatadic);
            }
            if (setOffTimes)
            {
                GetSetMeterDataFromOffTimes(offTimes, ref setdatadic);
            }
            if (setThisCreditInfo)
            {
                GetSetMeterDataFromThisCreditInfo(thisCredit, ref setdatadic);
            }
            if (setOverDraftCredit)
            {
                // Overdraft credit is stored as the raw 8-byte double in hex, the encoding that
                // GetDoubleFrom8BytesHexString decodes on the readback side. Add throws on a
                // duplicate key, and no earlier helper writes 10001700.
                setdatadic.Add("10001700", Get8BytesHexStringFromDouble(overDraftCredit));
            }
            // checkaction is false, so the set* flags have no effect on the result and every
            // readback group is requested.
            GetUserCardReadDIList(false, setActivityType, setMeterID, setPriceSched, setDeductions, setOffTimes, setThisCreditInfo, setOverDraftCredit, ref readdilist);
            return setdatadic;
        }

        /// <summary>
        /// 获取用户卡写数据的DI/Data数据对象
        /// </summary>
        /// <param name="setActivityType">是否设定预设客标</param>
        /// <param name="clientID">预设客标：见ClientID对象</param>
        /// <param name="is20block_clientID">客标DI是否为20块规格</param>
        /// <param name="setMeterID">是否设定预设表号</param>
        /// <param name="meterID">预设表号：见MeterID对象</param>
        /// <param name="is20block_meterID">表号DI是否为20块规格</param>
        /// <param name="setPriceSched">是否设定预设价格</param>
        /// <param name="priceSch">预设价格：见PriceSched对象</param>
        /// <param name="subpriceSch">预设价格：见PriceSched对象</param>
        /// <param name="setDeductions">是否设定预设扣费</param>
        /// <param name="deduction">预设扣费：见Deductions对象</param>
        /// <param name="setOffTimes">是否设定预设工作日</param>
        /// <param name="offTimes">预设工作日：见OffTimes对象</param>
        /// <param name="setThisCreditInfo">是否设定预设充值信息</param>
        /// <param name="thisCredit">预设充值信息：见ThisCreditInfo对象</param>
        /// <param name="setOverDraftCredit">是否设定透支信用点</param>
        /// <param name="overDraftCredit">透支信用点：单位为千瓦时</param>
        /// <param name="readdilist">回抄的DI对象</param>
        /// <returns>写数据的DI/Data数据</returns>
        public static Dictionary<string, string> GetSetMeterDIData_UserCard_2PriceScheme(
           bool setActivityType, ClientID clientID, bool is20block_clientID,
           bool setMeterID, MeterID meterID, bool is20block_meterID, bool setPriceSched,
           PriceSched priceSch, bool setSubPriceSched, PriceSched subpriceSch, 
           bool setDeductions, Deductions deduction, bool setOffTimes, OffTimes offTimes,
           bool setThisCreditInfo, ThisCreditInfo thisCredit, 
           bool setOverDraftCredit, double overDraftCredit,
           ref List<string> readdilist)
        {
            Dictionary<string, string> setdatadic = new Dictionary<string, string>();
            readdilist = new List<string>();
            GetSetMeterDataInformationFromClientID(is20block_clientID ? "10002000" : "10001000", setActivityType, clientID, ref setdatadic);
            if (setMeterID)
            {
                GetSetMeterDataInformationFromMeterID(is20block_meterID ? "10002100" : "10001100", meterID, ref setdatadic);
            }
            if (setPriceSched)
            {
                // The main schedule goes to the 100022xx range and the reserve schedule below to
                // 100023xx; both use the same 20-block offsets inside their range, so they can
                // share one dictionary.
                GetSetMeterDataFromPriceSched_20Block(priceSch, ref setdatadic);
            }
            if (setSubPriceSched)
            {
                GetSetMeterDataFromPriceSched_ReservePriceScheme_20Block(subpriceSch, ref setdatadic);
            }
            if (setDeductions)
            {
                GetSetMeterDataFromDeductions(deduction, ref setdatadic);
            }
            if (setOffTimes)
            {
                GetSetMeterDataFromOffTimes(offTimes, ref setdatadic);
            }
            if (setThisCreditInfo)
            {
                GetSetMeterDataFromThisCreditInfo(thisCredit, ref setdatadic);
            }
            if (setOverDraftCredit)
            {
                setdatadic.Add("10001700", Get8BytesHexStringFromDouble(overDraftCredit));
            }

            // setSubPriceSched is not passed to GetUserCardReadDIList, so the readback list built
            // here does not contain the reserve range 10002300..100023DC.
            GetUserCardReadDIList(false, setActivityType, setMeterID, setPriceSched, setDeductions, setOffTimes, setThisCreditInfo, setOverDraftCredit, ref readdilist);
            return setdatadic;
        }
        #endregion

        #region 读数据
        /// <summary>
        /// 获取用户卡回抄读的DI/Data数据对象
        /// </summary>
        /// <param name="checkaction">是否检查动作节点</param>
        /// <param name="setActivityType">是否设定预设客标</param>
        /// <param name="setMeterID">是否设定预设表号</param>
        /// <param name="setPriceSched">是否设定预设价格</param>
        /// <param name="setDeductions">是否设定预设扣费</param>
        /// <param name="setOffTimes">是否设定预设工作日</param>
        /// <param name="setThisCreditInfo">是否设定预设充值信息</param>
        /// <param name="setOverDraftCredit">是否设定透支信用点</param>
        /// <param name="readdilist">回抄的DI对象</param>
        public static void GetUserCardReadDIList(
           bool checkaction,bool setActivityType, bool setMeterID, bool setPriceSched, 
           bool setDeductions, bool setOffTimes,  bool setThisCreditInfo,
           bool setOverDraftCredit, ref List<string> readdilist)
        {
            // The list is rebuilt from scratch. Each group helper then checks for its group's
            // start DI, so a group is appended at most once even if two paths ask for it.
            readdilist = new List<string>();
            // With checkaction false every group is read back. With checkaction true a group is
            // read back only when it was not being set; for example checkaction=true with
            // setMeterID=true skips the meter range 10002100..10002109.
            if (!checkaction || checkaction && (!setActivityType))
            {
                GetReadMeterDataForClientID(ref readdilist);
            }
            if (!checkaction || checkaction && (!setMeterID))
            {
                GetReadMeterDataForMeterID(ref readdilist);
            }
            if (!checkaction || checkaction && (!setPriceSched))
            {
                // Price readback always uses the 20-block range 10002200..100022DC, whichever
                // schedule layout the write used.
                GetReadMeterDataForPriceSched_20Block(ref readdilist);
            }
            if (!checkaction || checkaction && (!setDeductions))
            {
                GetReadMeterDataForDeductions(ref readdilist);
            }

            if (!checkaction || checkaction && (!setOffTimes))
            {
                GetReadMeterDataForOffTimes(ref readdilist);
            }
            if (!checkaction || checkaction && (!setThisCreditInfo))
            {
                GetReadMeterDataForThisCreditInfo(ref readdilist);
            }
            // The overdraft DI is added regardless of the flags; the Contains check only keeps it
            // from being listed twice.
            if (!readdilist.Contains("10001700"))
            {
                readdilist.Add("10001700");//透支信用点
            }
            // The readings range 10001800..10001810 and the balance range 10001900..10001927 are
            // always appended with their end DI included; CardDataProtocol expands each start/end
            // pair into the individual DIs.
            GetReadDIList_StartDIToEndDI("10001800", "10001810", true, ref readdilist);
            GetReadDIList_StartDIToEndDI("10001900", "10001927", true, ref readdilist);
            // The check looks only at the start DI, so the whole event range is skipped when
            // 10001A00 is already in the list.
            if (!readdilist.Contains("10001A00"))
            {
                GetReadDIList_StartDIToEndDI("10001A00", "10001A36", true, ref readdilist);//只读取当前的表事件，不读过去的记录
            }
        }
        #endregion

        #region 读取回抄数据
        /// <summary>
        /// 获取用户卡回抄数据
        /// </summary>
        /// <param name="setdata">写入卡的DI/Data数据对象(解析卡类)</param>
        /// <param name="clientID">客标信息:见ClientID对象</param>
        /// <param name="meterID">表号信息:见MeterID对象</param>
        /// <param name="priceSch">计费方案票价信息:见PriceSched对象</param>
        /// <param name="deduction">计费票=票扣费:见Deductions对象</param>
        /// <param name="offTimes">非工作时间信息:见OffTimes对象</param>
        /// <param name="thisCredit">本次充值信息:见ThisCreditInfo对象</param>
        /// <param name="overDraftCredit">透支信用点:单位为度</param>
        /// <returns>是否OK</returns>
        public static bool GetShownDataFromCardData_UserCardSetData_OnePriceScheme(
            Dictionary<string, string> setdata, ref ClientID clientID, 
            ref MeterID meterID, ref PriceSched priceSch, ref Deductions deduction, 
            ref OffTimes offTimes, ref ThisCreditInfo thisCredit, ref double overDraftCredit)
        {
            // Only a null dictionary fails. Each parser below returns false when its group's start
            // DI is missing, and those results are ignored, so the caller's ref objects keep the
            // values they came in with for absent groups.
            if (setdata == null)
            {
                return false;
            }
            // The meter ID and client ID parsers accept either the 20-block or the 10-block start
            // DI; the price parser here reads only the 10-block 100012xx range.
            GetMeterIDFromCardData(setdata, ref meterID);
            GetClientIDFromCardData(setdata, ref clientID);
            GetPriceSchedFromCardData_10Block(setdata, ref priceSch);
            GetDeductionsFromCardData(setdata, ref deduction);
            GetOffTimesFromCardData(setdata, ref offTimes);
            GetThisCreditInfoFromCardData(setdata, ref thisCredit);
            if (setdata.ContainsKey("10001700"))
            {
                // overDraftCredit keeps the caller's value when 10001700 is absent.
                overDraftCredit = GetDoubleFrom8BytesHexString(setdata["10001700"]);
            }
            return true;
        }

        /// <summary>
        /// 获取用户卡回抄数据
        /// </summary>
        /// <param name="setdata">写入卡的DI/Data数据对象(解析卡类)</param>
        /// <param name="clientID">客标信息:见ClientID对象</param>
        /// <param name="meterID">表号信息:见MeterID对象</param>
        /// <param name="priceSch">计费方案票价信息:见PriceSched对象</param>
        /// <param name="subpriceSch">计费方案票价信息:见PriceSched对象</param>
        /// <param name="deduction">计费票=票扣费:见Deductions对象</param>
        /// <param name="offTimes">非工作时间信息:见OffTimes对象</param>
        /// <param name="thisCredit">本次充值信息:见ThisCreditInfo对象</param>
        /// <param name="overDraftCredit">透支信用点:单位为度</param>
        /// <returns>是否OK</returns>
        public static bool GetShownDataFromCardData_UserCardSetData_2PriceScheme(
            Dictionary<string, string> setdata, ref ClientID clientID, ref MeterID meterID, 
            ref PriceSched priceSch, ref PriceSched subpriceSch, ref Deductions deduction, 
            ref OffTimes offTimes, ref ThisCreditInfo thisCredit, ref double overDraftCredit)
        {
            if (setdata == null)
            {
                return false;
            }
            // Same flow as the one-price parser, but the main schedule is read from 100022xx and
            // the reserve schedule from 100023xx; if 10002300 is absent, subpriceSch keeps the
            // caller's value.
            GetMeterIDFromCardData(setdata, ref meterID);
            GetClientIDFromCardData(setdata, ref clientID);
            GetPriceSchedFromCardData_20Block(setdata, ref priceSch);
            GetPriceSchedFromCardData_ReservePriceScheme_20Block(setdata, ref subpriceSch);
            GetDeductionsFromCardData(setdata, ref deduction);
            GetOffTimesFromCardData(setdata, ref offTimes);
            GetThisCreditInfoFromCardData(setdata, ref thisCredit);

            if (setdata.ContainsKey("10001700"))
            {
                overDraftCredit = GetDoubleFrom8BytesHexString(setdata["10001700"]);
            }
            return true;
        }

        /// <summary>
        /// 获取用户卡回抄数据
        /// </summary>
        /// <param name="readdata">写入卡的DI/Data数据对象(解析卡类)</param>
        /// <param name="meterqty">读数和电量信息:见ReadingsQty对象</param>
        /// <param name="curcreditbalance">当前信用余额信息:见CreditBalance对象</param>
        /// <returns>是否OK</returns>
        public static bool GetShownDataFromCardData_UserCardReadData(
         Dictionary<string, string> readdata, ref ReadingsQty meterqty,
         ref CreditBalance curcreditbalance)
        {
            // Unlike the set-data parsers, an empty dictionary also fails here, since it cannot
            // hold the readings or balance DIs.
            if (readdata == null || readdata.Count < 1)
            {
                return false;
            }

            // Readings need 10001800 and the balance needs 10001900. A missing start DI leaves
            // that ref object as passed in, while the method still returns true.
            GetReadingQuantityFromMeterRebackCardData(readdata, ref meterqty);
            GetCurrentCreditBalanceFromMeterRebackCardData(readdata, ref curcreditbalance);
            return true;
        }
        #endregion
        #endregion

        #region 参数卡

        #region 写数据


        /// <summary>
        /// 获取规格为One Price Scheme的写数据的DI/Data数据对象
        /// </summary>
        /// <param name="ActionCategory">动作节点:true操作类型为卡类型</param>
        /// <param name="clientCateory">操作类型</param>
        /// <param name="setPriceSched">是否设定计费方案价格</param>
        /// <param name="priceSch">计费方案价格:见PriceSched对象</param>
        /// <param name="setOffTimes">是否设定非工作时间</param>
        /// <param name="offTimes">非工作时间:见OffTimes对象</param>
        /// <param name="setMeterDate">是否设定表内时间</param>
        /// <param name="meterTime">表内时间设定值:DateTime</param>
        /// <param name="checkValve">是否校正阀门操作</param>
        /// <param name="enableMeter">是否允许操作表</param>
        /// <param name="clearmetereventcnt">是否清除表事件计数</param>
        /// <param name="disableMeter">是否禁止表操作</param>
        /// <returns>写数据的DI/Data数据</returns>
        public static Dictionary<string, string> GetSetMeterDIData_MaintainCard(
            bool ActionCategory, int clientCateory, bool setPriceSched, 
            PriceSched priceSch, bool setOffTimes, OffTimes offTimes, 
            bool setMeterDate,  DateTime meterTime, bool checkValve, 
            bool enableMeter, bool clearmetereventcnt, bool disableMeter)
        {
            // Unlike the user-card builders, nothing at all is written unless its flag is set, and
            // no readback list is produced.
            Dictionary<string, string> setdic = new Dictionary<string, string>();
            if (ActionCategory)
            {
                // The category is stored as the decimal text of the int with no range check on
                // write; GetShownDataFromCardData_MaintainCard caps values above 255 when reading
                // it back.
                setdic.Add("10002005", clientCateory.ToString());
            }
            if (setPriceSched)
            {
                GetSetMeterDataFromPriceSched_10Block(priceSch, ref setdic);
            }
            if (setOffTimes)
            {
                GetSetMeterDataFromOffTimes(offTimes, ref setdic);
            }
            if (setMeterDate)
            {
                // In .NET the '/' and ':' in a custom pattern are replaced by the current
                // culture's date and time separators; the parsers read this DI back with the same
                // pattern string.
                setdic.Add("10001B00", meterTime.ToString("yyyy/MM/dd HH:mm:ss"));
            }
            if (checkValve)
            {
                // Action DIs in the 1800000x range carry empty data; their presence alone selects
                // the action, and GetActionsPackIndex_MaintainCard later finds them in the
                // returned packages.
                setdic.Add("18000003", "");
            }
            if (enableMeter)
            {
                // Enabling uses 18000004 when the event count is to be cleared and 18000006
                // otherwise; GetActionsPackIndex_MaintainCard counts either one as the enable
                // action.
                string metertype = clearmetereventcnt ? "18000004" : "18000006";
                setdic.Add(metertype, "");
            }
            if (disableMeter)
            {
                // enableMeter and disableMeter are independent flags, so both action DIs can end
                // up in one dictionary.
                setdic.Add("18000005", "");
            }
            return setdic;
        }

        /// <summary>
        /// 获取规格为2 Price Scheme的写数据的DI/Data数据对象
        /// </summary>
        /// <param name="ActionCategory">动作节点:true操作类型为卡类型</param>
        /// <param name="clientCateory">操作类型</param>
        /// <param name="setPriceSched">是否设定计费方案价格</param>
        /// <param name="priceSch">计费方案价格:见PriceSched对象</param>
        /// <param name="setSubPriceSched">是否设定预留价格方案</param>
        /// <param name="subpriceSch">预留计费方案价格:见PriceSched对象</param>
        /// <param name="setOffTimes">是否设定非工作时间</param>
        /// <param name="offTimes">非工作时间:见OffTimes对象</param>
        /// <param name="setMeterDate">是否设定表内时间</param>
        /// <param name="meterTime">表内时间设定值:DateTime</param>
        /// <param name="checkValve">是否校正阀门操作</param>
        /// <param name="enableMeter">是否允许操作表</param>
        /// <param name="clearmetereventcnt">是否清除表事件计数</param>
        /// <param name="disableMeter">是否禁止表操作</param>
        /// <returns>写数据的DI/Data数据</returns>
        public static Dictionary<string, string> GetSetMeterDIData_MaintainCard_2PriceScheme(bool ActionCategory, int clientCateory, bool setPriceSched, PriceSched priceSch, bool setSubPriceSched, PriceSched subpriceSch, bool setOffTimes, OffTimes offTimes, bool setMeterDate, DateTime meterTime, bool checkValve, bool enableMeter, bool clearmetereventcnt, bool disableMeter)
        {
            // Same layout as GetSetMeterDIData_MaintainCard, except that the schedule goes to the
            // 20-block 100022xx DIs and an optional reserve schedule to 100023xx.
            Dictionary<string, string> setdic = new Dictionary<string, string>();
            if (ActionCategory)
            {
                setdic.Add("10002005", clientCateory.ToString());
            }
            if (setPriceSched)
            {
                GetSetMeterDataFromPriceSched_20Block(priceSch, ref setdic);
            }
            if (setSubPriceSched)
            {
                GetSetMeterDataFromPriceSched_ReservePriceScheme_20Block(subpriceSch, ref setdic);
            }
            if (setOffTimes)
            {
                GetSetMeterDataFromOffTimes(offTimes, ref setdic);
            }
            if (setMeterDate)
            {
                setdic.Add("10001B00", meterTime.ToString("yyyy/MM/dd HH:mm:ss"));
            }
            if (checkValve)
            {
                setdic.Add("18000003", "");
            }
            if (enableMeter)
            {
                string metertype = clearmetereventcnt ? "18000004" : "18000006";
                setdic.Add(metertype, "");
            }
            if (disableMeter)
            {
                setdic.Add("18000005", "");
            }
            return setdic;
        }

        /// <summary>
        /// 获取写系统参数应答数据
        /// </summary>
        /// <param name="setPriceSched">计费方案价格的当前包序号</param>
        /// <param name="setOffTimes">非工作时间的当前包序号</param>
        /// <param name="setClientCategory">动作节点:操作类</param>
        /// <param name="setMeterDate">设置表时间的当前包序号</param>
        /// <param name="checkValve">效验阀门的当前包序号</param>
        /// <param name="enableMeter">启动表的当前包序号</param>
        /// <param name="disableMeter">禁止表调用的当前包序号</param>
        /// <param name="onemeterdatalist">卡应答数据</param>
        /// <returns>写系统参数应答数据</returns>
        public static CardParameter_MaintainCard_ReadBackData GetActionsResult_MaintainCard(
            int setPriceSched, int setOffTimes, int setClientCategory, int setMeterDate, int checkValve, int enableMeter, int disableMeter,
            List<STSCardPackage> onemeterdatalist)
        {
            // The DI/Data pairs of every returned package are merged first, so the meter ID is
            // found no matter which package carried it.
            Dictionary<string, string> setdic = new Dictionary<string, string>();
            GetDetailDIListFromSTSCardPackage(onemeterdatalist, ref setdic);
            MeterID met = new MeterID();
            // If the response holds neither meter start DI (10002100 or 10001100), the whole
            // result is null rather than a partial result.
            if (!GetMeterIDFromCardData(setdic, ref met))
            {
                return null;
            }
            CardParameter_MaintainCard_ReadBackData onecardresult = new CardParameter_MaintainCard_ReadBackData();
            onecardresult.ActionsResult = new ActionsResultData_MaintainCard();
            // Each index comes from GetActionsPackIndex_MaintainCard. A value of -1 yields NotSet,
            // an index past the list end yields SetFailed, and otherwise the package's ErrorCode
            // decides.
            onecardresult.ActionsResult.ActionsPriceSche = GetActionsTypeResult(onemeterdatalist, setPriceSched);
            onecardresult.ActionsResult.ActionsOffTimes = GetActionsTypeResult(onemeterdatalist, setOffTimes);
            onecardresult.ActionsResult.ActionsSetActivityType = GetActionsTypeResult(onemeterdatalist, setClientCategory);
            onecardresult.ActionsResult.ActionsSetMeterData = GetActionsTypeResult(onemeterdatalist, setMeterDate);
            onecardresult.ActionsResult.ActionsCheckValve = GetActionsTypeResult(onemeterdatalist, checkValve);
            onecardresult.ActionsResult.ActionsEnableMeter = GetActionsTypeResult(onemeterdatalist, enableMeter);
            onecardresult.ActionsResult.ActionDisableMeter = GetActionsTypeResult(onemeterdatalist, disableMeter);
            onecardresult.MeterID = met;
            return onecardresult;
        }

        /// <summary>
        /// 获取操作节点的当前包对应
        /// </summary>
        /// <param name="datatometer">卡写数据的应答数据</param>
        /// <param name="setPriceSched">计费方案价格的当前包序号</param>
        /// <param name="setOffTimes">非工作时间的当前包序号</param>
        /// <param name="setClientCategory">动作节点:操作类</param>
        /// <param name="setMeterDate">设置表时间的当前包序号</param>
        /// <param name="checkValve">效验阀门的当前包序号</param>
        /// <param name="enableMeter">启动表的当前包序号</param>
        /// <param name="disableMeter">禁止表调用的当前包序号</param>
        /// <returns></returns>
        public static bool GetActionsPackIndex_MaintainCard(
            List<STSCardPackage> datatometer,
            ref int setPriceSched, ref int setOffTimes, ref int setClientCategory, 
            ref int setMeterDate, ref int checkValve, ref int enableMeter, ref  int disableMeter)
        {
            // On a null or empty list, the ref indices keep their incoming values.
            if (datatometer == null || datatometer.Count < 1)
            {
                return false;
            }
            // Every index starts at -1, the marker GetActionsTypeResult turns into NotSet when no
            // package holds that action.
            setPriceSched = -1;
            setOffTimes = -1;
            setClientCategory = -1;
            setMeterDate = -1;
            checkValve = -1;
            enableMeter = -1;
            disableMeter = -1;
            // When several packages hold the same action DI, the last one wins because later
            // iterations overwrite the index. The else-if chain assigns a package to its first
            // match only, in the order price, off times, category, date, valve, enable, disable.
            for (int i = 0; i < datatometer.Count; i++)
            {
                STSCardPackage pack = datatometer[i];
                // Either price start DI counts, so the 10-block (10001200) and the 20-block
                // (10002200) schedules map to the same index.
                if (pack.DIList.Contains("10001200") || pack.DIList.Contains("10002200"))
                {
                    setPriceSched = i;
                }
                else if (pack.DIList.Contains("10001500"))
                {
                    setOffTimes = i;
                }
                else if (pack.DIList.Contains("10002005"))
                {
                    setClientCategory = i;
                }
                else if (pack.DIList.Contains("10001B00"))
                {
                    setMeterDate = i;
                }
                else if (pack.DIList.Contains("18000003"))
                {
                    checkValve = i;
                }
                else if (pack.DIList.Contains("18000004") || pack.DIList.Contains("18000006"))
                {
                    enableMeter = i;
                }
                else if (pack.DIList.Contains("18000005"))
                {
                    disableMeter = i;
                }
            }
            return true;
        }
        #endregion

        #region 解析卡数据
        /// <summary>
        /// 获取规格为One Price Scheme解析写系统参数卡数据
        /// </summary>
        /// <param name="setdata">写入卡的DI/Data数据对象</param>
        /// <param name="clientCateory">客户大类</param>
        /// <param name="priceSch">计费方案价格</param>
        /// <param name="offTimes">非工作时段</param>
        /// <param name="setDateTime">设置时间</param>
        /// <returns>是否OK</returns>
        public static bool GetShownDataFromCardData_MaintainCard(Dictionary<string, string> setdata,
            ref int clientCateory, ref PriceSched priceSch, ref OffTimes offTimes,
            ref DateTime setDateTime)
        {
            if (setdata == null)
            {
                return false;
            }
            // 2000-01-01 is used when 10001B00 is missing, and it is also the default handed to
            // GetDateTimeFromMeterData.
            DateTime timedefault = new DateTime(2000, 1, 1);
            if (setdata.ContainsKey("10001B00"))
            {
                setDateTime = DataFormatProcessor.GetDateTimeFromMeterData(setdata["10001B00"], "yyyy/MM/dd HH:mm:ss", timedefault);
            }
            else
            {
                setDateTime = new DateTime(2000, 1, 1);
            }

            if (setdata.ContainsKey("10002005"))
            {
                clientCateory = DataFormatProcessor.StringToInt(setdata["10002005"]);
                // Only the upper end is capped, to fit a byte. clientCateory keeps the caller's
                // value when 10002005 is absent.
                if (clientCateory > 255)
                {
                    clientCateory = 255;
                }
            }
            // Both parsers leave their ref objects unchanged when 10001200 or 10001500 is missing;
            // their results are ignored, so the method returns true whenever setdata is not null.
            GetPriceSchedFromCardData_10Block(setdata, ref priceSch);
            GetOffTimesFromCardData(setdata, ref offTimes);
            return true;
        }
        /// <summary>
        /// 获取规格为2 Price Scheme解析写系统参数卡数据
        /// </summary>
        /// <param name="setdata">写入卡的DI/Data数据对象</param>
        /// <param name="clientCateory">客户大类</param>
        /// <param name="priceSch">计费方案价格</param>
        /// <param name="subpriceSch">预留计费方案价格</param>
        /// <param name="offTimes">非工作时段</param>
        /// <param name="setDateTime">设置时间</param>
        /// <returns>是否OK</returns>
        public static bool GetShownDataFromCardData_MaintainCard_2PriceScheme(
           Dictionary<string, string> setdata,
           ref int clientCateory, ref PriceSched priceSch, ref PriceSched subpriceSch,
           ref OffTimes offTimes, ref DateTime setDateTime)
        {
            if (setdata == null)
            {
                return false;
            }

            DateTime timedefault = new DateTime(2000, 1, 1);
            if (setdata.ContainsKey("10001B00"))
            {
                setDateTime = DataFormatProcessor.GetDateTimeFromMeterData(setdata["10001B00"], "yyyy/MM/dd HH:mm:ss", timedefault);
            }
            else
            {
                setDateTime = new DateTime(2000, 1, 1);
            }

            if (setdata.ContainsKey("10002005"))
            {
                clientCateory = DataFormatProcessor.StringToInt(setdata["10002005"]);
                if (clientCateory > 255)
                {
                    clientCateory = 255;
                }
            }
            // The 2 Price Scheme parser reads the main schedule from 100022xx and the reserve
            // schedule from 100023xx; everything else matches the one-price version.
            GetPriceSchedFromCardData_20Block(setdata, ref priceSch);
            GetPriceSchedFromCardData_ReservePriceScheme_20Block(setdata, ref subpriceSch);
            GetOffTimesFromCardData(setdata, ref offTimes);
            return true;
        }
        #endregion

        #endregion

        #region 设置卡

        #region 写数据
        /// <summary>
        /// 获取规格为One Price Scheme的设置DI/Data数据对象
        /// </summary>
        /// <param name="ActionsSetCompany">执行设置公司号(DI:18000000)</param>
        /// <param name="ActionsResetClient">执行重设客标(DI:18000001)</param>
        /// <param name="ActionsResetMeter">执行重设表号(DI:18000002)</param>
        /// <param name="ActionsResetData">执行重设表内时间(DI:00000700)</param>
        /// <param name="MeterTime">重设的表内时间</param>
        /// <returns>设置的DI/Data数据对象</returns>
        public static Dictionary<string, string> GetSetMeterDIData_ConfigurationCard(
            bool ActionsSetCompany, bool ActionsResetClient, bool ActionsResetMeter, bool ActionsResetData, DateTime MeterTime)
        {
            // Insertion order does not matter here, because GetCardMakeData_SetMeterData sorts by
            // numeric DI before the card is made.
            Dictionary<string, string> setdic = new Dictionary<string, string>();

            if (ActionsResetData)
            {
                // The configuration card uses DI 00000700 for the meter time, whereas the
                // maintenance card uses 10001B00; GetActionsPackIndex_ConfigurationCard looks for
                // 00000700.
                setdic.Add("00000700", MeterTime.ToString("yyyy/MM/dd HH:mm:ss"));
            }

            if (ActionsSetCompany)
            {
                setdic.Add("18000000", "");
            }
            if (ActionsResetClient)
            {
                setdic.Add("18000001", "");
            }
            if (ActionsResetMeter)
            {
                setdic.Add("18000002", "");
            }
            return setdic;
        }
        #endregion

        #region 解析设置卡数据
        /// <summary>
        /// 获取设置卡写数据的应答数据
        /// </summary>
        /// <param name="setCompany">公司号的当前包序号</param>
        /// <param name="setResetClient">重设客标的当前包序号</param>
        /// <param name="setResetMeter">重设表号的当前包序号</param>
        /// <param name="setResetDate">重设表内时间的当前包序号</param>
        /// <param name="onemeterdatalist">卡写数据的应答数据</param>
        /// <returns></returns>
        public static CardParameter_ParameterCard_ReadBackData GetActionsResult_ConfigurationCard(
          int setCompany, int setResetClient, int setResetMeter, int setResetDate, List<STSCardPackage> onemeterdatalist)
        {
            // As with the maintenance result, the merged response must contain a meter ID,
            // otherwise null is returned.
            Dictionary<string, string> setdic = new Dictionary<string, string>();
            GetDetailDIListFromSTSCardPackage(onemeterdatalist, ref setdic);
            MeterID met = new MeterID();
            if (!GetMeterIDFromCardData(setdic, ref met))
            {
                return null;
            }
            CardParameter_ParameterCard_ReadBackData onecardresult = new CardParameter_ParameterCard_ReadBackData();
            onecardresult.ActionsResult = new ActionsResultData_ParameterCard();
            onecardresult.ActionsResult.ActionsSetCompany = GetActionsTypeResult(onemeterdatalist, setCompany);
            onecardresult.ActionsResult.ActionsResetClient = GetActionsTypeResult(onemeterdatalist, setResetClient);
            onecardresult.ActionsResult.ActionsResetMeter = GetActionsTypeResult(onemeterdatalist, setResetMeter);
            onecardresult.ActionsResult.ActionsResetDate = GetActionsTypeResult(onemeterdatalist, setResetDate);
            onecardresult.MeterID = met;
            return onecardresult;
        }

        /// <summary>
        /// 获取操作节点的当前包对应
        /// </summary>
        /// <param name="datatometer">卡写数据的应答数据</param>
        /// <param name="setCompany">公司号的当前包序号</param>
        /// <param name="setResetClient">重设客标的当前包序号</param>
        /// <param name="setResetMeter">重设表号的当前包序号</param>
        /// <param name="setResetDate">重设表内时间的当前包序号</param>
        /// <returns></returns>
        public static bool GetActionsPackIndex_ConfigurationCard(
            List<STSCardPackage> datatometer,
            ref int setCompany, ref int setResetClient, ref int setResetMeter, ref    int setResetDate)
        {
            if (datatometer == null || datatometer.Count < 1)
            {
                return false;
            }
            // Indices start at -1 (not found). A package whose DIList holds several action DIs
            // counts for its first match only, checked in the order company, client, meter, date,
            // and a later package with the same DI overwrites an earlier index.
            setCompany = -1;
            setResetClient = -1;
            setResetMeter = -1;
            setResetDate = -1;
            for (int i = 0; i < datatometer.Count; i++)
            {
                STSCardPackage pack = datatometer[i];
                if (pack.DIList.Contains("18000000"))
                {
                    setCompany = i;
                }
                else if (pack.DIList.Contains("18000001"))
                {
                    setResetClient = i;
                }
                else if (pack.DIList.Contains("18000002"))
                {
                    setResetMeter = i;
                }
                else if (pack.DIList.Contains("00000700"))
                {
                    setResetDate = i;
                }
            }
            return true;
        }
        #endregion

        #endregion

        #region 数据采集卡

        #region 读取回抄数据
        /// <summary>
        /// 获取用户卡回抄数据
        /// </summary>
        /// <param name="readdata">读回的DI/Data数据对象(解析卡类)</param>
        /// <param name="meterlist">读取的表数据信息-->卡信息</param>
        /// <returns>是否OK</returns>
        public static bool GetShownDataFromCardData_DataCollectCard(
          List<Dictionary<string, string>> readdata, 
            ref List<CardParameter_DataCollectCard> meterlist)
        {
            if (readdata == null || readdata.Count < 1)
            {
                return false;
            }
            // meterlist is replaced before any entry is examined, so the caller's previous list is
            // lost even when the method ends up returning false.
            meterlist = new List<CardParameter_DataCollectCard>();
            foreach (var onedata in readdata)
            {
                // GetCollectDataInfo returns null only for a null or empty dictionary, so an entry
                // holding unrelated DIs still yields an object whose fields keep their defaults.
                CardParameter_DataCollectCard onecolldata = GetCollectDataInfo(onedata);
                if (onecolldata != null)
                {
                    meterlist.Add(onecolldata);
                }
            }
            // A false result here means every entry was null or empty; meterlist is then an empty
            // list, not null.
            if (meterlist.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取用户卡回抄的表信息
        /// </summary>
        /// <param name="readdata">读回的DI/Data数据对象(解析卡类)</param>
        /// <returns>读取的表数据信息-->卡信息:见CardParameter_DataCollectCard对象</returns>
        public static CardParameter_DataCollectCard GetCollectDataInfo(Dictionary<string, string> readdata)
        {
            if (readdata == null || readdata.Count < 1)
            {
                return null;
            }
            // Each field of CardParameter_DataCollectCard is passed by ref and overwritten only
            // when its group's start DI is present. The schedule is read from the 10-block range
            // only.
            CardParameter_DataCollectCard onecolldata = new CardParameter_DataCollectCard();
            GetMeterIDFromCardData(readdata, ref onecolldata.meterID);
            GetClientIDFromCardData(readdata, ref onecolldata.clientID);
            GetPriceSchedFromCardData_10Block(readdata, ref onecolldata.priceSched);
            GetDeductionsFromCardData(readdata, ref onecolldata.deductions);
            GetOffTimesFromCardData(readdata, ref onecolldata.offTimes);
            GetThisCreditInfoFromCardData(readdata, ref onecolldata.thisCreditInfo);
            GetReadingQuantityFromMeterRebackCardData(readdata, ref onecolldata.readingsQty);
            GetCurrentCreditBalanceFromMeterRebackCardData(readdata, ref onecolldata.creditBalance);
            return onecolldata;
        }
        #endregion

        #region 获取卡数据中的表状态
        /// <summary>
        /// 获取卡中返回的表状态
        /// </summary>
        /// <param name="cardpacklist">卡写数据的应答数据</param>
        /// <param name="mstate">MeterState对象</param>
        /// <returns></returns>
        public static bool GetMeterStateDataFromSTSCardPackage(List<STSCardPackage> cardpacklist, ref MeterState mstate)
        {
            // The first package with at least one DI and a non-null MState supplies the state, and
            // later packages are not examined. mstate keeps the caller's value when no package
            // qualifies.
            if (cardpacklist == null || cardpacklist.Count < 1)
            {
                return false;
            }
            foreach (var cardtemp in cardpacklist)
            {
                if (cardtemp.DIList != null && cardtemp.DIList.Count >= 1 && cardtemp.MState != null)
                {
                    mstate = cardtemp.MState;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取卡数据中的DIList-->Data的对象
        /// </summary>
        /// <param name="cardpacklist">卡写数据的应答数据</param>
        /// <param name="dic_carddi">规格：DI/Data</param>
        public static void GetDetailDIListFromSTSCardPackage(List<STSCardPackage> cardpacklist, ref Dictionary<string, string> dic_carddi)
        {
            // Nothing happens for a null or empty package list, so dic_carddi stays null if it
            // came in null.
            if (cardpacklist == null || cardpacklist.Count < 1)
            {
                return;
            }
            if (dic_carddi == null)
            {
                dic_carddi = new Dictionary<string, string>();
            }
            foreach (var cardtemp in cardpacklist)
            {
                // A package is merged only when DIList and DataList have the same length; a
                // package with mismatched lengths is skipped entirely rather than partly merged.
                if (cardtemp.DIList != null && cardtemp.DIList.Count >= 1 && cardtemp.DataList.Count >= 1)
                {
                    if (cardtemp.DIList.Count == cardtemp.DataList.Count)
                    {
                        for (int i = 0; i < cardtemp.DIList.Count; i++)
                        {
                            if (string.IsNullOrEmpty(cardtemp.DataList[i]))
                            {
                                // Dictionary.Add throws if the same DI appears twice, in one
                                // package or across packages. Null data is stored as an empty
                                // string, so the merged dictionary never holds null values.
                                dic_carddi.Add(cardtemp.DIList[i], "");
                            }
                            else
                            {
                                dic_carddi.Add(cardtemp.DIList[i], cardtemp.DataList[i]);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region 私有方法

        #region 公用方法

        #region DI内部转化处理
        /// <summary>
        /// 传入List类型的DI,进行排序后返回
        /// </summary>
        /// <param name="sourse">需整理的源DI</param>
        /// <returns >已整理OK的DI</returns>
        public static List<string> SoctListforDI_ReadList(List<string> sourse)
        {
            // Sorts DIs by their numeric hex value rather than by string order; for example
            // ["10001A00", "10001700"] becomes ["10001700", "10001A00"].
            List<string> targetlist = new List<string>();
            Dictionary<string, int> sourdic = new Dictionary<string, int>();
            List<int> tempint = new List<int>();
            foreach (var di in sourse)
            {
                int diint = DataFormatProcessor.HexStringToInt32(di, false);
                tempint.Add(diint);
                // sourdic.Add throws ArgumentException if the source list contains the same DI
                // string twice.
                sourdic.Add(di, diint);
            }
            tempint.Sort();
            // For each sorted number, the key with that value is found by scanning all keys, so
            // the sort costs O(n²) comparisons for n DIs.
            for (int i = 0; i < tempint.Count; i++)
            {
                foreach (var key in sourdic.Keys)
                {
                    if (sourdic[key] == tempint[i])
                    {
                        targetlist.Add(key);
                        break;
                    }
                }
            }
            return targetlist;
        }

        /// <summary>
        /// List类型的DI/Data传入,进行排序后返回
        /// </summary>
        /// <param name="sourse">需整理的源DI</param>
        /// <returns >已整理OK的DI</returns>
        private static Dictionary<string, string> SoctListforDI_SetList(Dictionary<string, string> sourse)
        {
            // Uses the same numeric ordering as SoctListforDI_ReadList but keeps each DI's data.
            // The order lives only in the insertion order of the new dictionary, which
            // GetCardMakeData_SetMeterData reads back by enumerating its Keys.
            Dictionary<string, string> targetlist = new Dictionary<string, string>();
            Dictionary<string, int> sourdic = new Dictionary<string, int>();
            List<int> tempint = new List<int>();
            foreach (var item in sourse)
            {
                string di = item.Key;
                int diint = DataFormatProcessor.HexStringToInt32(di, false);
                tempint.Add(diint);
                sourdic.Add(di, diint);
            }
            tempint.Sort();
            for (int i = 0; i < tempint.Count; i++)
            {
                foreach (var key in sourdic.Keys)
                {
                    if (sourdic[key] == tempint[i])
                    {
                        targetlist[key] = sourse[key];
                        break;
                    }
                }
            }
            return targetlist;
        }
        #endregion

        #region 费用、量
        /// <summary>
        /// Splits a ';'-separated list of 8-byte hex doubles and decodes each one. It returns null
        /// when the string is empty, cannot be split, or does not hold exactly count items; for
        /// example 11 items with count 12 gives null.
        /// </summary>
        private static double[] GetCreditOrQuantity(string data, int count)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            List<string> mdatalist = new List<string>();
            if (!DataFormatProcessor.StringToList(data, ";", ref mdatalist, true, true) || mdatalist.Count != count)
            {
                return null;
            }
            List<double> mdoublelist = new List<double>();
            foreach (string mdata in mdatalist)
            {
                double oneday = GetDoubleFrom8BytesHexString(mdata);
                mdoublelist.Add(oneday);
            }
            return mdoublelist.ToArray();
        }

        /// <summary>
        /// Inverse of GetCreditOrQuantity: each double becomes 8-byte hex and the items are joined
        /// with ';'. It returns null when the array is null or its length is not exactly count.
        /// </summary>
        private static string GetStringCreditOrQuantity(double[] data, int count)
        {
            if (data == null || data.Length != count)
            {
                return null;
            }
            List<string> mdatalist = new List<string>();
            foreach (double mdata in data)
            {
                string monthstr = Get8BytesHexStringFromDouble(mdata);
                mdatalist.Add(monthstr);
            }
            return DataFormatProcessor.ListToString(mdatalist, ";");
        }

        /// <summary>
        /// Same shape as GetStringCreditOrQuantity, but each value is written with double.ToString,
        /// so the result is decimal text rather than hex and GetCreditOrQuantity cannot decode it.
        /// </summary>
        private static string GetStringCreditOrQuantity_ForCollectDataShown(double[] data, int count)
        {
            if (data == null || data.Length != count)
            {
                return null;
            }
            List<string> mdatalist = new List<string>();
            foreach (double mdata in data)
            {
                string monthstr = mdata.ToString();
                mdatalist.Add(monthstr);
            }
            return DataFormatProcessor.ListToString(mdatalist, ";");
        }
        #endregion

        #region 卡数据整理
        /// <summary>
        /// 解析规格为One Price Scheme发卡器的设置数据的DI/Data数据对象
        /// </summary>
        /// <param name="dic_setdata">设置数据的DI/Data数据对象</param>
        /// <param name="setdilist">解析处理后的DI数据对象对象</param>
        /// <param name="setdatalist">解析处理后的Data数据对象</param>
        /// <returns>解析处理是否OK</returns>
        public static bool GetCardMakeData_SetMeterData(Dictionary<string, string> dic_setdata,ref List<string> setdilist, ref List<string> setdatalist)
        {
            // Returns false for null or empty input, and both ref lists then keep their incoming
            // values.
            if (dic_setdata == null || dic_setdata.Count < 1)
            {
                return false;
            }
            // dic_setdata is an ordinary parameter, so rebinding it to the sorted copy changes
            // only this method's view; the caller's dictionary is not modified.
            dic_setdata = SoctListforDI_SetList(dic_setdata);
            setdilist = new List<string>();
            setdatalist = new List<string>();
            // The two lists are parallel: setdilist[i] is the DI whose value is setdatalist[i], in
            // ascending numeric DI order, with null values turned into empty strings.
            foreach (var one in dic_setdata.Keys)
            {
                setdilist.Add(one);
                if (string.IsNullOrEmpty(dic_setdata[one]))
                {
                    setdatalist.Add("");
                }
                else
                {
                    setdatalist.Add(dic_setdata[one]);
                }
            }
            return true;
        }
        #endregion


        #region 获取操作节点的应答数据
        /// <summary>
        /// 获取当前包的结果
        /// </summary>
        /// <param name="onemeterdatalist">卡应答数据</param>
        /// <param name="actionpackIndex">数据节点</param>
        /// <returns></returns>
        private static eActionsOptType GetActionsTypeResult(List<STSCardPackage> onemeterdatalist, int actionpackIndex)
        {
            bool isok = false;
            // A negative index is the -1 marker set by the pack-index methods when no package held
            // the action.
            if (actionpackIndex < 0)
            {
                return eActionsOptType.NotSet;
            }
            // An index at or past the end of the list counts as a failure, not as not set; for
            // example index 3 with only 3 packages gives SetFailed.
            if (onemeterdatalist.Count <= actionpackIndex)
            {
                isok = false;
            }
            else
            {
                // Only the exact string "OK" counts as success, since string == is an ordinal,
                // case-sensitive comparison.
                isok = onemeterdatalist[actionpackIndex].ErrorCode == "OK";
            }
            if (!isok)
            {
                return eActionsOptType.SetFailed;
            }
            else
            {
                return eActionsOptType.SetOK;
            }
        }
        #endregion


        #region 读取回抄数据
        /// <summary>
        /// 获取回抄读的DI列表
        /// </summary>
        /// <param name="startdi">开始DI</param>
        /// <param name="enddi">结束DI</param>
        /// <param name="hasenddi">是否包含结束DI</param>
        /// <param name="readlist">回抄读的DI对象</param>
        public static void GetReadDIList_StartDIToEndDI(string startdi, string enddi,
            bool hasenddi, ref List<string> readlist)
        {
            // CardDataProtocol expands the range into individual DIs appended to readlist;
            // hasenddi decides whether enddi itself is included.
            CardDataProtocol.GetReadDIList_StartDIToEndDI(startdi, enddi, hasenddi, ref readlist);
        }
        #endregion

        #region UI显示数据换算相关
        /// <summary>
        /// UI显示数据为写数据的DI/Data数据对象
        /// </summary>
        /// <param name="uidata"></param>
        /// <returns></returns>
        private static string GetWriteDataValueFromUIShownData_Divide100(ushort uidata)
        {
            // Converts a hundredths value into its decimal text; for example 12345 becomes 123.45.
            // Dividing in decimal keeps the two-digit fraction exact before the double conversion.
            decimal d1 = decimal.Divide(uidata, 100);
            return decimal.ToDouble(d1).ToString();
        }

        /// <summary>
        /// 写数据的DI/Data数据对象->UI显示数据
        /// </summary>
        /// <param name="carddata"></param>
        /// <returns></returns>
        private static ushort GetUIShownDataFromCardWriteData_Multiply100(string carddata)
        {
            // Inverse of the Divide100 step. It parses the text, caps it at 655.35 so the product
            // fits a ushort (65535), then multiplies by 100 in decimal; "123.45" gives 12345.
            // decimal.ToUInt16 truncates any leftover fraction and throws OverflowException for
            // values of -0.01 or less.
            double uint32 = DataFormatProcessor.StringToDouble(carddata);
            uint32 = uint32 > 655.35 ? 655.35 : uint32;
            return decimal.ToUInt16(decimal.Multiply(new decimal(uint32), new decimal(100)));
        }

        /// <summary>
        /// UI显示数据为写数据的DI/Data数据对象
        /// </summary>
        /// <param name="uidata"></param>
        /// <returns></returns>
        private static string GetWriteDataValueFromUIShownData_NoNeedDivide100(double uidata)
        {
            // Plain double text with no scaling, for fields already held in display units.
            return uidata.ToString();
        }

        /// <summary>
        /// 写数据的DI/Data数据对象->UI显示数据
        /// </summary>
        /// <param name="carddata"></param>
        /// <returns></returns>
        private static double GetUIShownDataFromCardWriteData_NoNeedMultiply100(string carddata)
        {
            // Applies the same 655.35 cap as the Multiply100 variant, but returns the double
            // unscaled.
            double uint32 = DataFormatProcessor.StringToDouble(carddata);
            uint32 = uint32 > 655.35 ? 655.35 : uint32;
            return uint32;
        }
        #endregion
        #region 价格模式
        private static void GetperPricingModeData(byte mode, ref List<string> modedatalist)
        {
            // Appends eight entries, one per bit of mode, in the order
            // DataFormatProcessor.ByteToBooleanArray returns them; a set bit becomes "Cumulative"
            // and a clear bit "NonCumulative".
            if (modedatalist == null)
            {
                modedatalist = new List<string>();
            }
            bool[] booarray = DataFormatProcessor.ByteToBooleanArray(mode);
            foreach (bool oneboo in booarray)
            {
                string onemode;
                if (!oneboo)
                {
                    onemode = "NonCumulative";
                }
                else
                {
                    onemode = "Cumulative";
                }
                modedatalist.Add(onemode);
            }
        }

        private static string GetPriceModeCardData(ushort pricing)
        {
            // Encodes the 16-bit pricing flags as 16 ';'-separated words, the first byte's bits
            // followed by the second byte's; pricing 0 gives 16 "NonCumulative" words. An empty
            // string comes back if the split does not give exactly 16 entries.
            byte[] dataall = null;
            DataFormatProcessor.Int16ToBytes(pricing, ref dataall, true);
            List<string> modedatalist = new List<string>();
            GetperPricingModeData(dataall[0], ref modedatalist);
            GetperPricingModeData(dataall[1], ref modedatalist);
            if (modedatalist.Count != 16)
            {
                return "";
            }
            return DataFormatProcessor.ListToString(modedatalist,";");
        }

        private static short GetPriceModeShownFromCardData(string showndata)
        {
            // Inverse of GetPriceModeCardData: entries 0-7 rebuild the first byte and entries 8-15
            // the second. Any word other than exactly "NonCumulative" counts as a set bit, and
            // text not split into exactly 16 entries gives 0.
            if (string.IsNullOrEmpty(showndata))
            {
                return 0;
            }
            List<string> modedatalist = new List<string>();
            if (!DataFormatProcessor.StringToList(showndata, ";", ref modedatalist, true, true) || modedatalist.Count != 16)
            {
                return 0;
            }
            byte[] combinebyte = new byte[2];
            bool[] oneboo = new bool[8];
            for (int i = 0; i < 8; i++)
            {
                bool boolone = modedatalist[i] == "NonCumulative" ? false : true;
                oneboo[i] = boolone;
                // The byte is recomputed after every entry, and only the value from the final
                // iteration is kept.
                combinebyte[0] = DataFormatProcessor.BooleanArrayToByte(oneboo);
            }
            oneboo = new bool[8];
            for (int i = 8; i < modedatalist.Count; i++)
            {
                bool boolone = modedatalist[i] == "NonCumulative" ? false : true;
                oneboo[i - 8] = boolone;
                combinebyte[1] = DataFormatProcessor.BooleanArrayToByte(oneboo);
            }
            return (short)DataFormatProcessor.BytesToInt16(combinebyte, true);
        }
        #endregion

        #region 价格项
        /// <summary>
        /// 获取价格项卡数据的DI/Data对象
        /// </summary>
        /// <param name="startdi">卡数据价格DI的起始值</param>
        /// <param name="enddi">卡数据价格DI的截止值</param>
        /// <param name="itemlist">计费方案价格的价格</param>
        /// <param name="startvolume">量的起始值</param>
        /// <param name="dicdata">结果对象</param>
        /// <param name="laststepindex">间断点</param>
        /// <param name="systemcheck">获取数据时是否进行系统检查(即系统充值时)</param>
        private static void GetPriceItemCardData(string startdi, string enddi, ushort[] itemlist,
            string startvolume, 
            ref Dictionary<string, string> dicdata, ref int laststepindex, bool systemcheck = true)
        {

            // Walks the DIs from startdi, writing one item per DI until the items run out or the
            // next DI equals enddi; enddi itself is never written. For example monthStepFees
            // starting at 10001208 stop before 10001248, which the caller fills separately with
            // the options byte.
            if (itemlist.Length < 1)
            {
                return;
            }
            // ispriceItem is true for the range that begins at startvolume (the aStepMax range).
            // Those items are written as plain integers, and every other list as hundredths
            // through Divide100.
            bool ispriceItem = startdi == startvolume;
            string nextdi = string.Empty;
            string curdi = startdi;
            int diint = 0;
            int datalength = 0;
            bool isusedfinish = false;
            Melvoro645ProtocolBase cardset = Melvoro645ProtocolBase.GetInstance();
            for (int i = 0; i < itemlist.Length; i++)
            {
                DataFormatProcessor.HexStringToInt32(curdi, ref diint, false);
                datalength = cardset.GetDIDataLength(curdi);

                string datatocard = itemlist[i].ToString();
                if (!ispriceItem)
                {
                    datatocard = GetWriteDataValueFromUIShownData_Divide100(itemlist[i]);
                }
                // Every call in this class passes systemcheck false, so the end-marker handling
                // inside this block does not run for them.
                if (systemcheck)
                {
                    if (ispriceItem)
                    {
                        // With systemcheck on, the first zero step after index 0 marks where the
                        // used steps end. laststepindex records that position, and from then on
                        // each remaining slot is written as the value
                        // DataFormatProcessor.BytesToInt16 gives for two 0xFF bytes.
                        if (isusedfinish == false && i > 0 && itemlist[i] == 0)
                        {
                            isusedfinish = true;
                            laststepindex = i;
                        }
                    }
                    else
                    {
                        // For price lists, slots at or past laststepindex all carry one price: the
                        // previous slot's price when the boundary slot is zero, otherwise the
                        // boundary slot's own price. This depends on laststepindex set by an
                        // earlier aStepMax pass, which is why the schedule writers handle aStepMax
                        // before aPrice.
                        if (i >= laststepindex)
                        {
                            if (itemlist[laststepindex] == 0)
                            {
                                datatocard = GetWriteDataValueFromUIShownData_Divide100(itemlist[laststepindex - 1]);
                            }
                            else
                            {
                                datatocard = GetWriteDataValueFromUIShownData_Divide100(itemlist[laststepindex]);
                            }
                        }
                    }
                    if (isusedfinish)
                    {
                        datatocard = DataFormatProcessor.BytesToInt16(new byte[] { 255, 255 }, true).ToString();
                    }
                }
                
                // An existing key is never overwritten, so a value already in dicdata for this DI
                // takes precedence over the item.
                if (!dicdata.ContainsKey(curdi))
                {
                    dicdata.Add(curdi, datatocard);
                }
                // The next DI is the current DI plus its data length, as a number; with a length
                // of 4, 10001208 is followed by 1000120C, and 16 such steps span exactly 0x40 to
                // the end DI 10001248.
                nextdi = DataFormatProcessor.Int32ToHexString(diint + datalength, false);
                if (nextdi == enddi)
                {
                    break;
                }
                curdi = nextdi;
            }
        }

        /// <summary>
        /// 获取价格项的数据
        /// </summary>
        /// <param name="startdi">DI起始值</param>
        /// <param name="enddi">DI截止值</param>
        /// <param name="startvolume">量的起始值</param>
        /// <param name="dicdata">从发行卡获得的数据对象</param>
        /// <param name="itemlist">要获取的数据</param>
        private static void GetPriceItemInt16FromCardData(string startdi, string enddi, string startvolume, Dictionary<string, string> dicdata, ref ushort[] itemlist)
        {
            // Always returns a fresh 16-slot array. A DI missing from dicdata leaves its slot at
            // 0, and the walk stops early when the next DI equals enddi.
            itemlist = new ushort[16];
            bool ispriceItem = startdi == startvolume;
            string nextdi = string.Empty;
            string curdi = startdi;
            int diint = 0;
            int datalength = 0;
            Melvoro645ProtocolBase cardset = Melvoro645ProtocolBase.GetInstance();
            for (int i = 0; i < 16; i++)
            {
                DataFormatProcessor.HexStringToInt32(curdi, ref diint, false);
                datalength = cardset.GetDIDataLength(curdi);
                if (dicdata.ContainsKey(curdi))
                {
                    if (ispriceItem)
                    {
                        // Step maxima are rounded to the nearest integer and clamped to 0..65535,
                        // so "70000" becomes 65535 and "-3" becomes 0. Math.Round rounds halves to
                        // even, so "2.5" gives 2.
                        int price = (int)Math.Round(DataFormatProcessor.StringToDouble(dicdata[curdi]));
                        if (price < 0)
                        {
                            itemlist[i] = 0;
                        }
                        else if (price > ushort.MaxValue)
                        {
                            itemlist[i] = ushort.MaxValue;
                        }
                        else
                        {
                            itemlist[i] = (ushort)price;
                        }
                    }
                    else
                    {
                        // Price items are read back as hundredths with the 655.35 cap, matching
                        // the Divide100 encoding used on write.
                        itemlist[i] = GetUIShownDataFromCardWriteData_Multiply100(dicdata[curdi]);
                    }
                }
                nextdi = DataFormatProcessor.Int32ToHexString(diint + datalength, false);
                if (nextdi == enddi)
                {
                    break;
                }
                curdi = nextdi;
            }
        }
        #endregion

        #region 换算
        /// <summary>
        /// 卡整型数:8个字节；
        /// </summary>
        /// <param name="datadouble">double数据</param>
        /// <returns></returns>
        public static string Get8BytesHexStringFromDouble(double datadouble)
        {
            // Takes the IEEE 754 bytes of the double as BitConverter returns them, in the
            // machine's byte order, before DataFormatProcessor turns them into hex.
            // GetDoubleFrom8BytesHexString reverses this exactly on a machine with the same byte
            // order.
            byte[] bytevalue = BitConverter.GetBytes(datadouble);
            return DataFormatProcessor.BytesToHexString(bytevalue, true);
        }

        /// <summary>
        /// 卡整型数:8个字节；转double
        /// </summary>
        /// <param name="datahexstr">卡数据信息</param>
        /// <returns></returns>
        public static double GetDoubleFrom8BytesHexString(string datahexstr)
        {
            byte[] byevalue = DataFormatProcessor.HexStringToBytes(datahexstr, true);
            return BitConverter.ToDouble(byevalue, 0);
        }

        /// <summary>
        /// 卡整型数:4个字节；转uint
        /// </summary>
        /// <param name="datastr">UI执行数据转换后的字符串</param>
        /// <returns></returns>
        private static uint GetUInt32FromDataString(string datastr)
        {
            // Casting the double to uint truncates toward zero, so "123.9" gives 123.
            return (uint)DataFormatProcessor.StringToDouble(datastr);
        }
        #endregion

        #region 工作日
        /// <summary>
        /// 卡数据转化为UI显示数据
        /// </summary>
        /// <param name="wrk">卡数据信息</param>
        /// <returns></returns>
        private static string GetCardDataForWorkDays(byte wrk)
        {
            // Reverses the bit order, splits the byte into eight flags and emits seven Yes/No
            // entries: flags 6 down to 1 first, then flag 7. Flag 0 is not written.
            CommonCompute.ReverseBitsInByte(ref wrk);
            bool[] oneboo = DataFormatProcessor.ByteToBooleanArray(wrk);
            List<string> onecardlist = new List<string>();
            string oneconvert = "";
            for (int i = 6; i > 0; i--)
            {
                oneconvert = oneboo[i] ? "Yes" : "No";
                onecardlist.Add(oneconvert);
            }
            oneconvert = oneboo[7] ? "Yes" : "No";
            onecardlist.Add(oneconvert);
            return DataFormatProcessor.ListToString(onecardlist, ';');
        }

        /// <summary>
        /// UI显示数据转化为卡数据
        /// </summary>
        /// <param name="wrkcarddata">UI显示数据信息</param>
        /// <returns></returns>
        private static byte GetShownDataForCardWorkDays(string wrkcarddata)
        {
            // Reads the seven entries back into flags 6..1 and flag 7 without reversing bits.
            // "Yes" maps to a cleared flag and any other word to a set flag, and flag 0 stays
            // false. Entries 0-6 are indexed directly, so a list shorter than seven throws
            // ArgumentOutOfRangeException.
            bool[] oneboo = new bool[8];
            List<string> onecardlist = new List<string>();
            DataFormatProcessor.StringToList(wrkcarddata, ';', ref onecardlist, true, true);
            bool bool1 = false;
            for (int i = 0; i < 6; i++)
            {
                bool1 = onecardlist[i] == "Yes" ? false : true;
                oneboo[6 - i] = bool1;
            }
            bool1 = onecardlist[6] == "Yes" ? false : true;
            oneboo[7] = bool1;
            return DataFormatProcessor.BooleanArrayToByte(oneboo);
        }

        /// <summary>
        /// 卡数据转化为UI显示数据
        /// </summary>
        /// <param name="wrk">卡数据信息</param>
        /// <returns></returns>
        private static string GetCardDataForWorkDays_20Block(byte wrk)
        {
            // In the 20-block layout, after the bit reversal, flag 6 comes first and flags 0..5
            // follow, seven entries in all; flag 7 is not written.
            CommonCompute.ReverseBitsInByte(ref wrk);
            bool[] oneboo = DataFormatProcessor.ByteToBooleanArray(wrk);
            List<string> onecardlist = new List<string>();
            string oneconvert = oneboo[6] ? "Yes" : "No";
            onecardlist.Add(oneconvert);
            for (int i = 0; i < 6; i++)
            {
                oneconvert = oneboo[i] ? "Yes" : "No";
                onecardlist.Add(oneconvert);
            }
            return DataFormatProcessor.ListToString(onecardlist, ';');
        }

        /// <summary>
        /// UI显示数据转化为卡数据
        /// </summary>
        /// <param name="wrkcarddata">UI显示数据信息</param>
        /// <returns></returns>
        public static byte GetShownDataForCardWorkDays_20Block(string wrkcarddata)
        {
            // Reads entry 0 into flag 6 and entries 1-6 into flags 0-5. As in the 10-block parser,
            // "Yes" maps to a cleared flag, and flag 7 stays false.
            bool[] oneboo = new bool[8];
            List<string> onecardlist = new List<string>();
            DataFormatProcessor.StringToList(wrkcarddata, ';', ref onecardlist, true, true);
            bool bool1 = false;
            for (int i = 1; i < 7; i++)
            {
                bool1 = onecardlist[i] == "Yes" ? false : true;
                oneboo[i - 1] = bool1;
            }
            bool1 = onecardlist[0] == "Yes" ? false : true;
            oneboo[6] = bool1;
            return DataFormatProcessor.BooleanArrayToByte(oneboo);
        }
        #endregion

        #region 单双周休
        //单周休 and双周休

        #region 卡数据->UI显示数据
        /// <summary>
        /// 获取UI显示数据(卡数据)
        /// </summary>
        /// <param name="shownstr">寒暑假的卡数据</param>
        /// <param name="mongthintlist">月份</param>
        /// <param name="dayintlist">天数</param>
        /// <returns>是否OK</returns>
        private static bool GetHolidayDateFromCardParameter(string shownstr, ref List<int> mongthintlist, ref List<int> dayintlist)
        {
            if (string.IsNullOrEmpty(shownstr))
            {
                return false;
            }

            mongthintlist = new List<int>();
            dayintlist = new List<int>();

            // FixHolidayData runs after hex decoding here and before hex encoding on the write
            // side, so both directions work on the same per-month byte layout.
            byte[] daybytes = DataFormatProcessor.HexStringToBytes(shownstr, true);
            daybytes = Melvoro645ProtocolBase.FixHolidayData(daybytes);
            // A full year is 48 bytes: 12 months of 4 bytes each, every month a 32-bit day mask.
            if (daybytes.Length != 48)
            {
                return false;
            }
            for (int i = 0; i < 12; i++)//按月的顺序总共12个月
            {
                // Both lists stop at 25 entries, matching the 25-byte arrays that GetHolidayBytes
                // fills; later holidays are dropped.
                if (mongthintlist.Count >= 25)
                {
                    break;
                }
                int iMonth = i + 1;
                byte[] onemongthBytes = new byte[4];
                Array.Copy(daybytes, i * 4, onemongthBytes, 0, onemongthBytes.Length);
                // The current year's month length bounds the bits read, so the day-29 bit of
                // February is read only in a leap year.
                int daycount = DateTime.DaysInMonth(DateTime.Now.Year, iMonth);
                List<int> lsdays = GetHolidayDate_OneMonth(onemongthBytes, daycount);
                if (lsdays != null && lsdays.Count >= 1)
                {
                    foreach (int onedayint in lsdays)
                    {
                        if (dayintlist.Count >= 25)
                        {
                            break;
                        }
                        mongthintlist.Add(iMonth);
                        dayintlist.Add(onedayint);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取假期卡数据(一个月)
        /// </summary>
        /// <param name="onemongthBytes">月份组序号</param>
        /// <param name="maxdaycount">最大的天数</param>
        /// <returns></returns>
        private static List<int> GetHolidayDate_OneMonth(byte[] onemongthBytes, int maxdaycount)
        {
            List<int> lsdays = new List<int>();
            bool bool1;
            //处理下日期的数据
            for (int j = 0; j < maxdaycount; j++)
            {
                // Bit j, as numbered by CommonCompute, stands for day j+1, matching
                // GetHolidaySetParameterByte_OneMonth; a mask with bits 0 and 14 set yields days 1
                // and 15.
                bool1 = CommonCompute.GetBitValue(onemongthBytes, j);
                if (bool1)
                {
                    lsdays.Add(j + 1);
                }
            }
            return lsdays;
        }
        #endregion

        #region UI显示数据->卡数据
        /// <summary>
        /// UI显示数据转假期卡数据-->一年
        /// </summary>
        /// <param name="dic_holidayday">月份和对应的天数</param>
        /// <returns></returns>
        private static string GetHolidaySetParameter_OneYear(Dictionary<int, List<int>> dic_holidayday)
        {
            // Months missing from the dictionary keep four zero bytes. Each present month's mask
            // is copied to offset (month-1)*4, so March lands in bytes 8-11.
            byte[] yearbytes = new byte[48];
            for (int i = 0; i < 12; i++)//按月的顺序总共12个月
            {
                int iMonth = i + 1;
                if (dic_holidayday.ContainsKey(iMonth))
                {
                    Array.Copy(GetHolidaySetParameterByte_OneMonth(dic_holidayday[iMonth]), 0, yearbytes, i * 4, 4);
                }
            }
            yearbytes = Melvoro645ProtocolBase.FixHolidayData(yearbytes);//修改日期的倒置顺序
            return DataFormatProcessor.BytesToHexString(yearbytes, true);
        }

        /// <summary>
        /// UI显示数据转卡数据-->按月
        /// </summary>
        /// <param name="daylist">月份对应的天数</param>
        /// <returns></returns>
        private static byte[] GetHolidaySetParameterByte_OneMonth(List<int> daylist)
        {
            // Day d sets bit d-1, so days 1 and 31 set bits 0 and 30; the four bytes give room for
            // days 1..32 only.
            byte[] onemongthBytes = new byte[4];
            foreach (int oneday in daylist)
            {
                CommonCompute.SetBitValue(onemongthBytes, oneday - 1, true);
            }
            return onemongthBytes;
        }
        #endregion

        #region 卡数据->UI显示数据
        /// <summary>
        /// 假期卡数据转UI显示数据-->一年
        /// </summary>
        /// <param name="monthlist">假期月份</param>
        /// <param name="daylist">假期天数</param>
        /// <returns></returns>
        private static List<DateTime> GetOneYearHolidayDateTime(byte[] monthlist, byte[] daylist)
        {
            // Pairs the i-th month with the i-th day in the current year. Months stop at the first
            // 0 or value above 12, days at the first 0 or value above 32, so zero padding ends the
            // lists. new DateTime throws ArgumentOutOfRangeException for a pair that is not a real
            // date, such as month 2 with day 30.
            if (monthlist == null || daylist == null)
            {
                return null;
            }
            List<DateTime> offtime = new List<DateTime>();
            List<int> holidaymonthlist = GetHolidayIntList(monthlist, 12);
            List<int> holidaydaylist = GetHolidayIntList(daylist, 32);
            for (int i = 0; i < holidaymonthlist.Count; i++)
            {
                DateTime oneday = new DateTime(DateTime.Now.Year, holidaymonthlist[i], holidaydaylist[i]);
                offtime.Add(oneday);
            }
            return offtime;
        }

        /// <summary>
        /// 按卡规则提取假期数据-->一年
        /// </summary>
        /// <param name="timebytes">规格数据</param>
        /// <param name="maxtime">最大的月份或天数</param>
        /// <returns></returns>
        private static List<int> GetHolidayIntList(byte[] timebytes, int maxtime)
        {
            // Reads until the first 0 or out-of-range byte, so for a 25-byte array holding three
            // dates followed by zeros, the result has three values.
            List<int> intlist = new List<int>();
            for (int i = 0; i < timebytes.Length; i++)
            {
                int dayint = timebytes[i];
                if (dayint == 0 || dayint > maxtime)
                {
                    break;
                }
                intlist.Add(dayint);
            }
            return intlist;
        }
        #endregion

        #region UI显示数据->卡数据
        /// <summary>
        /// UI显示数据转假期卡数据-->一年
        /// </summary>
        /// <param name="holidaymonthlist">月份</param>
        /// <param name="holidaydaylist">天数</param>
        /// <returns></returns>
        private static string GetOneYearHolidayForCardData(byte[] holidaymonthlist, byte[] holidaydaylist)
        {
            // The fallback string comes from a fresh 48-byte buffer passed through
            // ReverseBitsInBytes, so it has the full-year length but carries no dates from the
            // input.
            byte[] holidaymonth = new byte[48];
            CommonCompute.ReverseBitsInBytes(holidaymonth);
            string holidaystring = DataFormatProcessor.BytesToHexString(holidaymonth, true);
            if (holidaymonthlist == null || holidaydaylist == null)
            {
                return holidaystring;
            }
            List<DateTime> offtime = GetOneYearHolidayDateTime(holidaymonthlist, holidaydaylist);
            if (offtime == null)
            {
                return holidaystring;
            }
            Dictionary<int, List<int>> offimes = new Dictionary<int, List<int>>();//月:天
            foreach (var item in offtime)
            {
                int tempmonth = item.Month;
                int tempday = item.Day;
                // Duplicate month/day pairs collapse into one entry, and grouping days by month
                // gives GetHolidaySetParameter_OneYear one mask per month.
                if (offimes.ContainsKey(tempmonth))
                {
                    if (!offimes[tempmonth].Contains(tempday))
                    {
                        offimes[tempmonth].Add(tempday);
                    }
                }
                else
                {
                    List<int> onemonthday = new List<int>();
                    onemonthday.Add(tempday);
                    offimes.Add(tempmonth, onemonthday);
                }
            }
            if (offimes.Count < 1)
            {
                return holidaystring;
            }
            return GetHolidaySetParameter_OneYear(offimes);
        }

        /// <summary>
        /// 按卡数据转UI显示数据
        /// </summary>
        /// <param name="cardata">假期卡数据</param>
        /// <param name="holidaymonthlist">月份</param>
        /// <param name="holidaydaylist">天数</param>
        /// <returns></returns>
        private static bool GetOneYearHolidayShownDataFromCardData(string cardata, ref byte[] holidaymonthlist, ref byte[] holidaydaylist)
        {
            if (string.IsNullOrEmpty(cardata))
            {
                return false;
            }

            List<int> holidaymonthintlist = new List<int>();
            List<int> holidaydayintlist = new List<int>();

            if (!GetHolidayDateFromCardParameter(cardata, ref holidaymonthintlist, ref holidaydayintlist))
            {
                return false;
            }
            // Each list becomes a 25-byte array in which entry i of the month array pairs with
            // entry i of the day array, and unused tail bytes are 0.
            holidaymonthlist = GetHolidayBytes(holidaymonthintlist);
            holidaydaylist = GetHolidayBytes(holidaydayintlist);
            return true;
        }

        /// <summary>
        /// //绑定月份什么日
        /// </summary>
        /// <param name="timelist">需要绑定的数据(月或天)</param>
        /// <returns></returns>
        private static byte[] GetHolidayBytes(List<int> timelist)
        {
            // The array length is fixed at 25, matching the 25-entry cap the holiday readers apply
            // before calling this; values are cast to byte without checks.
            byte[] timebytes = new byte[25];
            for (int i = 0; i < timelist.Count; i++)
            {
                timebytes[i] = (byte)timelist[i];
            }
            return timebytes;
        }
        #endregion

        //单周休-双周休 and 寒暑假

        #region 卡数据->UI显示数据
        /// <summary>
        /// 获取UI显示数据(卡数据)-->现在年的上下半年月
        /// </summary>
        /// <param name="isfirst">上or下半年</param>
        /// <param name="shownstr">寒暑假的卡数据</param>
        /// <param name="mongthintlist">月份</param>
        /// <param name="dayintlist">天数</param>
        /// <returns>是否OK</returns>
        private static bool GetHalfYearHolidayDateFromCardParameter(bool isfirst, string shownstr,
            ref List<int> mongthintlist, ref List<int> dayintlist)
        {
            if (string.IsNullOrEmpty(shownstr))
            {
                return false;
            }
            // Existing lists are appended to rather than replaced, which lets
            // GetOneYearHolidayShownDataFromCardDataByHalfData gather both halves into one pair of
            // lists.
            if (mongthintlist == null)
            {
                mongthintlist = new List<int>();//月
            }
            if (dayintlist == null)
            {
                dayintlist = new List<int>();//日
            }
            byte[] daybytes = DataFormatProcessor.HexStringToBytes(shownstr, true);
            daybytes = Melvoro645ProtocolBase.FixHolidayData(daybytes);
            // A half year is 24 bytes: six months of 4-byte day masks.
            if (daybytes.Length != 24)
            {
                return false;
            }
            for (int i = 0; i < 6; i++)//每半年总共6个月
            {
                // isfirst selects months 1-6, otherwise 7-12; for example i=2 gives March in the
                // first half and September in the second.
                int iMonth = isfirst ? i + 1 : i + 6 + 1;
                // When the lists are shared between halves, the 25-entry cap counts entries from
                // both halves together.
                if (mongthintlist.Count >= 25)
                {
                    break;
                }
                byte[] onemongthBytes = new byte[4];
                Array.Copy(daybytes, i * 4, onemongthBytes, 0, onemongthBytes.Length);
                int daycount = DateTime.DaysInMonth(DateTime.Now.Year, iMonth);
                List<int> lsdays = GetHolidayDate_OneMonth(onemongthBytes, daycount);
                if (lsdays != null && lsdays.Count >= 1)
                {
                    foreach (int onedayint in lsdays)
                    {
                        if (dayintlist.Count >= 25)
                        {
                            break;
                        }
                        mongthintlist.Add(iMonth);
                        dayintlist.Add(onedayint);
                    }
                }
            }
            return true;
        }
        #endregion

        #region UI显示数据->卡数据
        /// <summary>
        /// UI显示数据转假期卡数据-->半年
        /// </summary>
        /// <param name="isfirst">上or下半年</param>
        /// <param name="dic_holidayday">月份和对应的天数</param>
        /// <returns></returns>
        private static string GetHolidaySetParameter_OneHalfYear(bool isfirst, Dictionary<int, List<int>> dic_holidayday)
        {
            // Only the six months of the chosen half are taken from the dictionary, and other
            // months in it are ignored, so the caller can pass the whole year's dates for either
            // half.
            byte[] yearbytes = new byte[24];
            for (int i = 0; i < 6; i++)//按月的顺序总共6个月
            {
                int iMonth = isfirst ? i + 1 : i + 6 + 1;
                if (dic_holidayday.ContainsKey(iMonth))
                {
                    Array.Copy(GetHolidaySetParameterByte_OneMonth(dic_holidayday[iMonth]), 0, yearbytes, i * 4, 4);
                }
            }
            yearbytes = Melvoro645ProtocolBase.FixHolidayData(yearbytes);//修改日期的倒置顺序
            return DataFormatProcessor.BytesToHexString(yearbytes, true);
        }
        #endregion

        #region UI显示数据->卡数据
        /// <summary>
        /// UI显示数据转假期卡数据-->半年
        /// </summary>
        /// <param name="holidaymonthlist">月份</param>
        /// <param name="holidaydaylist">天数</param>
        /// <param name="isfirst">上or下半年</param>
        /// <returns></returns>
        private static string GetOneHalfYearHolidayForCardData(byte[] holidaymonthlist, byte[] holidaydaylist, bool isfirst)
        {
            // The fallback is a fresh 24-byte buffer passed through ReverseBitsInBytes and
            // hex-encoded, the length one half-year DI holds.
            byte[] holidaymonth = new byte[24];
            CommonCompute.ReverseBitsInBytes(holidaymonth);
            string holidaystring = DataFormatProcessor.BytesToHexString(holidaymonth, true);
            if (holidaymonthlist == null || holidaydaylist == null)
            {
                return holidaystring;
            }
            // The full date list is parsed; GetHolidaySetParameter_OneHalfYear then keeps only the
            // months of the selected half, so GetSetMeterDataFromOffTimes can pass the same arrays
            // for both halves.
            List<DateTime> offtime = GetOneYearHolidayDateTime(holidaymonthlist, holidaydaylist);
            if (offtime == null)
            {
                return holidaystring;
            }
            Dictionary<int, List<int>> offimes = new Dictionary<int, List<int>>();//月:天
            foreach (var item in offtime)
            {
                int tempmonth = item.Month;
                int tempday = item.Day;
                if (offimes.ContainsKey(tempmonth))
                {
                    if (!offimes[tempmonth].Contains(tempday))
                    {
                        offimes[tempmonth].Add(tempday);
                    }
                }
                else
                {
                    List<int> onemonthday = new List<int>();
                    onemonthday.Add(tempday);
                    offimes.Add(tempmonth, onemonthday);
                }
            }
            if (offimes.Count < 1)
            {
                return holidaystring;
            }

            return GetHolidaySetParameter_OneHalfYear(isfirst, offimes);
        }

        /// <summary>
        /// 按卡数据转UI显示数据
        /// </summary>
        /// <param name="isfirst">上or下半年</param>
        /// <param name="cardata">假期卡数据</param>
        /// <param name="holidaymonthlist">月份</param>
        /// <param name="holidaydaylist">天数</param>
        /// <returns></returns>
        private static bool GetOneHalfYearHolidayShownDataFromCardData(
            bool isfirst, string cardata, ref byte[] holidaymonthlist, ref byte[] holidaydaylist)
        {
            // Unlike the shared-list reader below, this starts from fresh lists, so its output
            // covers one half year only.
            if (string.IsNullOrEmpty(cardata))
            {
                return false;
            }

            List<int> holidaymonthintlist = new List<int>();
            List<int> holidaydayintlist = new List<int>();

            if (!GetHalfYearHolidayDateFromCardParameter(isfirst, cardata, ref holidaymonthintlist, ref holidaydayintlist))
            {
                return false;
            }
            holidaymonthlist = GetHolidayBytes(holidaymonthintlist);
            holidaydaylist = GetHolidayBytes(holidaydayintlist);
            return true;
        }

        /// <summary>
        /// 按卡数据转UI显示数据
        /// </summary>
        /// <param name="firsthalfdata">上半年假期卡数据</param>
        /// <param name="lasthalfdata">下半年假期卡数据</param>
        /// <param name="holidaymonthlist">月份</param>
        /// <param name="holidaydaylist">天数</param>
        /// <returns></returns>
        public static bool GetOneYearHolidayShownDataFromCardDataByHalfData(string firsthalfdata,string lasthalfdata, ref byte[] holidaymonthlist, ref byte[] holidaydaylist)
        {
            // Fails only when both halves are empty. An empty or wrongly sized half is skipped by
            // GetHalfYearHolidayDateFromCardParameter, whose result is ignored, so the other half
            // can still fill the output.
            if (string.IsNullOrEmpty(firsthalfdata) && string.IsNullOrEmpty(lasthalfdata))
            {
                return false;
            }

            List<int> holidaymonthintlist = new List<int>();
            List<int> holidaydayintlist = new List<int>();

            // The first half is read first, so months 1-6 precede 7-12 in the output and claim the
            // 25 slots first.
            GetHalfYearHolidayDateFromCardParameter(true, firsthalfdata, ref holidaymonthintlist, ref holidaydayintlist);
            GetHalfYearHolidayDateFromCardParameter(false,lasthalfdata, ref holidaymonthintlist, ref holidaydayintlist);
            holidaymonthlist = GetHolidayBytes(holidaymonthintlist);
            holidaydaylist = GetHolidayBytes(holidaydayintlist);
            return true;
        }

        #endregion
        #endregion

        #region 发卡器故障
        /// <summary>
        /// 获取当前月/日/发生的总次数-->UI
        /// </summary>
        /// <param name="meterfunstr">卡内数据</param>
        /// <returns></returns>
        private static List<MalFun> GetMeterFunList(string meterfunstr)
        {
            // Expects exactly 40 characters, read as five 8-character records. A record that fails
            // to parse is left out, so the list can hold fewer than five items.
            if (string.IsNullOrEmpty(meterfunstr) || meterfunstr.Length != 40)
            {
                return null;
            }
            List<MalFun> onemonthun = new List<MalFun>();
            for (int i = 0; i < 5; i++)
            {
                MalFun oenfun = GetMeterEventRecord(meterfunstr.Substring(i * 8, 8));
                if (oenfun != null)
                {
                    onemonthun.Add(oenfun);
                }
            }
            return onemonthun;
        }

        /// <summary>
        /// 获取当前月/日/发生的总次数
        /// </summary>
        /// <param name="recorddata">记录数据</param>
        /// <returns></returns>
        private static MalFun GetMeterEventRecord(string recorddata)
        {
            if (string.IsNullOrEmpty(recorddata) || recorddata.Length != 8)
            {
                return null;
            }
            MalFun onefun = new MalFun();

            // Record layout by character: 0-1 count, 2-3 day, 4-5 month; characters 6-7 are not
            // read. A month outside 1..12 rejects the whole record.
            int monthint = DataFormatProcessor.StringToInt(recorddata.Substring(4, 2));
            if (monthint > 12 || monthint < 1)
            {
                return null;
            }
            onefun.month = (byte)monthint;
            // The day is capped at the month's length in the current year, so day 31 in April
            // becomes 30.
            int borday = DateTime.DaysInMonth(DateTime.Now.Year, monthint);
            int dayint = DataFormatProcessor.StringToInt(recorddata.Substring(2, 2));
            if (dayint > borday)
            {
                dayint = borday;
            }
            onefun.day = (byte)dayint;

            // The count is capped at 255 to fit the byte field.
            int malfuncount = DataFormatProcessor.StringToInt(recorddata.Substring(0, 2));
            if (malfuncount > 255)
            {
                malfuncount = 255;
            }
            onefun.malFunCount = (byte)malfuncount;
            return onefun;
        }
        #endregion
        /// <summary>
        /// 构建客标显示对象转写卡数据对象
        /// </summary>
        /// <param name="startDI">开始DI</param>
        /// <param name="setActivityType">是否设置操作竞标</param>
        /// <param name="clientID">构建的客标对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetSetMeterDataInformationFromClientID(
            string startDI, bool setActivityType, ClientID clientID, ref Dictionary<string, string> dicdata)
        {
            // Writes the client fields to consecutive DIs from startDI, each step given by
            // Melvoro645ProtocolBase.NextDI. The indexer overwrites existing keys, so a second
            // call replaces earlier values instead of throwing.
            if (clientID == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            string nextdi = startDI;
            dicdata[nextdi] = clientID.clientID.ToString();
            // Without setActivityType only the client number is written; activity, category,
            // sewdgeSrv and noOfUnits are then left out entirely.
            if (setActivityType)
            {
                nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
                dicdata[nextdi] = clientID.clientActivity.ToString();
                nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
                dicdata[nextdi] = clientID.clientCat.ToString();
                nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
                dicdata[nextdi] = clientID.sewdgeSrv.ToString();
                nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
                dicdata[nextdi] = clientID.noOfUnits.ToString();
            }
            return true;
        }
        /// <summary>
        /// 从读取卡数据构建客标对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="clientID">构建的客标对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetClientIDFromCardData(Dictionary<string, string> dicdata, ref ClientID clientID)
        {
            if (dicdata == null || dicdata.Count < 1)
            {
                return false;
            }
            if (dicdata == null || dicdata.Count < 1)
            {
                return false;
            }
            string startdi = null;
            // When both start DIs are present, the 20-block one wins.
            if (dicdata.ContainsKey("10002000"))//24位客标
            {
                startdi = "10002000";
            }
            else if (dicdata.ContainsKey("10001000"))//12位客标
            {
                startdi = "10001000";
            }
            else
            {
                return false;
            }
            string nextdi = startdi;
            // clientID is replaced with a new object only after a start DI is found. Fields whose
            // DI is absent are set to 0, byte fields are capped at 255 and noOfUnits at 65535.
            clientID = new ClientID();
            int intdata = 0;
            // The client number is parsed as a double and truncated to uint by
            // GetUInt32FromDataString.
            clientID.clientID = GetUInt32FromDataString(dicdata[nextdi]);
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                intdata = DataFormatProcessor.StringToInt(dicdata[nextdi]);
                if (intdata > 255)
                {
                    intdata = 255;
                }
                clientID.clientActivity = (byte)intdata;
            }
            else
            {
                clientID.clientActivity = 0;
            }
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                intdata = DataFormatProcessor.StringToInt(dicdata[nextdi]);
                if (intdata > 255)
                {
                    intdata = 255;
                }
                clientID.clientCat = (byte)intdata;
            }
            else
            {
                clientID.clientCat = 0;
            }
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                intdata = DataFormatProcessor.StringToInt(dicdata[nextdi]);
                if (intdata > 255)
                {
                    intdata = 255;
                }
                clientID.sewdgeSrv = (byte)intdata;
            }
            else
            {
                clientID.sewdgeSrv = 0;
            }
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                intdata = DataFormatProcessor.StringToInt(dicdata[nextdi]);
                if (intdata > ushort.MaxValue)
                {
                    intdata = ushort.MaxValue;
                }
                clientID.noOfUnits = (ushort)intdata;
            }
            else
            {
                clientID.noOfUnits = 0;
            }
            return true;
        }
        /// <summary>
        /// 获取客标的回抄信息
        /// </summary>
        /// <param name="readlist">回抄数据的DI列表</param>
        private static void GetReadMeterDataForClientID(ref List<string> readlist)
        {
            // Readback always asks for the 20-block client range 10002000..10002007, and skips it
            // when its start DI is already listed.
            if (readlist.Contains("10002000"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10002000", "10002007", true, ref readlist);
        }

        /// <summary>
        /// 构建表号显示对象转写卡数据对象
        /// </summary>
        /// <param name="startDI">开始DI</param>
        /// <param name="meterID">构建的表号对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetSetMeterDataInformationFromMeterID(string startDI,
            MeterID meterID, ref Dictionary<string, string> dicdata)
        {
            // Only the two known meter start DIs are accepted; any other start fails before
            // dicdata is touched.
            if (meterID == null || string.IsNullOrEmpty(startDI)
                || startDI != "10001100" && startDI != "10002100")
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            string nextdi = startDI;
            dicdata[nextdi] = meterID.meterID.ToString();
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            dicdata[nextdi] = meterID.meterDim.ToString();
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            dicdata[nextdi] = meterID.meterOrigin.ToString();
            // meterMan bytes become text through DataFormatProcessor.BytesToString; an empty
            // result is replaced by "00" so this DI always carries data.
            string hextr = DataFormatProcessor.BytesToString(meterID.meterMan, true);
            if (string.IsNullOrEmpty(hextr))
            {
                hextr = "00";
            }
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            dicdata[nextdi] = hextr;
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            dicdata[nextdi] = meterID.chargeMode.ToString();
            return true;
        }
        /// <summary>
        /// 获取表号的回抄信息
        /// </summary>
        /// <param name="readlist">回抄数据的DI列表</param>
        private static void GetReadMeterDataForMeterID(ref List<string> readlist)
        {
            // Readback uses the 20-block meter range 10002100..10002109, skipped when its start DI
            // is already listed.
            if (readlist.Contains("10002100"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10002100", "10002109", true, ref readlist);
        }
        /// <summary>
        /// 从读取卡数据构建表号对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="meterID">构建的表号对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetMeterIDFromCardData(Dictionary<string, string> dicdata, ref MeterID meterID)
        {
            if (dicdata == null || dicdata.Count < 1)
            {
                return false;
            }
            string startdi = null;
            if (dicdata.ContainsKey("10002100"))//24位表号
            {
                startdi = "10002100";
            }
            else if (dicdata.ContainsKey("10001100"))//12位表号
            {
                startdi = "10001100";
            }
            else
            {
                return false;
            }
            // meterID is replaced only after a start DI is found. meterMan defaults to a new
            // 2-byte array when its DI is missing; meterDim and chargeMode are capped at 255 and
            // meterOrigin at 65535.
            meterID = new MeterID();
            int intdata = 0;
            string nextdi = startdi;
            meterID.meterID = GetUInt32FromDataString(dicdata[nextdi]);
            int pformatData = 0;
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                intdata = DataFormatProcessor.StringToInt(dicdata[nextdi]);
                if (intdata > 255)
                {
                    intdata = 255;
                }
                pformatData = intdata;
            }
            meterID.meterDim = (byte)pformatData;
            pformatData = 0;
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                intdata = DataFormatProcessor.StringToInt(dicdata[nextdi]);
                if (intdata > ushort.MaxValue)
                {
                    intdata = ushort.MaxValue;
                }
                pformatData = intdata;
            }
            meterID.meterOrigin = (ushort)pformatData;
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                meterID.meterMan = DataFormatProcessor.StringToBytes(dicdata[nextdi], true);
            }
            else
            {
                meterID.meterMan = new byte[2];
            }
            pformatData = 0;
            nextdi = Melvoro645ProtocolBase.NextDI(nextdi);
            if (dicdata.ContainsKey(nextdi))
            {
                intdata = DataFormatProcessor.StringToInt(dicdata[nextdi]);
                if (intdata > 255)
                {
                    intdata = 255;
                }
                pformatData = intdata;
            }
            meterID.chargeMode = (byte)pformatData;
            return true;
        }

        /// <summary>
        /// 构建计费方案显示对象转写卡数据对象(20块规格)
        /// </summary>
        /// <param name="data">构建的计费方案对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetSetMeterDataFromPriceSched_20Block(PriceSched data, ref Dictionary<string, string> dicdata)
        {
            // Requires a non-null schedule whose monthFees holds exactly two entries; otherwise it
            // returns false and dicdata is untouched.
            if (data == null || data.monthFees.Length != 2)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            // Money fields are ushort hundredths written as decimal text, so monthFees[0]=250 is
            // stored as 2.5.
            dicdata["10002200"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[0]);
            dicdata["10002204"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[1]);
            // Starting laststepindex at 16 puts it past the last of the 16 slots, so no slot is
            // treated as an end marker; with systemcheck false it is not changed.
            int laststepindex = 16;
            GetPriceItemCardData("10002208", "10002248", data.monthStepFees, "1000228F", ref dicdata, ref laststepindex,false);
            // 10002248 is the end DI of the step-fee walk, which stopped just before it, so the
            // options byte is written here on its own.
            dicdata["10002248"] = data.monthFeesOptions.ToString();
            dicdata["10002249"] = GetWriteDataValueFromUIShownData_Divide100(data.perMeterFees);
            dicdata["1000224D"] = GetPriceModeCardData(data.pricing);
            laststepindex = 16;
            // aStepMax is written before aPrice and both share laststepindex, so an end index
            // found in the step pass would carry into the price pass. The step values go out as
            // plain integers because this range begins at startvolume 1000228F.
            GetPriceItemCardData("1000228F", "100022CF", data.aStepMax, "1000228F", ref dicdata, ref laststepindex, false);
            GetPriceItemCardData("1000224F", "1000228F", data.aPrice, "1000228F", ref dicdata, ref laststepindex, false);
            // The 20-block layout stores the application date with its time, whereas the 10-block
            // writer stores only the date.
            dicdata["100022CF"] = data.appDate.ToString("yyyy/MM/dd HH:mm:ss");
            dicdata["100022D6"] = data.swgPerCent.ToString();
            dicdata["100022D8"] = GetWriteDataValueFromUIShownData_Divide100(data.swgPrice);
            dicdata["100022DC"] = data.noOfUnitsIncludedInCalc.ToString();
            return true;
        }
        /// <summary>
        /// 获取计费方案的回抄信息
        /// </summary>
        /// <param name="readlist">回抄数据的DI列表</param>
        private static void GetReadMeterDataForPriceSched_20Block(ref List<string> readlist)
        {
            // Requests 10002200..100022DC inclusive unless the range start is already present.
            if (readlist.Contains("10002200"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10002200", "100022DC", true, ref readlist);
        }
        /// <summary>
        /// 从读取卡数据构建计费方案对象(20块规格)
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的计费方案对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetPriceSchedFromCardData_20Block(Dictionary<string, string> dicdata, ref PriceSched data)
        {
            // Returns false without touching data when 10002200 is absent; otherwise data is
            // replaced by a new schedule.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10002200"))
            {
                return false;
            }
            int i = 0;
            data = new PriceSched();
            data.monthFees = new ushort[2];
            data.monthFees[0] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10002200"]);
            // 10002204 is read with the indexer, so a dictionary that holds 10002200 but not
            // 10002204 throws KeyNotFoundException.
            data.monthFees[1] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10002204"]);
            // The step-fee list is read as hundredths because its start 10002208 differs from
            // startvolume; the aStepMax list further down starts at startvolume and is read as
            // whole numbers.
            GetPriceItemInt16FromCardData("10002208", "10002248", "1000228F", dicdata, ref data.monthStepFees);
            if (dicdata.ContainsKey("10002248"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["10002248"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.monthFeesOptions = (byte)i;
            }
            else
            {
                data.monthFeesOptions = 0;
            }
            if (dicdata.ContainsKey("10002249"))
            {
                data.perMeterFees = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10002249"]);
            }
            else
            {
                data.perMeterFees = 0;
            }
            if (dicdata.ContainsKey("1000224D"))
            {
                // The 16 flag words become a short that is cast to ushort, so all 16 bits survive
                // the round trip.
                data.pricing = (ushort)GetPriceModeShownFromCardData(dicdata["1000224D"]);
            }
            else
            {
                data.pricing = 0;
            }
            GetPriceItemInt16FromCardData("1000224F", "1000228F", "1000228F", dicdata, ref data.aPrice);
            GetPriceItemInt16FromCardData("1000228F", "100022CF", "1000228F", dicdata, ref data.aStepMax);
            DateTime timedefault = new DateTime(2000, 1, 1);
            if (dicdata.ContainsKey("100022CF"))
            {
                data.appDate = DataFormatProcessor.GetDateTimeFromMeterData(dicdata["100022CF"], "yyyy/MM/dd HH:mm:ss", timedefault);
            }
            else
            {
                data.appDate = timedefault;
            }
            if (dicdata.ContainsKey("100022D6"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["100022D6"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.swgPerCent = (byte)i;
            }
            else
            {
                data.swgPerCent = 0;
            }
            if (dicdata.ContainsKey("100022D8"))
            {
                data.swgPrice = GetUIShownDataFromCardWriteData_Multiply100(dicdata["100022D8"]);
            }
            else
            {
                data.swgPrice = 0;
            }
            if (dicdata.ContainsKey("100022DC"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["100022DC"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.noOfUnitsIncludedInCalc = (byte)i;
            }
            else
            {
                data.noOfUnitsIncludedInCalc = 0;
            }
            return true;
        }

        /// <summary>
        /// 构建第二计费方案显示对象转写卡数据对象
        /// </summary>
        /// <param name="data">构建的计费方案对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetSetMeterDataFromPriceSched_ReservePriceScheme_20Block(PriceSched data, ref Dictionary<string, string> dicdata)
        {
            // Mirrors the 20-block main schedule writer with every DI moved from the 100022xx
            // range to 100023xx, so both schedules can sit in one dictionary.
            if (data == null || data.monthFees.Length != 2)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            dicdata["10002300"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[0]);
            dicdata["10002304"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[1]);
            int laststepindex = 16;
            GetPriceItemCardData("10002308", "10002348", data.monthStepFees, "1000238F", ref dicdata, ref laststepindex, false);
            dicdata["10002348"] = data.monthFeesOptions.ToString();

            dicdata["10002349"] = GetWriteDataValueFromUIShownData_Divide100(data.perMeterFees);
            dicdata["1000234D"] = GetPriceModeCardData(data.pricing);
            laststepindex = 16;
            GetPriceItemCardData("1000238F", "100023CF", data.aStepMax, "1000238F", ref dicdata, ref laststepindex, false);
            GetPriceItemCardData("1000234F", "1000238F", data.aPrice, "1000238F", ref dicdata, ref laststepindex, false);
            dicdata["100023CF"] = data.appDate.ToString("yyyy/MM/dd HH:mm:ss");
            dicdata["100023D6"] = data.swgPerCent.ToString();
            dicdata["100023D8"] = GetWriteDataValueFromUIShownData_Divide100(data.swgPrice);
            dicdata["100023DC"] = data.noOfUnitsIncludedInCalc.ToString();
            return true;
        }
        /// <summary>
        /// Requests the reserve range 10002300..100023DC unless its start DI is already listed.
        /// </summary>
        private static void GetReadMeterDataForPriceSched_ReservePriceScheme_20Block(ref List<string> readlist)
        {
            if (readlist.Contains("10002300"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10002300", "100023DC", true, ref readlist);
        }

        /// <summary>
        /// 从读取卡数据构建第二计费方案对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的计费方案对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetPriceSchedFromCardData_ReservePriceScheme_20Block(Dictionary<string, string> dicdata, ref PriceSched data)
        {
            // Parses the 100023xx DIs the same way GetPriceSchedFromCardData_20Block parses
            // 100022xx, and returns false without changes when 10002300 is absent.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10002300"))
            {
                return false;
            }
            int i = 0;
            data = new PriceSched();
            data.monthFees = new ushort[2];
            data.monthFees[0] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10002300"]);
            data.monthFees[1] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10002304"]);
            GetPriceItemInt16FromCardData("10002308", "10002348", "1000238F", dicdata, ref data.monthStepFees);
            if (dicdata.ContainsKey("10002348"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["10002348"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.monthFeesOptions = (byte)i;
            }
            else
            {
                data.monthFeesOptions = 0;
            }

            if (dicdata.ContainsKey("10002349"))
            {
                data.perMeterFees = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10002349"]);
            }
            else
            {
                data.perMeterFees = 0;
            }
            if (dicdata.ContainsKey("1000234D"))
            {
                data.pricing = (ushort)GetPriceModeShownFromCardData(dicdata["1000234D"]);
            }
            else
            {
                data.pricing = 0;
            }
            GetPriceItemInt16FromCardData("1000234F", "1000238F", "1000238F", dicdata, ref data.aPrice);
            GetPriceItemInt16FromCardData("1000238F", "100023CF", "1000238F", dicdata, ref data.aStepMax);
            DateTime timedefault = new DateTime(2000, 1, 1);
            if (dicdata.ContainsKey("100023CF"))
            {
                data.appDate = DataFormatProcessor.GetDateTimeFromMeterData(dicdata["100023CF"], "yyyy/MM/dd HH:mm:ss", timedefault);
            }
            else
            {
                data.appDate = timedefault;
            }
            if (dicdata.ContainsKey("100023D6"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["100023D6"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.swgPerCent = (byte)i;
            }
            else
            {
                data.swgPerCent = 0;
            }
            if (dicdata.ContainsKey("100023D8"))
            {
                data.swgPrice = GetUIShownDataFromCardWriteData_Multiply100(dicdata["100023D8"]);
            }
            else
            {
                data.swgPrice = 0;
            }
            if (dicdata.ContainsKey("100023DC"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["100023DC"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.noOfUnitsIncludedInCalc = (byte)i;
            }
            else
            {
                data.noOfUnitsIncludedInCalc = 0;
            }
            return true;
        }

        /// <summary>
        /// 构建计费方案显示对象转写卡数据对象(10块规格)
        /// </summary>
        /// <param name="data">构建的计费方案对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetSetMeterDataFromPriceSched_10Block(PriceSched data, ref Dictionary<string, string> dicdata)
        {
            // 10-block variant of the schedule writer, using the 100012xx DIs with the same
            // offsets as the 20-block layout.
            if (data == null || data.monthFees.Length != 2)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            dicdata["10001200"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[0]);
            dicdata["10001204"] = GetWriteDataValueFromUIShownData_Divide100(data.monthFees[1]);
            int laststepindex = 16;
            GetPriceItemCardData("10001208", "10001248", data.monthStepFees, "1000128F", ref dicdata, ref laststepindex,false);
            dicdata["10001248"] = data.monthFeesOptions.ToString();
            dicdata["10001249"] = GetWriteDataValueFromUIShownData_Divide100(data.perMeterFees);
            dicdata["1000124D"] = GetPriceModeCardData(data.pricing);
            laststepindex = 16;
            GetPriceItemCardData("1000128F", "100012CF", data.aStepMax, "1000128F", ref dicdata, ref laststepindex, false);
            GetPriceItemCardData("1000124F", "1000128F", data.aPrice, "1000128F", ref dicdata, ref laststepindex, false);
            // Only the date is written here, with the pattern yyyy/MM/dd.
            dicdata["100012CF"] = data.appDate.ToString("yyyy/MM/dd");
            dicdata["100012D6"] = data.swgPerCent.ToString();
            dicdata["100012D8"] = GetWriteDataValueFromUIShownData_Divide100(data.swgPrice);
            dicdata["100012DC"] = data.noOfUnitsIncludedInCalc.ToString();
            return true;
        }
        /// <summary>
        /// 获取计费方案的回抄信息
        /// </summary>
        /// <param name="readlist">回抄数据的DI列表</param>
        private static void GetReadMeterDataForPriceSched_10Block(ref List<string> readlist)
        {
            // Requests 10001200..100012DC unless its start DI is already listed.
            if (readlist.Contains("10001200"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10001200", "100012DC", true, ref readlist);
        }
        /// <summary>
        /// 从读取卡数据构建计费方案对象(10块规格)
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的计费方案对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetPriceSchedFromCardData_10Block(Dictionary<string, string> dicdata, ref PriceSched data)
        {
            // Same parsing as the 20-block reader over the 100012xx DIs. appDate is parsed with
            // the full date-time pattern and 2000-01-01 as its default.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001200"))
            {
                return false;
            }
            int i = 0;
            data = new PriceSched();
            data.monthFees = new ushort[2];
            data.monthFees[0] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10001200"]);
            data.monthFees[1] = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10001204"]);
            GetPriceItemInt16FromCardData("10001208", "10001248", "1000128F", dicdata, ref data.monthStepFees);
            if (dicdata.ContainsKey("10001248"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["10001248"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.monthFeesOptions = (byte)i;
            }
            else
            {
                data.monthFeesOptions = 0;
            }

            if (dicdata.ContainsKey("10001249"))
            {
                data.perMeterFees = GetUIShownDataFromCardWriteData_Multiply100(dicdata["10001249"]);
            }
            else
            {
                data.perMeterFees = 0;
            }
            if (dicdata.ContainsKey("1000124D"))
            {
                data.pricing = (ushort)GetPriceModeShownFromCardData(dicdata["1000124D"]);
            }
            else
            {
                data.pricing = 0;
            }
            GetPriceItemInt16FromCardData("1000124F", "1000128F", "1000128F", dicdata, ref data.aPrice);
            GetPriceItemInt16FromCardData("1000128F", "100012CF", "1000128F", dicdata, ref data.aStepMax);
            DateTime timedefault = new DateTime(2000, 1, 1);
            if (dicdata.ContainsKey("100012CF"))
            {
                data.appDate = DataFormatProcessor.GetDateTimeFromMeterData(dicdata["100012CF"], "yyyy/MM/dd HH:mm:ss", timedefault);
            }
            else
            {
                data.appDate = timedefault;
            }
            if (dicdata.ContainsKey("100012D6"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["100012D6"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.swgPerCent = (byte)i;
            }
            else
            {
                data.swgPerCent = 0;
            }
            if (dicdata.ContainsKey("100012D8"))
            {
                data.swgPrice = GetUIShownDataFromCardWriteData_Multiply100(dicdata["100012D8"]);
            }
            else
            {
                data.swgPrice = 0;
            }
            if (dicdata.ContainsKey("100012DC"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["100012DC"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.noOfUnitsIncludedInCalc = (byte)i;
            }
            else
            {
                data.noOfUnitsIncludedInCalc = 0;
            }
            return true;
        }
        /// <summary>
        /// 获取扣费的回抄信息
        /// </summary>
        /// <param name="readlist">回抄数据的DI列表</param>
        private static void GetReadMeterDataForDeductions(ref List<string> readlist)
        {
            // Requests the deduction range 10001400..10001410 unless its start DI is already
            // listed.
            if (readlist.Contains("10001400"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10001400", "10001410", true, ref readlist);
        }
        /// <summary>
        /// 构建扣费显示对象转写卡数据对象
        /// </summary>
        /// <param name="data">构建的扣费对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetSetMeterDataFromDeductions(Deductions data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            // monthFees is written as an 8-byte hex double, so fractional and negative amounts
            // survive the round trip through GetDeductionsFromCardData.
            dicdata["10001400"] = Get8BytesHexStringFromDouble(data.monthFees);//带符号
            dicdata["10001408"] = data.appDate.ToString("yyyy/MM/dd HH:mm:ss");
            dicdata["1000140F"] = data.month.ToString();
            return true;
        }
        /// <summary>
        /// Uses the same DIs as GetSetMeterDataFromDeductions, but monthFees is plain decimal text
        /// instead of hex, so GetDeductionsFromCardData cannot decode this output.
        /// </summary>
        private static bool GetSetMeterDataFromDeductions_ForCollectDataShown(Deductions data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            dicdata["10001400"] = data.monthFees.ToString();//带符号
            dicdata["10001408"] = data.appDate.ToString("yyyy/MM/dd HH:mm:ss");
            dicdata["1000140F"] = data.month.ToString();
            return true;
        }
        /// <summary>
        /// 从读取卡数据构建扣费对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的扣费对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetDeductionsFromCardData(Dictionary<string, string> dicdata, ref Deductions data)
        {
            // Returns false without changes when 10001400 is absent. month is capped at 255 and
            // appDate defaults to 2000-01-01.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001400"))
            {
                return false;
            }
            data = new Deductions();
            data.monthFees = GetDoubleFrom8BytesHexString(dicdata["10001400"]);//带符号
            DateTime timedefault = new DateTime(2000, 1, 1);
            if (dicdata.ContainsKey("10001408"))
            {
                data.appDate = DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001408"], "yyyy/MM/dd HH:mm:ss", timedefault);
            }
            else
            {
                data.appDate = timedefault;
            }
            if (dicdata.ContainsKey("1000140F"))
            {
                int i = DataFormatProcessor.StringToInt(dicdata["1000140F"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.month = (byte)i;
            }
            else
            {
                data.month = 0;
            }
            if (dicdata.ContainsKey("10001410"))
            {
                DataFormatProcessor.StringToInt(dicdata["10001410"]);
            }
            return true;
        }
        /// <summary>
        /// 获取非工作时间的回抄信息
        /// </summary>
        /// <param name="readlist">回抄数据的DI列表</param>
        private static void GetReadMeterDataForOffTimes(ref List<string> readlist)
        {
            // Requests 10001500..1000151F unless its start DI is already listed.
            if (readlist.Contains("10001500"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10001500", "1000151F", true, ref readlist);
        }
        /// <summary>
        /// 构建非工作时间显示对象转写卡数据对象
        /// </summary>
        /// <param name="data">构建的非工作时间对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetSetMeterDataFromOffTimes(OffTimes data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            // Work days become seven ';'-separated Yes/No entries through GetCardDataForWorkDays.
            dicdata["10001500"] = GetCardDataForWorkDays(data.WrkDays);
            dicdata["10001501"] = data.CutOffTime.ToString();
            dicdata["10001502"] = data.GracePeriod.ToString();
            // Hours are written as two digits plus ":00", so WEndHr 7 gives "07:00"; the reader
            // takes back only the first two characters.
            dicdata["10001503"] = data.WEndHr.ToString("D2") + ":00";
            dicdata["10001505"] = data.WStartHr.ToString("D2") + ":00";
            //单双周休
            dicdata["10001507"] = GetOneHalfYearHolidayForCardData(data.HolidayMonth, data.HolidayDay, true);
            // Both halves receive the same full-year arrays. 10001507 keeps months 1-6 and
            // 1000151F keeps months 7-12.
            dicdata["1000151F"] = GetOneHalfYearHolidayForCardData(data.HolidayMonth, data.HolidayDay, false);
            return true;
        }
        /// <summary>
        /// 从读取卡数据构建非工作时间对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的非工作时间对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetOffTimesFromCardData(Dictionary<string, string> dicdata, ref OffTimes data)
        {
            // Returns false without changes when 10001500 is absent; each numeric field is capped
            // at 255 and defaults to 0 when its DI is missing.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001500"))
            {
                return false;
            }
            data = new OffTimes();
            // GetShownDataForCardWorkDays indexes seven entries, so a shorter work-day string
            // throws here.
            data.WrkDays = GetShownDataForCardWorkDays(dicdata["10001500"]);
            int i = 0;
            if (dicdata.ContainsKey("10001501"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["10001501"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.CutOffTime = (byte)i;
            }
            else
            {
                data.CutOffTime = 0;
            }
            if (dicdata.ContainsKey("10001502"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["10001502"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.GracePeriod = (byte)i;
            }
            else
            {
                data.GracePeriod = 0;
            }
            if (dicdata.ContainsKey("10001503"))
            {
                // Substring(0, 2) throws ArgumentOutOfRangeException for stored text shorter than
                // two characters; "07:00" gives 7.
                i = DataFormatProcessor.StringToInt(dicdata["10001503"].Substring(0, 2));
                if (i > 255)
                {
                    i = 255;
                }
                data.WEndHr = (byte)i;
            }
            else
            {
                data.WEndHr = 0;
            }
            if (dicdata.ContainsKey("10001505"))
            {
                i = DataFormatProcessor.StringToInt(dicdata["10001505"].Substring(0, 2));
                if (i > 255)
                {
                    i = 255;
                }
                data.WStartHr = (byte)i;
            }
            else
            {
                data.WStartHr = 0;
            }
            // Missing halves become empty strings, which the half-year parser skips. If both are
            // empty, the holiday arrays keep whatever the new OffTimes holds.
            string firstHalfdata = dicdata.ContainsKey("10001507") ? dicdata["10001507"] : "";
            string lastHalfata = dicdata.ContainsKey("1000151F") ? dicdata["1000151F"] : "";
            GetOneYearHolidayShownDataFromCardDataByHalfData(firstHalfdata, lastHalfata, ref data.HolidayMonth, ref data.HolidayDay);
            return true;
        }
        /// <summary>
        /// 获取本次充值的回抄信息
        /// </summary>
        /// <param name="readlist">回抄数据的DI列表</param>
        private static void GetReadMeterDataForThisCreditInfo(ref List<string> readlist)
        {
            // Requests 10001600..10001609 unless its start DI is already listed.
            if (readlist.Contains("10001600"))
            {
                return;
            }
            GetReadDIList_StartDIToEndDI("10001600", "10001609", true, ref readlist);
        }
        /// <summary>
        /// 构建本次充值显示对象转写卡数据对象
        /// </summary>
        /// <param name="data">构建的本次充值对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetSetMeterDataFromThisCreditInfo(ThisCreditInfo data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            // chargeAmount is stored as an 8-byte hex double, while cutOffWarnLmt and chargeNo are
            // stored as decimal text.
            dicdata["10001600"] = Get8BytesHexStringFromDouble(data.chargeAmount);
            dicdata["10001608"] = data.cutOffWarnLmt.ToString();
            dicdata["10001609"] = data.chargeNo.ToString();
            return true;
        }

        /// <summary>
        /// Writes chargeAmount as decimal text rather than hex, so GetThisCreditInfoFromCardData
        /// cannot decode this output.
        /// </summary>
        private static bool GetSetMeterDataFromThisCreditInfo_ForCollectDataShown(ThisCreditInfo data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            dicdata["10001600"] = data.chargeAmount.ToString();
            dicdata["10001608"] = data.cutOffWarnLmt.ToString();
            dicdata["10001609"] = data.chargeNo.ToString();
            return true;
        }
        /// <summary>
        /// 从读取卡数据构建本次充值对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的本次充值对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetThisCreditInfoFromCardData(Dictionary<string, string> dicdata, ref ThisCreditInfo data)
        {
            // Returns false without changes when 10001600 is absent; cutOffWarnLmt is capped at
            // 255 and chargeNo defaults to 0.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001600"))
            {
                return false;
            }
            data = new ThisCreditInfo();
            data.chargeAmount = GetDoubleFrom8BytesHexString(dicdata["10001600"]);
            if (dicdata.ContainsKey("10001608"))
            {
                int i = DataFormatProcessor.StringToInt(dicdata["10001608"]);
                if (i > 255)
                {
                    i = 255;
                }
                data.cutOffWarnLmt = (byte)i;
            }
            else
            {
                data.cutOffWarnLmt = 0;
            }
            if (dicdata.ContainsKey("10001609"))
            {
                data.chargeNo = (uint)DataFormatProcessor.StringToInt(dicdata["10001609"]);
            }
            else
            {
                data.chargeNo = 0;
            }
            return true;
        }


        /// <summary>
        /// 从读取卡数据构建读数和电量对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">读数和电量</param>
        /// <returns>构建是否OK</returns>
        private static bool GetReadingQuantityFromMeterRebackCardData(Dictionary<string, string> dicdata, ref ReadingsQty data)
        {
            // Returns false without changes when 10001800 is absent; quantityTotalNeg defaults to
            // 0 when its DI is missing.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001800"))
            {
                return false;
            }
            data = new ReadingsQty();
            data.reading = GetDoubleFrom8BytesHexString(dicdata["10001800"]);

            if (dicdata.ContainsKey("10001808"))
            {
                data.quantityTotalNeg = GetDoubleFrom8BytesHexString(dicdata["10001808"]);//总度数-->因为是累加数
            }
            else
            {
                data.quantityTotalNeg = 0;//总度数-->因为是累加数
            }
            if (dicdata.ContainsKey("10001810"))
            {
                // GetCreditOrQuantity returns null unless the stored text holds exactly 12 hex
                // doubles, so monthConusmption can end up null.
                data.monthConusmption = GetCreditOrQuantity(dicdata["10001810"], 12);//12个月-->存的为负数
            }
            return true;
        }

        /// <summary>
        /// 构建读数和电量显示对象转写卡数据对象
        /// </summary>
        /// <param name="data">构建的读数和电量对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetMeterDataFromReadingQuantity_ForCollectDataShown(ReadingsQty data, ref Dictionary<string, string> dicdata)
        {
            // Reading and total go out as hex doubles, but the monthly list is decimal text, so
            // this output mixes both encodings and GetReadingQuantityFromMeterRebackCardData
            // cannot decode the monthly part.
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            dicdata["10001800"] = Get8BytesHexStringFromDouble(data.reading);
            dicdata["10001808"] = Get8BytesHexStringFromDouble(data.quantityTotalNeg);
            dicdata["10001810"] = GetStringCreditOrQuantity_ForCollectDataShown(data.monthConusmption, 12);
            return true;
        }

        /// <summary>
        /// 从读取卡数据构建当前信用余额对象
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的当前信用余额对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetCurrentCreditBalanceFromMeterRebackCardData(Dictionary<string, string> dicdata, ref CreditBalance data)
        {
            // Returns false without changes when 10001900 is absent. Every other amount is set
            // only when its DI exists, so missing ones keep the new object's defaults.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001900"))
            {
                return false;
            }
            data = new CreditBalance();
            data.remainCredit = GetDoubleFrom8BytesHexString(dicdata["10001900"]);
            if (dicdata.ContainsKey("10001908"))
            {
                data.overDraftCredit = GetDoubleFrom8BytesHexString(dicdata["10001908"]);
            }
            if (dicdata.ContainsKey("10001910"))
            {
                data.consumedCredit = GetDoubleFrom8BytesHexString(dicdata["10001910"]);//总消费
            }
            if (dicdata.ContainsKey("10001918"))
            {
                data.cumlativeCharge = GetDoubleFrom8BytesHexString(dicdata["10001918"]);//总充值
            }
            DateTime timedefault = new DateTime(2000, 1, 1);
            if (dicdata.ContainsKey("10001920"))
            {
                data.appDate = DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001920"], "yyyy/MM/dd HH:mm:ss", timedefault);
            }
            else
            {
                data.appDate = timedefault;
            }
            if (dicdata.ContainsKey("10001927"))
            {
                // usedMonthly stays unset when 10001927 is missing, and becomes null unless the
                // stored list holds exactly 12 hex doubles.
                data.usedMonthly = GetCreditOrQuantity(dicdata["10001927"], 12);//12个月
            }
            return true;
        }

        /// <summary>
        /// 构建当前信用余额对象显示对象转写卡数据对象
        /// </summary>
        /// <param name="data">构建的当前信用余额对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetMeterDataFromCurrentCreditBalance_ForCollectDataShown(CreditBalance data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            // Amounts go out as hex doubles and the monthly list as decimal text, the same mix as
            // the readings display builder.
            dicdata["10001900"] = Get8BytesHexStringFromDouble(data.remainCredit);
            dicdata["10001908"] = Get8BytesHexStringFromDouble(data.overDraftCredit);
            dicdata["10001910"] = Get8BytesHexStringFromDouble(data.consumedCredit);
            dicdata["10001918"] = Get8BytesHexStringFromDouble(data.cumlativeCharge);
            dicdata["10001920"] = data.appDate.ToString("yyyy/MM/dd HH:mm:ss");
            dicdata["10001927"] = GetStringCreditOrQuantity_ForCollectDataShown(data.usedMonthly, 12);
            return true;
        }
        /// <summary>
        /// 从读取卡数据构建表状态
        /// </summary>
        /// <param name="dicdata">卡数据</param>
        /// <param name="data">构建的当前表信息对象</param>
        /// <returns>构建是否OK</returns>
        private static bool GetCurrentMeterRecordListFromMeterRebackCardData(Dictionary<string, string> dicdata, ref MeterState data)
        {
            // Returns false without changes when 10001A00 is absent; the state value is capped at
            // 255 to fit its byte field.
            if (dicdata == null || dicdata.Count < 1 || !dicdata.ContainsKey("10001A00"))
            {
                return false;
            }
            data = new MeterState();
            int txtValUse = DataFormatProcessor.StringToInt(dicdata["10001A00"]);//阀门状态
            if (txtValUse > 255)
            {
                txtValUse = 255;
            }
            data.MeterCurrentState = (byte)txtValUse;//表的当前状态
            data.LastValveErrorDate = new List<DateTime>();
            DateTime timedefault = new DateTime(2000, 1, 1);
            // The four valve dates sit six DIs apart (10001A01, 10001A07, 10001A0D, 10001A13), and
            // each missing one becomes 2000-01-01.
            DateTime oneday = dicdata.ContainsKey("10001A01") ?
                DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A01"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            data.LastValveErrorDate.Add(oneday);
            oneday = dicdata.ContainsKey("10001A07") ?
              DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A07"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            data.LastValveErrorDate.Add(oneday);
            oneday = dicdata.ContainsKey("10001A0D") ?
               DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A0D"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            data.LastValveErrorDate.Add(oneday);
            oneday = dicdata.ContainsKey("10001A13") ?
                DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A13"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            data.LastValveErrorDate.Add(oneday);//阀门最后异常日期

            data.MeterEventLogs = new List<MeterState_OneLog>();
            // Five event records follow as count/date DI pairs seven DIs apart, from
            // 10001A19/10001A1A to 10001A35/10001A36; a missing count reads 0 and a missing date
            // 2000-01-01.
            MeterState_OneLog onelog = new MeterState_OneLog();
            int uselalarm = dicdata.ContainsKey("10001A19") ?
                DataFormatProcessor.StringToInt(dicdata["10001A19"]) : 0;
            DateTime onetime = dicdata.ContainsKey("10001A1A") ?
                DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A1A"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            onelog.CurrentCount = uselalarm;
            onelog.OccurDate = onetime;
            // Month and Day are copied from the parsed date, so a missing date gives month 1 and
            // day 1.
            onelog.Month = onetime.Month;
            onelog.Day = onetime.Day;
            data.MeterEventLogs.Add(onelog);//当月磁干扰

            uselalarm = dicdata.ContainsKey("10001A20") ?
                DataFormatProcessor.StringToInt(dicdata["10001A20"]) : 0;
            onetime = dicdata.ContainsKey("10001A21") ?
                DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A21"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            onelog.CurrentCount = uselalarm;
            onelog.OccurDate = onetime;
            onelog.Month = onetime.Month;
            onelog.Day = onetime.Day;
            data.MeterEventLogs.Add(onelog);//上月磁干扰

            uselalarm = dicdata.ContainsKey("10001A27") ?
                DataFormatProcessor.StringToInt(dicdata["10001A27"]) : 0;
            onetime = dicdata.ContainsKey("10001A28") ?
                DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A28"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            onelog.CurrentCount = uselalarm;
            onelog.OccurDate = onetime;
            onelog.Month = onetime.Month;
            onelog.Day = onetime.Day;
            data.MeterEventLogs.Add(onelog);

            uselalarm = dicdata.ContainsKey("10001A2E") ?
                DataFormatProcessor.StringToInt(dicdata["10001A2E"]) : 0;
            onetime = dicdata.ContainsKey("10001A2F") ?
                 DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A2F"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            onelog.CurrentCount = uselalarm;
            onelog.OccurDate = onetime;
            onelog.Month = onetime.Month;
            onelog.Day = onetime.Day;
            data.MeterEventLogs.Add(onelog);

            uselalarm = dicdata.ContainsKey("10001A35") ?
                DataFormatProcessor.StringToInt(dicdata["10001A35"]) : 0;
            onetime = dicdata.ContainsKey("10001A36") ?
                DataFormatProcessor.GetDateTimeFromMeterData(dicdata["10001A36"], "yyyy/MM/dd HH:mm:ss", timedefault) : timedefault;
            onelog.CurrentCount = uselalarm;
            onelog.OccurDate = onetime;
            onelog.Month = onetime.Month;
            onelog.Day = onetime.Day;
            data.MeterEventLogs.Add(onelog);

            return true;
        }

        /// <summary>
        /// 构建表状态显示对象转写卡数据对象
        /// </summary>
        /// <param name="data">构建的表状态对象</param>
        /// <param name="dicdata">结果对象</param>
        /// <returns>构建是否OK</returns>
        public static bool GetMeterDataFromCurrentMeterRecordList(MeterState data, ref Dictionary<string, string> dicdata)
        {
            if (data == null)
            {
                return false;
            }
            if (dicdata == null)
            {
                dicdata = new Dictionary<string, string>();
            }
            // Needs at least four LastValveErrorDate entries and five MeterEventLogs entries,
            // since they are indexed directly. Add throws if dicdata already holds any of these
            // DIs.
            dicdata.Add("10001A00", data.MeterCurrentState.ToString("D2"));
            // Dates are written as yyMMddHHmmss digits and counts as at least two digits, so a
            // state of 5 becomes "05".
            dicdata.Add("10001A01", data.LastValveErrorDate[0].ToString("yyMMddHHmmss"));
            dicdata.Add("10001A07", data.LastValveErrorDate[1].ToString("yyMMddHHmmss"));
            dicdata.Add("10001A0D", data.LastValveErrorDate[2].ToString("yyMMddHHmmss"));
            dicdata.Add("10001A13", data.LastValveErrorDate[3].ToString("yyMMddHHmmss"));
            dicdata.Add("10001A19", data.MeterEventLogs[0].CurrentCount.ToString("D2"));
            dicdata.Add("10001A1A", data.MeterEventLogs[0].OccurDate.ToString("yyMMddHHmmss"));
            dicdata.Add("10001A20", data.MeterEventLogs[1].CurrentCount.ToString("D2"));
            dicdata.Add("10001A21", data.MeterEventLogs[1].OccurDate.ToString("yyMMddHHmmss"));
            dicdata.Add("10001A27", data.MeterEventLogs[2].CurrentCount.ToString("D2"));
            dicdata.Add("10001A28", data.MeterEventLogs[2].OccurDate.ToString("yyMMddHHmmss"));
            dicdata.Add("10001A2E", data.MeterEventLogs[3].CurrentCount.ToString("D2"));
            dicdata.Add("10001A2F", data.MeterEventLogs[3].OccurDate.ToString("yyMMddHHmmss"));
            dicdata.Add("10001A35", data.MeterEventLogs[4].CurrentCount.ToString("D2"));
            dicdata.Add("10001A36", data.MeterEventLogs[4].OccurDate.ToString("yyMMddHHmmss"));
            return true;
        }
        #endregion
        #endregion
    }
}
