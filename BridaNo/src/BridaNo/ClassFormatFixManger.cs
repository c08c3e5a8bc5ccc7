/*
 * Turns card settings and meter records into data-identifier (DI) lists and values for making CPU
 * cards, and parses the packages read back from cards and meters into typed records. Key selection
 * comes first: the card type and key mode choose the card encrypt key and how meter keys are
 * handled. Each make method asks CommDIProtocolManager for a DI-to-value dictionary and flattens
 * it into the set lists through GetCardMakeData_SetMeterData. Each read-back method merges card
 * packages and per-meter packages into dictionaries and hands them to the matching parsing helper.
 * Nothing is kept between calls: results go back through ref parameters, and make and read-back
 * methods return a bool.
 */
using System;
using System.Collections.Generic;

namespace BridaNo
{
    public class ClassFormatFixManger
    {
        /// <summary>
        /// Picks the key used to encrypt a card. Only ConfigCard can get a key derived from
        /// meterid, and only when mode is 1 and the derivation returns a non-empty string; every
        /// other case writes the fixed default string. For example, a ConfigCard with mode 0 gets
        /// the default key even if meterid derives a key.
        /// </summary>
        public static void GetCardEncryptKey(eCPUCardType cardtype, int mode, ref string encryptKey, string meterid = null)
        {
            // Any card type other than ConfigCard returns here, so meterid is not used for those
            // types.
            if (cardtype != eCPUCardType.ConfigCard)
            {
                encryptKey = "0000000000000000";
                return;
            }
            // The same derivation is used by GetBuildKeys to fill meterparamkey for cards outside
            // the retrieval, config and maintain group.
            string metermasterkey = ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(meterid);

            // Both conditions must hold: a derived key that is null or empty falls through to the
            // default even when mode is 1.
            if ((!string.IsNullOrEmpty(metermasterkey) && mode == 1))
            {
                encryptKey = metermasterkey;
                return;
            }
            else
            {
                encryptKey = "0000000000000000";
            }
        }

        /// <summary>
        /// Fills every key-related output for one card build: the card encrypt key, the meter-key
        /// encryption mode, whether a separate parameter-key set step is needed, and the meter
        /// parameter key. For example, a card type outside RetrievalCard, ConfigCard and
        /// MaintainCard with keymode 0 gets the default encrypt key, SolidResetMeterKey,
        /// isneedsetparamKey true and a meterparamkey derived from meterid.
        /// </summary>
        public static void GetBuildKeys(eCPUCardType cardtype, int keymode, ref string encryptKey, ref eLS645EncryptMode keyencryptmode,ref bool isneedsetparamKey, ref string meterparamkey, string meterid = null)
        {
            // Runs first so encryptKey is set for every card type before the branches below fill
            // the other outputs.
            GetCardEncryptKey(cardtype, keymode, ref encryptKey, meterid);
            // Retrieval cards use no meter-key encryption and carry no parameter key.
            if (cardtype == eCPUCardType.RetrievalCard)
            {
                keyencryptmode = eLS645EncryptMode.None;
                isneedsetparamKey = false;
                meterparamkey = null;
            }
            else if (cardtype == eCPUCardType.ConfigCard || cardtype == eCPUCardType.MaintainCard )
            {
                // Config and maintain cards share one mode and never carry a parameter key; their
                // card key comes from GetCardEncryptKey above.
                keyencryptmode = eLS645EncryptMode.SolidResetMeterKey;
                isneedsetparamKey = false;
                meterparamkey = null;
            }
            else
            {
                // Any remaining card type, such as a user card, lands in this branch. These two
                // defaults are replaced in both keymode branches below; meterparamkey is built
                // whatever the keymode.
                isneedsetparamKey = false;
                keyencryptmode = eLS645EncryptMode.SolidResetMeterKey;
                meterparamkey = ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(meterid);
                // With keymode 1 the parameter key travels in the MelvoroSetParam mode, so no
                // separate set step is flagged. Any other keymode keeps SolidResetMeterKey and
                // asks the caller to set the parameter key separately.
                if (keymode == 1)
                {
                    isneedsetparamKey = false;
                    keyencryptmode = eLS645EncryptMode.MelvoroSetParam;
                }
                else
                {
                    isneedsetparamKey = true;
                    keyencryptmode = eLS645EncryptMode.SolidResetMeterKey;
                }
            }
        }

        #region ///用于 00较初始系统读卡采用的CPU卡的初始化格式
        ///用于 00 初始系统读卡
        /// <summary>
        /// 用户卡   01
        /// </summary>
        public static bool GetCardMakeData_UserCard(bool setActivityType, ClientID clientID,bool is20block_clientID, bool setMeterID, MeterID meterID,bool is20block_meterID,
                                                                bool setPriceSched,    PriceSched priceSch,  bool setDeductions  ,Deductions deduction,bool setOffTimes  ,OffTimes offTimes,
                                                                bool setThisCreditInfo,ThisCreditInfo thisCredit, bool setOverDraftCredit, double overDraftCredit
                                                                , ref List<string> setdilist, ref List<string> setdatalist, ref List<string> readdilist)
        {
            // The set flags choose which blocks go into the dictionary, and the is20block flags
            // pick the layout of the client and meter ID blocks. readdilist is passed by ref, so
            // the builder fills the DIs to read back.
            Dictionary<string, string> packagedata = CommDIProtocolManager.GetSetMeterDIData_UserCard_OnePriceScheme(setActivityType, clientID, is20block_clientID, setMeterID, meterID, is20block_meterID,
                                                                                                                    setPriceSched, priceSch, setDeductions, deduction, setOffTimes, offTimes, setThisCreditInfo, thisCredit, setOverDraftCredit, overDraftCredit, ref readdilist);
            // Nothing to write still counts as success, and setdilist and setdatalist are left as
            // the caller passed them.
            if (packagedata == null || packagedata.Count < 1)
                return true;
            // Flattens the DI-to-value dictionary into the set DI list and the matching data list;
            // its bool becomes this method's result.
            return CommDIProtocolManager.GetCardMakeData_SetMeterData(packagedata, ref setdilist, ref setdatalist);
        }

        /// <summary>
        /// Same flow as GetCardMakeData_UserCard, but the dictionary comes from the two-scheme
        /// builder, which also takes the sub price schedule and its set flag.
        /// </summary>
        public static bool GetCardMakeData_UserCard_PriceScheme_SubPriceScheme(bool setActivityType, ClientID clientID, bool is20block_clientID, bool setMeterID, MeterID meterID, bool is20block_meterID,
                                                                               bool setPriceSched,    PriceSched priceSch,    bool setSubPriceSched, PriceSched subpriceSch, bool setDeductions,    Deductions deduction,bool setOffTimes  ,  OffTimes offTimes,
                                                                               bool setThisCreditInfo, ThisCreditInfo thisCredit, bool setOverDraftCredit, double overDraftCredit
                                                                               , ref List<string> setdilist, ref List<string> setdatalist, ref List<string> readdilist)
        {
            Dictionary<string, string> packagedata = CommDIProtocolManager.GetSetMeterDIData_UserCard_2PriceScheme(setActivityType, clientID, is20block_clientID, setMeterID, meterID, is20block_meterID,
                                                                                                                    setPriceSched, priceSch, setSubPriceSched, subpriceSch, setDeductions, deduction, setOffTimes, offTimes, setThisCreditInfo, thisCredit, setOverDraftCredit, overDraftCredit, ref readdilist);
            if (packagedata == null || packagedata.Count < 1)
                return true;
            return CommDIProtocolManager.GetCardMakeData_SetMeterData(packagedata, ref setdilist, ref setdatalist);
        }

        /// <summary>
        /// Rebuilds user card content from two sources. The first is the packages written to the
        /// card (filetodatalist); the second is the first meter's returned packages
        /// (filefromdatalist[0]). Only the card parse decides success. Meter readings and credit
        /// balance are refreshed only when that parse succeeds.
        /// </summary>
        public static bool GetCardReadBackData_UserCard(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist
            , ref ClientID clientID, ref MeterID meterID
            , ref PriceSched priceSch, ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit
            , ref double overDraftCredit, ref ReadingsQty meterqty, ref CreditBalance curcreditbalance, ref MeterState mstate)
        {
            // A null card package list fails at once, and the ref outputs are left untouched.
            if (filetodatalist == null)
                return false;

            // Holds the card's own DI values; it is filled in place by the helper through the ref
            // argument.
            Dictionary<string, string> packagedata = new Dictionary<string, string>();
            CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref packagedata);

            // Stays empty when no meter data came back, so the meter parse below and the readings
            // parse run on an empty dictionary.
            Dictionary<string, string> meterpackdata = new Dictionary<string, string>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                // Only the first meter entry is read; any further entries in filefromdatalist are
                // not used by this method.
                CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref meterpackdata);
                
                // Meter state is read straight from the meter's package list, not from the
                // flattened dictionary.
                CommDIProtocolManager.GetMeterStateDataFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref mstate);
            }
            // Parses the card's DI values into the ref records. This result alone decides whether
            // the method reports success.
            bool cardresult = CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_OnePriceScheme(packagedata, ref clientID, ref meterID, ref priceSch,
                                                                       ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);

            // Runs after the card parse on the meter's values, so any field this call assigns
            // replaces the one taken from the card. Its return value is not checked.
            CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_OnePriceScheme(meterpackdata, ref clientID, ref meterID, ref priceSch,
                                                                       ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
            // The meter-side parse above has already run, so the ref records may hold meter values
            // even when false is returned here.
            if (!cardresult)
                return false;

            // Fresh objects are created so that stale caller values never mix with newly read
            // readings and balances.
            meterqty = new ReadingsQty();
            curcreditbalance = new CreditBalance();
            // appDate starts at a fixed date and usedMonthly gets twelve slots, so the parser
            // below can fill them in place.
            curcreditbalance.appDate = new DateTime(2000, 1, 1);
            curcreditbalance.usedMonthly = new double[12];
            // Readings and credit balance come only from the meter's returned data; with no meter
            // data the new objects keep their starting values.
            CommDIProtocolManager.GetShownDataFromCardData_UserCardReadData(meterpackdata, ref meterqty, ref curcreditbalance);

            return true;
        }

        /// <summary>
        /// Two-scheme twin of GetCardReadBackData_UserCard: the same card-then-meter order and the
        /// same rule that only the card parse decides success. It also fills subpriceSch.
        /// </summary>
        public static bool GetCardReadBackData_UserCard_PriceScheme_SubPriceScheme(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist
            , ref ClientID clientID, ref MeterID meterID
            , ref PriceSched priceSch, ref PriceSched subpriceSch, ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit
            , ref double overDraftCredit, ref ReadingsQty meterqty, ref CreditBalance curcreditbalance, ref MeterState mstate)
        {
            if (filetodatalist == null)
                return false;

            Dictionary<string, string> packagedata = new Dictionary<string, string>();
            CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref packagedata);

            Dictionary<string, string> meterpackdata = new Dictionary<string, string>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref meterpackdata);
                
                CommDIProtocolManager.GetMeterStateDataFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref mstate);
            }
            // Decides success; the meter-side call below may then overwrite any field it assigns.
            bool cardresult = CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_2PriceScheme(packagedata, ref clientID, ref meterID
                                                                                                           , ref priceSch, ref subpriceSch, ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);

            CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_2PriceScheme(meterpackdata, ref clientID, ref meterID, ref priceSch, ref subpriceSch,
                                                                                        ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
            if (!cardresult)
                return false;

            // These objects are rebuilt only after the card parse succeeds, exactly as in the
            // one-scheme version.
            meterqty = new ReadingsQty();
            curcreditbalance = new CreditBalance();
            curcreditbalance.appDate = new DateTime(2000, 1, 1);
            curcreditbalance.usedMonthly = new double[12];
            CommDIProtocolManager.GetShownDataFromCardData_UserCardReadData(meterpackdata, ref meterqty, ref curcreditbalance);

            return true;
        }

        /// <summary>
        /// 系统维护卡  02
        /// </summary>
        public static bool GetCardMakeData_MaintainCard(bool ActionCategory, int clientCateory,bool ActionsPriceSche, PriceSched PriceSched, bool ActionsOffTimes, OffTimes OffTimes,bool ActionsCheckValve,bool ActionsEnableMeter,bool clearmetereventcnt,bool ActionDisableMeter,
                                                        bool ActionsSetMeterData, DateTime MeterTime
                                                        , ref List<string> setdilist, ref List<string> setdatalist, ref List<string> readdilist)
        {
            // The builder takes MeterTime and the set-meter flag before the check-valve, enable,
            // clear-count and disable flags. Its parameter order differs from this method's, so
            // keep the arguments matched by position when editing.
            Dictionary<string, string> packagedata = CommDIProtocolManager.GetSetMeterDIData_MaintainCard(ActionCategory, clientCateory, ActionsPriceSche, PriceSched, ActionsOffTimes, OffTimes, ActionsSetMeterData, MeterTime, ActionsCheckValve, ActionsEnableMeter,clearmetereventcnt, ActionDisableMeter);

            // The maintain card always asks meters for this fixed DI list, replacing whatever the
            // caller passed in readdilist.
            readdilist = new List<string> { "10002100", "10002104", "10002105", "10002107", "10002109"};

            // readdilist is already set before this check, so even an empty maintain card carries
            // a read list.
            if (packagedata == null || packagedata.Count < 1)
                return true;
            return CommDIProtocolManager.GetCardMakeData_SetMeterData(packagedata, ref setdilist, ref setdatalist);
        }

        /// <summary>
        /// Two-scheme version of GetCardMakeData_MaintainCard. It adds the sub price schedule and
        /// its flag, and uses the same fixed read list.
        /// </summary>
        public static bool GetCardMakeData_MaintainCard_PriceScheme_SubPriceScheme(bool ActionCategory, int clientCateory, bool ActionsPriceSche, PriceSched PriceSched, bool ActionsSubPriceSche, PriceSched SubPriceSched, bool ActionsOffTimes, OffTimes OffTimes, 
                                                                                    bool ActionsCheckValve, bool ActionsEnableMeter, bool clearmetereventcnt, bool ActionDisableMeter, bool ActionsSetMeterData, DateTime MeterTime
                                                                                    , ref List<string> setdilist, ref List<string> setdatalist, ref List<string> readdilist)
        {
            Dictionary<string, string> packagedata = CommDIProtocolManager.GetSetMeterDIData_MaintainCard_2PriceScheme(ActionCategory, clientCateory, ActionsPriceSche, PriceSched, ActionsSubPriceSche, SubPriceSched, ActionsOffTimes, OffTimes,  ActionsSetMeterData, MeterTime, ActionsCheckValve, ActionsEnableMeter, clearmetereventcnt, ActionDisableMeter);

            readdilist = new List<string> { "10002100", "10002104", "10002105", "10002107", "10002109" };

            if (packagedata == null || packagedata.Count < 1)
                return true;
            return CommDIProtocolManager.GetCardMakeData_SetMeterData(packagedata, ref setdilist, ref setdatalist);
        }

        /// <summary>
        /// Parses the settings written to a maintain card, then finds which package index holds
        /// each action. Each returned meter package is then turned into a per-meter action result.
        /// The outputs may be partly filled when false is returned.
        /// </summary>
        public static bool GetCardReadBackData_MaintainCard(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist
            , ref int clientCateory, ref PriceSched priceSch, ref OffTimes offTimes, ref DateTime setDateTime, ref List<CardParameter_MaintainCard_ReadBackData> meterlist)
        {
            if (filetodatalist == null)
                return false;
            Dictionary<string, string> packagedata = new Dictionary<string, string>();
            CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref packagedata);
            // Fails when the card settings can't be parsed; meterlist is not touched on that path.
            if( !CommDIProtocolManager.GetShownDataFromCardData_MaintainCard(packagedata, ref clientCateory, ref priceSch, ref offTimes, ref setDateTime))
                return false;

            // Every index starts at -1 and is filled by the helper below. The values depend on
            // which actions the card's packages hold.
            int actioncateory=-1, actionprice=-1, actionsubprice=-1, actionofftimes=-1, actioncheckvlave=-1, actionenablemeter=-1, actionsetmeter=-1;
            // Uses the raw package list, not the flattened dictionary, because it needs package
            // positions.
            if (!CommDIProtocolManager.GetActionsPackIndex_MaintainCard(filetodatalist, ref actioncateory, ref actionprice, ref actionsubprice, ref actionofftimes, ref actioncheckvlave, ref actionenablemeter, ref actionsetmeter))
                return false;

            // meterlist is replaced only after both card checks pass. Meters whose result is null
            // are skipped, so the list can end up shorter than filefromdatalist or empty, and this
            // still returns true.
            meterlist = new List<CardParameter_MaintainCard_ReadBackData>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                // Each meter entry is judged with the same action indices taken from the card.
                foreach (STSCardFileFromData_OneMeterData meterpackdata in filefromdatalist)
                {
                    CardParameter_MaintainCard_ReadBackData onemeteraction = CommDIProtocolManager.GetActionsResult_MaintainCard(actioncateory, actionprice, actionsubprice, actionofftimes, actioncheckvlave, actionenablemeter, actionsetmeter, meterpackdata.MeterPackDatalist);
                    if( onemeteraction != null)
                        meterlist.Add(onemeteraction);
                }
            }
            return true;
        }


        /// <summary>
        /// Two-scheme counterpart of GetCardReadBackData_MaintainCard. Only the settings parse
        /// changes, because it also fills subpriceSch; the action indexing and per-meter loop are
        /// the same.
        /// </summary>
        public static bool GetCardReadBackData_MaintainCard_PriceScheme_SubPriceSchemek(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist
                        , ref int clientCateory, ref PriceSched priceSch, ref PriceSched subpriceSch, ref OffTimes offTimes, ref DateTime setDateTime, ref List<CardParameter_MaintainCard_ReadBackData> meterlist)
        {
            if (filetodatalist == null)
                return false;
            Dictionary<string, string> packagedata = new Dictionary<string, string>();
            CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref packagedata);
            // A failed parse returns before meterlist is touched, as in the one-scheme version.
            if (!CommDIProtocolManager.GetShownDataFromCardData_MaintainCard_2PriceScheme(packagedata, ref clientCateory, ref priceSch, ref subpriceSch, ref offTimes, ref setDateTime))
                return false;

            int actioncateory = -1, actionprice = -1, actionsubprice = -1, actionofftimes = -1, actioncheckvlave = -1, actionenablemeter = -1, actionsetmeter = -1;
            if (!CommDIProtocolManager.GetActionsPackIndex_MaintainCard(filetodatalist, ref actioncateory, ref actionprice, ref actionsubprice, ref actionofftimes, ref actioncheckvlave, ref actionenablemeter, ref actionsetmeter))
                return false;

            // Same per-meter loop: null results are skipped and an empty list still yields true.
            meterlist = new List<CardParameter_MaintainCard_ReadBackData>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                foreach (STSCardFileFromData_OneMeterData meterpackdata in filefromdatalist)
                {
                    CardParameter_MaintainCard_ReadBackData onemeteraction = CommDIProtocolManager.GetActionsResult_MaintainCard(actioncateory, actionprice, actionsubprice, actionofftimes, actioncheckvlave, actionenablemeter, actionsetmeter, meterpackdata.MeterPackDatalist);
                    if (onemeteraction != null)
                        meterlist.Add(onemeteraction);
                }
            }
            return true;
        }
        
        /// <summary>
        /// 参数配置卡  03
        /// </summary>
        public static bool GetCardMakeData_ConfigurationCard(bool ActionsSetCompany, bool ActionsResetClient, bool ActionsResetMeter,bool ActionsResetData, DateTime MeterTime
                                                            , ref List<string> setdilist, ref List<string> setdatalist, ref List<string> readdilist)
        {
            // Only action flags and the meter time go into the configuration card, so no record
            // objects are needed.
            Dictionary<string, string> packagedata = CommDIProtocolManager.GetSetMeterDIData_ConfigurationCard(ActionsSetCompany, ActionsResetClient, ActionsResetMeter, ActionsResetData, MeterTime);
            readdilist = new List<string> { "10002100", "10002104", "10002105", "10002107", "10002109" };
            if (packagedata == null || packagedata.Count < 1)
                return true;
            return CommDIProtocolManager.GetCardMakeData_SetMeterData(packagedata, ref setdilist, ref setdatalist);
        }

        /// <summary>
        /// Reads the time written to a configuration card and each meter's action results. When the
        /// time DI is missing, setDateTime falls back to a fixed date instead of failing.
        /// </summary>
        public static bool GetCardReadBackData_ConfigurationCard(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist
                                                                 , ref DateTime setDateTime, ref List<CardParameter_ParameterCard_ReadBackData> meterlist)
        {
            if (filetodatalist == null)
                return false;
            Dictionary<string, string> packagedata = new Dictionary<string, string>();
            CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref packagedata);
            // The stored value must match the exact pattern "yyyy/MM/dd HH:mm:ss"; ParseExact
            // throws on any other text, and this method does not catch it.
            if (packagedata.ContainsKey("00000700"))
                setDateTime = DateTime.ParseExact(packagedata["00000700"], "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
            else
                setDateTime = new DateTime(2000, 1, 1);

            // Each index starts at -1 before the helper fills it from the card's packages; a false
            // return from the helper ends the method.
            int actionsetcompany = -1, actionresetclient = -1, actionresetmeter = -1, actionresetdata = -1;
            if (!CommDIProtocolManager.GetActionsPackIndex_ConfigurationCard(filetodatalist, ref actionsetcompany, ref actionresetclient, ref actionresetmeter, ref actionresetdata))
                return false;
            // meterlist is rebuilt on success; meters whose result is null are left out, and true
            // is returned even if none remain.
            meterlist = new List<CardParameter_ParameterCard_ReadBackData>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                foreach (STSCardFileFromData_OneMeterData meterpackdata in filefromdatalist)
                {
                    // Uses the card's action indices, so every meter is checked against the same
                    // positions.
                    CardParameter_ParameterCard_ReadBackData onemeteraction = CommDIProtocolManager.GetActionsResult_ConfigurationCard(actionsetcompany, actionresetclient, actionresetmeter, actionresetdata, meterpackdata.MeterPackDatalist);
                    if (onemeteraction != null)
                        meterlist.Add(onemeteraction);
                }
            }
            return true;
        }

        /// <summary>
        /// 数据回抄卡  07
        /// </summary>
        public static bool GetCardMakeData_DataCollectCard(bool readclientID, bool readpriceSched, bool readdeductions, bool readoffTimes, bool readthisCreditInfo, bool readmeterState, bool readreadingQuantity, bool readcreditBalance
                                                            , ref List<string> readdilist)
        {
            // A data collect card only asks meters to report, so this method builds a read list
            // and returns no set lists.
            List<string> tempreadlist = new List<string>();
            // This range is always read, whatever the flags; each flag below appends one more DI
            // range, and the third argument is passed as true every time.
            CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10002100", "10002109", true, ref tempreadlist);

            // The flags are independent: any mix is allowed, and with every flag false only the
            // base range stays.
            if (readclientID)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10002000", "10002007", true, ref tempreadlist);
            if (readpriceSched)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10001200", "100012DC", true, ref tempreadlist);
            if (readdeductions)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10001400", "10001410", true, ref tempreadlist);
            if (readoffTimes)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10001500", "1000151F", true, ref tempreadlist);
            if (readthisCreditInfo)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10001600", "10001609", true, ref tempreadlist);
            if (readmeterState)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10001A00", "10001A36", true, ref tempreadlist);
            if (readreadingQuantity)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10001800", "10001810", true, ref tempreadlist);
            if (readcreditBalance)
                CommDIProtocolManager.GetReadDIList_StartDIToEndDI("10001900", "10001927", true, ref tempreadlist);

            // The collected ranges pass through SoctListforDI_ReadList, and its output becomes
            // readdilist. The method returns true whatever the flags.
            readdilist = CommDIProtocolManager.SoctListforDI_ReadList(tempreadlist);
            
            return true;
        }

        /// <summary>
        /// Builds one record per meter whose returned package holds any DI values. It returns false
        /// when the input list is null or empty, or when no meter yields a record.
        /// </summary>
        public static bool GetCardReadBackData_DataCollectCard(List<STSCardFileFromData_OneMeterData> filefromdatalist, ref List<CardParameter_DataCollectCard> meterlist)
        {           
            // Returns before meterlist is replaced, so the caller's list stays as it was on this
            // path.
            if (filefromdatalist == null || filefromdatalist.Count < 1)
                return false;

            meterlist = new List<CardParameter_DataCollectCard>();
            Dictionary<string, string> meterpackdata = new Dictionary<string, string>();
            foreach (STSCardFileFromData_OneMeterData item in filefromdatalist)
            {
                // A new dictionary for each meter keeps values from one meter from leaking into
                // the next.
                meterpackdata = new Dictionary<string, string>();
                CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(item.MeterPackDatalist, ref meterpackdata);

                // Meters with no DI values are skipped silently instead of adding empty records.
                if (meterpackdata != null && meterpackdata.Count >= 1)
                {
                    CardParameter_DataCollectCard temp = CommDIProtocolManager.GetCollectDataInfo(meterpackdata);
                    if (temp != null)
                    {
                        MeterState meterState = null;
                        // Meter state is attached only when its own parse reports success;
                        // otherwise temp.meterState keeps what GetCollectDataInfo set.
                        if (CommDIProtocolManager.GetMeterStateDataFromSTSCardPackage(item.MeterPackDatalist, ref meterState))
                            temp.meterState = meterState;
                        meterlist.Add(temp);
                    }
                }
            }
            // By now meterlist has been replaced, so a caller receiving false still gets the new,
            // empty list.
            if (meterlist.Count < 1)
                return false;
            return true;
        }


        /// <summary>
        /// Reverses a collected record into DI and data lists, for example to show or export it.
        /// Each helper adds its block's DIs to one shared dictionary, so a DI written by two
        /// helpers would end with the later one's value.
        /// </summary>
        public static bool GetCardReadBackDataWithDIDataList_DataCollectCard_20Block(CardParameter_DataCollectCard meterdata, ref List<string> dilist, ref List<string> datalist)
        {
            Dictionary<string, string> dilistdata = new Dictionary<string, string>();

            // The client ID is laid out in its 20-block form (second argument true); the meter ID
            // helper takes no such flag.
            CommDIProtocolManager.GetSetMeterDataInformationFromClientID("10002000", true, meterdata.clientID, ref dilistdata);
            CommDIProtocolManager.GetSetMeterDataInformationFromMeterID("10002100", meterdata.meterID, ref dilistdata);
            
            // The price schedule uses the 10-block helper even though the method name says
            // 20Block.
            CommDIProtocolManager.GetSetMeterDataFromPriceSched_10Block(meterdata.priceSched, ref dilistdata);
            CommDIProtocolManager.GetSetMeterDataFromDeductions(meterdata.deductions, ref dilistdata);
            CommDIProtocolManager.GetSetMeterDataFromOffTimes(meterdata.offTimes, ref dilistdata);
            CommDIProtocolManager.GetSetMeterDataFromThisCreditInfo(meterdata.thisCreditInfo, ref dilistdata);

            // Readings, balance and meter state use the display-form helpers instead of the
            // set-data ones used above.
            CommDIProtocolManager.GetMeterDataFromReadingQuantity_ForCollectDataShown(meterdata.readingsQty, ref dilistdata);
            CommDIProtocolManager.GetMeterDataFromCurrentCreditBalance_ForCollectDataShown(meterdata.creditBalance, ref dilistdata);
            CommDIProtocolManager.GetMeterDataFromCurrentMeterRecordList(meterdata.meterState, ref dilistdata);

            // An empty dictionary returns true and leaves dilist and datalist unchanged.
            if (dilistdata == null || dilistdata.Count < 1)
                return true;
            return CommDIProtocolManager.GetCardMakeData_SetMeterData(dilistdata, ref dilist, ref datalist);
        }


        /// <summary>
        /// 用户卡补卡
        /// </summary>
        public static bool GetCardMakeData_ReplacementCard(ClientID clientID, bool is20block_clientID, MeterID meterID,bool is20block_meterID, 
                                                           PriceSched priceSch, Deductions deduction, OffTimes offTimes, ThisCreditInfo thisCredit, double overDraftCredit
                                                            , ref List<string> setdilist, ref List<string> setdatalist, ref List<string> readdilist)
        {
            // A replacement card is a user card with every set flag forced to true. Every block,
            // including the activity type and overdraft credit, is rewritten, so the new card
            // carries the full state.
            return ClassFormatFixManger.GetCardMakeData_UserCard(true, clientID, is20block_clientID, true, meterID, is20block_meterID,
                                                            true, priceSch, true, deduction, true, offTimes, true, thisCredit, true, overDraftCredit, ref setdilist, ref setdatalist, ref readdilist);
        }

        /// <summary>
        /// Like GetCardReadBackData_UserCard, but it leaves out meter state, readings and credit
        /// balance. Only the card parse decides the result.
        /// </summary>
        public static bool GetCardReadBackData_ReplacementCard(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist
            , ref ClientID clientID, ref MeterID meterID
            , ref PriceSched priceSch, ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit
            , ref double overDraftCredit)
        {
            if (filetodatalist == null)
                return false;

            Dictionary<string, string> packagedata = new Dictionary<string, string>();
            CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref packagedata);

            Dictionary<string, string> meterpackdata = new Dictionary<string, string>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref meterpackdata);                
            }
            // The card parse comes first; the meter parse below runs on the first meter's values
            // whether or not this one succeeded.
            bool cardresult = CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_OnePriceScheme(packagedata, ref clientID, ref meterID, ref priceSch,
                                                                       ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);

            CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_OnePriceScheme(meterpackdata, ref clientID, ref meterID, ref priceSch,
                                                                       ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
            // The meter-side result is ignored, so missing or unparsable meter data never fails a
            // replacement card read-back.
            return cardresult;
        }


        /// <summary>
        /// Two-scheme replacement card: it forwards to the two-scheme user card builder with every
        /// set flag true, including the sub price schedule.
        /// </summary>
        public static bool GetCardMakeData_ReplacementCard_PriceScheme_SubPriceScheme(ClientID clientID, bool is20block_clientID, MeterID meterID, bool is20block_meterID,
                                                                                    PriceSched priceSch, PriceSched subpriceSch, Deductions deduction, OffTimes offTimes, ThisCreditInfo thisCredit, double overDraftCredit
                                                                                    , ref List<string> setdilist, ref List<string> setdatalist, ref List<string> readdilist)
        {
            return ClassFormatFixManger.GetCardMakeData_UserCard_PriceScheme_SubPriceScheme(true, clientID, is20block_clientID, true, meterID, is20block_meterID
                                                                            , true, priceSch, true, subpriceSch, true, deduction, true, offTimes, true, thisCredit, true, overDraftCredit
                                                                            , ref setdilist, ref setdatalist, ref readdilist);
        }

        /// <summary>
        /// Two-scheme version of GetCardReadBackData_ReplacementCard: the same card-then-meter
        /// order, with subpriceSch filled as well.
        /// </summary>
        public static bool GetCardReadBackData_ReplacementCard_PriceScheme_SubPriceScheme(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist
            , ref ClientID clientID, ref MeterID meterID
            , ref PriceSched priceSch, ref PriceSched subpriceSch, ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit
            , ref double overDraftCredit)
        {
            if (filetodatalist == null)
                return false;

            Dictionary<string, string> packagedata = new Dictionary<string, string>();
            CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref packagedata);

            Dictionary<string, string> meterpackdata = new Dictionary<string, string>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref meterpackdata);
            }
            // This result is returned as is; the following meter-side call can change the ref
            // records but not the return value.
            bool cardresult = CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_2PriceScheme(packagedata, ref clientID, ref meterID, ref priceSch, ref subpriceSch,
                                                                       ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);

            CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_2PriceScheme(meterpackdata, ref clientID, ref meterID, ref priceSch, ref subpriceSch,
                                                                       ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
            return cardresult;
        }

        #endregion
    }
}
