/*
 * Builds and parses the byte images for several meter card types: user, configuration,
 * data-collect, maintain and replacement cards, plus price-scheme/sub-price-scheme variants. Each
 * Get method chooses a channel key, and for some cards a key mode and key path. It then has
 * ClassFormatFixManger turn its typed arguments into parameter lists, which
 * CardDataProtocol.BuildCardData_forReadDataAndSetData packs into carddata. Each Read method
 * decodes with CardDataProtocol.ReadCardData under the matching key and, unless it returns early,
 * passes the result to a ClassFormatFixManger read-back method that fills the ref outputs. Every
 * build and read is given the static m_decimal, so Init has to succeed first.
 */
#define VERIONFORMA0200

using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaNo
{
    /// <summary>
    /// All members are static, so the one m_decimal instance is shared by every caller in the
    /// process.
    /// </summary>
    public class CommProtocolManager
    {
        /// <summary>
        /// Passed as the first argument to every CardDataProtocol build and read call; it stays
        /// null until Init gets past the DIParameters check.
        /// </summary>
        protected static DecimalParameter m_decimal;
        /// <summary>
        /// Returns false without creating m_decimal or initialising the protocol and key processor
        /// when DIParameters.InitDI fails, so a false result leaves the class unusable.
        /// </summary>
        public static bool Init()
        { 
            if (!DIParameters.InitDI())
                return false;
            // The double divisor keeps the values fractional: 1 / 100.0 is 0.01 and 1 / 10.0 is
            // 0.1, whereas the integer division 1 / 100 would give 0.
            m_decimal = new DecimalParameter(eCalculateMode.ByCurrency, 1 / 100.0, 1 / 10.0, 1 / 10.0, false);

            // Runs only after InitDI has succeeded, so the protocol singleton is set up only once
            // the DI parameters are in place.
            Melvoro645ProtocolBase.GetInstance().Init();

            ParameterKeyProcessor.Init();

            return true;
        }
         
         /// <summary>
         /// Each setX flag says whether the paired value is put on the card; the flags and values
         /// go to GetCardMakeData_UserCard unchanged.
         /// </summary>
         public static bool GetCardData_UserCard(int cardmode, uint meterid, bool setActivityType, ClientID clientID, bool is20block_clientID, 
            bool setMeterID, MeterID meterID, bool is20block_meterID, bool setPriceSched, PriceSched priceSch, bool setDeductions, Deductions deduction,
            bool setOffTimes, OffTimes offTimes, bool setThisCreditInfo, ThisCreditInfo thisCredit, bool setOverDraftCredit, double overDraftCredit,
            ref byte[] carddata)
        {
            // These four values are defaults. GetBuildKeys may replace any of them through ref,
            // based on cardmode and the meter number.
            bool isRandFloat = false;
            string chkeyStr = DIParameters.g_strDefaultKeyC;
            eLS645EncryptMode keymode = eLS645EncryptMode.SolidResetMeterKey;
            string pubkeypath = null;

            // meterid.ToString("D12") pads to 12 digits, for example 12345 becomes "000000012345".
            // A uint has at most 10 digits, so the string is always exactly 12 characters.
            ClassFormatFixManger.GetBuildKeys(eCPUCardType.UserCard, cardmode, ref chkeyStr, ref keymode, ref isRandFloat, ref pubkeypath, meterid.ToString("D12"));
              
            // Filled by GetCardMakeData_UserCard through ref; paramKeyList and paramValueList are
            // filled alongside it.
            List<string> CardParamsList = new List<string>();
            List<string> paramKeyList = new List<string>();
            List<string> paramValueList = new List<string>();
            // Nothing in this method adds to this list, so the builder receives it empty, not
            // null.
            List<string> paramConfusionValue = new List<string>();

            // On failure the method returns false before building, so carddata is not touched
            // here.
            if (!ClassFormatFixManger.GetCardMakeData_UserCard(setActivityType, clientID, is20block_clientID, 
                setMeterID, meterID, is20block_meterID, setPriceSched, priceSch, setDeductions, deduction,
                setOffTimes, offTimes, setThisCreditInfo, thisCredit, setOverDraftCredit, overDraftCredit,
                ref paramKeyList, ref paramValueList, ref CardParamsList))
                    return false;
            // Passes the key mode, random-float flag and key path that GetBuildKeys chose, so the
            // card is packed under the same key selection.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal, 
                chkeyStr, CardParamsList, paramKeyList, paramValueList, paramConfusionValue,
                ref carddata, keymode, isRandFloat, pubkeypath);
        }
        /// <summary>
        /// Same flow as GetCardData_UserCard; the only difference is the extra subprice schedule,
        /// which is given to the price-scheme/sub-price-scheme make method.
        /// </summary>
        public static bool GetCardData_UserCard_PriceScheme_SubPriceScheme(int cardmode, uint meterid, bool setActivityType, ClientID clientID, bool is20block_clientID, 
            bool setMeterID, MeterID meterID, bool is20block_meterID, bool setPriceSched, PriceSched priceSch, bool setSubPriceSched, PriceSched subpriceSch, 
            bool setDeductions, Deductions deduction, bool setOffTimes, OffTimes offTimes, bool setThisCreditInfo, ThisCreditInfo thisCredit, bool setOverDraftCredit, double overDraftCredit,
            ref byte[] carddata)
        {
            bool isRandFloat = false;
            string chkeyStr = DIParameters.g_strDefaultKeyC;
            eLS645EncryptMode keymode = eLS645EncryptMode.SolidResetMeterKey;
            string pubkeypath = null;

            // The key is chosen exactly as for the plain user card: from cardmode and the 12-digit
            // meter number.
            ClassFormatFixManger.GetBuildKeys(eCPUCardType.UserCard, cardmode, ref chkeyStr, ref keymode, ref isRandFloat, ref pubkeypath, meterid.ToString("D12"));
              
            List<string> CardParamsList = new List<string>();
            List<string> paramKeyList = new List<string>();
            List<string> paramValueList = new List<string>();
            List<string> paramConfusionValue = new List<string>();

            if (!ClassFormatFixManger.GetCardMakeData_UserCard_PriceScheme_SubPriceScheme(
                setActivityType, clientID, is20block_clientID, 
                setMeterID, meterID, is20block_meterID, 
                setPriceSched, priceSch, setSubPriceSched, subpriceSch, setDeductions, deduction,
                setOffTimes, offTimes, setThisCreditInfo, thisCredit, setOverDraftCredit, overDraftCredit,
                ref paramKeyList, ref paramValueList, ref CardParamsList))
                    return false;
            // As in the plain user card, paramConfusionValue is still empty when it reaches the
            // builder.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal, 
                chkeyStr, CardParamsList, paramKeyList, paramValueList, paramConfusionValue,
                ref carddata, keymode, isRandFloat, pubkeypath);
        }
        


        /// <summary>
        /// Returns true only when both the decode and the read-back succeed, or when keymode is 0.
        /// </summary>
        public static bool ReadCardData_UserCard_PriceScheme_SubPriceScheme(int keymode, uint meterid, byte[] fileto_carddata,
            byte[] filefrom_indexdata, byte[] filefrom_carddata, ref ClientID clientID, ref MeterID meterID, ref PriceSched priceSch, ref PriceSched subpriceSch,
            ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit, ref double overDraftCredit,
            ref ReadingsQty meterqty, ref CreditBalance curcreditbalance, ref MeterState mstate)
        {
            // keymode 0 returns success before any check or decode, so every ref output keeps the
            // value the caller passed in.
            if (keymode == 0)
            {
                return true; 
            }

            // The check comes after the keymode test, so a null buffer with keymode 0 still
            // returns true.
            if (fileto_carddata == null)
                return false;

            // Starts empty and is filled by GetCardEncryptKey from keymode and the 12-digit meter
            // number. This has to yield the key the card was built with, or the decode will not
            // match.
            string chkeyStr = "";
            ClassFormatFixManger.GetCardEncryptKey(eCPUCardType.UserCard, keymode, ref chkeyStr, meterid.ToString("D12"));

            // Both lists are allocated and filled by ReadCardData through ref; they remain null if
            // it fails before assigning them.
            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            // Both trailing flags are false here, as in most readers in this class; only the
            // data-collect reader passes true for the first one.
            if (!CardDataProtocol.ReadCardData(m_decimal, chkeyStr, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList,false,false))
                return false;

            // Maps the decoded packages and file data onto the ref outputs, including the subprice
            // schedule and the meter's readings, credit balance and state.
            return ClassFormatFixManger.GetCardReadBackData_UserCard_PriceScheme_SubPriceScheme(CardPackageList, CardFileDataList, ref clientID, ref meterID, ref priceSch, ref subpriceSch,
                ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit, ref meterqty, ref curcreditbalance, ref mstate);
        }
        /// <summary>
        /// Same sequence as the price-scheme reader, without the subprice schedule: skip on keymode
        /// 0, reject a null buffer, derive the key, decode, then read back.
        /// </summary>
        public static bool ReadCardData_UserCard(int keymode, uint meterid, byte[] fileto_carddata,
            byte[] filefrom_indexdata, byte[] filefrom_carddata, ref ClientID clientID, ref MeterID meterID, ref PriceSched priceSch,
            ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit, ref double overDraftCredit,
            ref ReadingsQty meterqty, ref CreditBalance curcreditbalance, ref MeterState mstate)
        {
            if (keymode == 0)
            {
                return true; 
            }

            if (fileto_carddata == null)
                return false;

            string chkeyStr = "";
            ClassFormatFixManger.GetCardEncryptKey(eCPUCardType.UserCard, keymode, ref chkeyStr, meterid.ToString("D12"));

            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            if (!CardDataProtocol.ReadCardData(m_decimal, chkeyStr, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList,false,false))
                return false;

            return ClassFormatFixManger.GetCardReadBackData_UserCard(CardPackageList, CardFileDataList, ref clientID, ref meterID, ref priceSch, 
                 ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit, ref meterqty, ref curcreditbalance, ref mstate);
        }

        /// <summary>
        /// Uses the fixed default key C and does not depend on any meter number, unlike the user
        /// and replacement cards.
        /// </summary>
        public static bool GetCardData_ConfigurationCard(bool ActionsSetCompany, bool ActionsResetClient, 
            bool ActionsResetMeter, bool ActionsResetData, DateTime MeterTime,
            ref byte[] carddata)
        {
            List<string> CardParamsList = new List<string>();
            List<string> paramKeyList = new List<string>();
            List<string> paramValueList = new List<string>();
             
            // The four Actions flags and MeterTime go to the make method, which produces the key,
            // value and parameter lists.
            if (!ClassFormatFixManger.GetCardMakeData_ConfigurationCard(ActionsSetCompany, ActionsResetClient,
                ActionsResetMeter, ActionsResetData, MeterTime,
                ref paramKeyList,
                ref paramValueList,
                ref CardParamsList))
                return false;

            // No confusion list and no key-mode arguments are passed, so this call relies on the
            // builder's defaults for those.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal,
                DIParameters.g_strDefaultKeyC, CardParamsList, paramKeyList, paramValueList, null, 
                ref carddata);
        }
        /// <summary>
        /// meterlist receives one read-back entry per record that
        /// GetCardReadBackData_ConfigurationCard produces.
        /// </summary>
        public static bool ReadCardData_ConfigurationCard(byte[] fileto_carddata,
           byte[] filefrom_indexdata, byte[] filefrom_carddata,
           ref DateTime setDateTime, ref List<CardParameter_ParameterCard_ReadBackData> meterlist)
        {
            // A null buffer returns false before meterlist is replaced, so in that case the
            // caller's list is left as it was.
            if (fileto_carddata == null)
                return false;
            // Replaced before decoding, so after any later failure the caller holds a new empty
            // list.
            meterlist = new List<CardParameter_ParameterCard_ReadBackData>();


            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            if (!CardDataProtocol.ReadCardData(m_decimal, DIParameters.g_strDefaultKeyC, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList,false,false))
                return false;

            // Fills setDateTime and meterlist from the decoded data; the result of this call is
            // the method's result.
            return ClassFormatFixManger.GetCardReadBackData_ConfigurationCard(CardPackageList, CardFileDataList, 
                ref setDateTime, ref meterlist);
        }

        /// <summary>
        /// Each read flag asks for one kind of meter data; only the parameter list is built,
        /// because this card carries requests, not values.
        /// </summary>
        public static bool GetCardData_DataCollectCard(bool readclientID, 
            bool readpriceSched, bool readdeductions, bool readoffTimes,
            bool readthisCreditInfo,  bool readmeterState,
            bool readreadingQuantity,  bool readcreditBalance,
            ref byte[] carddata)
        {
            List<string> CardParamsList = new List<string>();
             
            if (!ClassFormatFixManger.GetCardMakeData_DataCollectCard(
                readclientID,
                readpriceSched,
                readdeductions,
                readoffTimes, 
                readthisCreditInfo, 
                readmeterState,
                readreadingQuantity,
                readcreditBalance,
                ref CardParamsList))
                return false;

            // The key and value lists are null, and the encrypt mode is explicitly None, unlike
            // the user and replacement cards.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal,
                DIParameters.g_strDefaultKeyC, CardParamsList, null, null, null,
                ref carddata, eLS645EncryptMode.None);
        }
        /// <summary>
        /// Decodes the data that meters return on a data-collect card into one
        /// CardParameter_DataCollectCard per entry.
        /// </summary>
        public static bool ReadCardData_DataCollectCard(byte[] fileto_carddata,
           byte[] filefrom_indexdata, byte[] filefrom_carddata,
           ref List<CardParameter_DataCollectCard> meterlist)
        {
            if (fileto_carddata == null)
                return false;
            // Created before decoding, so a decode failure or an early return still leaves the
            // caller with an empty list, not null.
            meterlist = new List<CardParameter_DataCollectCard>();

            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            // The only reader here that passes true as the first trailing flag of ReadCardData.
            if (!CardDataProtocol.ReadCardData(m_decimal, DIParameters.g_strDefaultKeyC, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList, true,false))
                return false;

            // A card with no file data counts as success with an empty meterlist; for example,
            // zero entries returns true without calling the read-back method.
            if (CardFileDataList == null || CardFileDataList.Count < 1)
                return true;

            // Receives only the file data, not the package list, because the values come back in
            // the meters' files.
            return ClassFormatFixManger.GetCardReadBackData_DataCollectCard(CardFileDataList, ref meterlist);
        }

        /// <summary>
        /// Each Actions flag switches one maintenance action; clientCateory, PriceSched, OffTimes
        /// and MeterTime are the values used by the matching actions.
        /// </summary>
        public static bool GetCardData_MaintainCard(bool ActionCategory, int clientCateory,
            bool ActionsPriceSche, PriceSched PriceSched, bool ActionsOffTimes, OffTimes OffTimes,
            bool ActionsCheckValve, bool ActionsEnableMeter, bool clearmetereventcnt, bool ActionDisableMeter, bool ActionsSetMeterData, DateTime MeterTime,
            ref byte[] carddata)
        {

            List<string> CardParamsList = new List<string>();
            List<string> paramKeyList = new List<string>();
            List<string> paramValueList = new List<string>();

            // All action flags and values go to the make method, which produces the key, value and
            // parameter lists.
            if (!ClassFormatFixManger.GetCardMakeData_MaintainCard(ActionCategory, clientCateory,
                ActionsPriceSche, PriceSched, ActionsOffTimes, OffTimes,
                ActionsCheckValve, ActionsEnableMeter, clearmetereventcnt, ActionDisableMeter, ActionsSetMeterData, MeterTime,
                ref paramKeyList,
                ref paramValueList,
                ref CardParamsList))
                return false;

            // Built under the fixed default key C, like the configuration card.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal,
              DIParameters.g_strDefaultKeyC, CardParamsList, paramKeyList, paramValueList, null,
              ref carddata);
        }
        /// <summary>
        /// Same as GetCardData_MaintainCard, with an extra action flag and schedule for the
        /// subprice scheme.
        /// </summary>
        public static bool GetCardData_MaintainCard_PriceScheme_SubPriceScheme(bool ActionCategory, int clientCateory,
            bool ActionsPriceSche, PriceSched PriceSched, 
            bool ActionsSubPriceSche, PriceSched SubPriceSched,
            bool ActionsOffTimes, OffTimes OffTimes,
            bool ActionsCheckValve, bool ActionsEnableMeter, bool clearmetereventcnt, bool ActionDisableMeter, bool ActionsSetMeterData, DateTime MeterTime,
            ref byte[] carddata)
        {

            List<string> CardParamsList = new List<string>();
            List<string> paramKeyList = new List<string>();
            List<string> paramValueList = new List<string>();

            if (!ClassFormatFixManger.GetCardMakeData_MaintainCard_PriceScheme_SubPriceScheme(ActionCategory, clientCateory,
                ActionsPriceSche, PriceSched, 
                ActionsSubPriceSche, SubPriceSched,
                ActionsOffTimes, OffTimes,
                ActionsCheckValve, ActionsEnableMeter, clearmetereventcnt, ActionDisableMeter, ActionsSetMeterData, MeterTime,
                ref paramKeyList,
                ref paramValueList,
                ref CardParamsList))
                return false;

            // The subprice data lives only in the lists, so the build call is the same as for the
            // plain maintain card.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal,
              DIParameters.g_strDefaultKeyC, CardParamsList, paramKeyList, paramValueList, null,
              ref carddata);
        }
        

        /// <summary>
        /// Reads back the category, both schedules, off-times, the set time and the per-meter
        /// records from a maintain card built with a subprice scheme.
        /// </summary>
        public static bool ReadCardData_MaintainCard_PriceScheme_SubPriceScheme(byte[] fileto_carddata,
           byte[] filefrom_indexdata, byte[] filefrom_carddata,
           ref int clientCateory, ref PriceSched priceSch, ref PriceSched subpriceSch, ref OffTimes offTimes,
           ref DateTime setDateTime, ref List<CardParameter_MaintainCard_ReadBackData> meterlist)
        {
            // Returns false before meterlist is replaced; in that case the other ref outputs are
            // also untouched.
            if (fileto_carddata == null)
                return false;
            meterlist = new List<CardParameter_MaintainCard_ReadBackData>();


            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            // Decoded under the default key C, which matches how both maintain builders pack the
            // card.
            if (!CardDataProtocol.ReadCardData(m_decimal, DIParameters.g_strDefaultKeyC, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList,false,false))
                return false;

            return ClassFormatFixManger.GetCardReadBackData_MaintainCard_PriceScheme_SubPriceSchemek(CardPackageList, 
                CardFileDataList, ref clientCateory, ref priceSch, ref subpriceSch,
                ref offTimes, ref setDateTime, ref meterlist);
        }
        /// <summary>
        /// Same as the price-scheme maintain reader, without the subprice schedule.
        /// </summary>
        public static bool ReadCardData_MaintainCard(byte[] fileto_carddata,
           byte[] filefrom_indexdata, byte[] filefrom_carddata,
           ref int clientCateory, ref PriceSched priceSch, ref OffTimes offTimes,
           ref DateTime setDateTime, ref List<CardParameter_MaintainCard_ReadBackData> meterlist)
        {
            if (fileto_carddata == null)
                return false;
            // As in the other readers, the list is replaced before decoding, so failures after
            // this line leave it empty.
            meterlist = new List<CardParameter_MaintainCard_ReadBackData>();


            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            if (!CardDataProtocol.ReadCardData(m_decimal, DIParameters.g_strDefaultKeyC, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList,false,false))
                return false;

            return ClassFormatFixManger.GetCardReadBackData_MaintainCard(CardPackageList, CardFileDataList, ref clientCateory, ref priceSch,
                ref offTimes, ref setDateTime, ref meterlist);
        }
         
        
        /// <summary>
        /// Unlike the user card, the key does not come from GetBuildKeys. It is built from the
        /// 12-digit meter number, and every parameter value is always written, with no set flags.
        /// </summary>
        public static bool GetCardData_ReplacementCard(int cardmode, uint meterid,
            ClientID clientID, bool is20block_clientID, MeterID meterID, bool is20block_meterID,
            PriceSched priceSch, Deductions deduction, OffTimes offTimes, ThisCreditInfo thisCredit, double overDraftCredit,
            ref byte[] carddata)
        {
            bool isRandFloat = false;
            // If the key processor returns null or empty, the default key C is used. The read side
            // applies the same fallback, so both sides end up with the same key.
            string strKeyParam = ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(meterid.ToString("D12"));
            if (string.IsNullOrEmpty(strKeyParam))
                strKeyParam = DIParameters.g_strDefaultKeyC;
            string chkeyStr = strKeyParam;

            List<string> CardParamsList = new List<string>();
            List<string> paramKeyList = new List<string>();
            List<string> paramValueList = new List<string>();

            // Only the two is20block flags change what is written; all other values are always
            // passed to the make method.
            if (!ClassFormatFixManger.GetCardMakeData_ReplacementCard(clientID, is20block_clientID,
                meterID, is20block_meterID,
                priceSch, deduction, offTimes, thisCredit, overDraftCredit, 
                ref paramKeyList, ref paramValueList, ref CardParamsList))
                return false;

            // strKeyParam is passed both as the channel key and in the public-key-path slot,
            // together with MelvoroSetParam mode.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal,
                chkeyStr, CardParamsList, paramKeyList, paramValueList, null,
                ref carddata, eLS645EncryptMode.MelvoroSetParam, isRandFloat, strKeyParam);
        }
        /// <summary>
        /// The key is rebuilt from meterid in the same way as GetCardData_ReplacementCard, so a
        /// card decodes only when read with the same meter number it was built for.
        /// </summary>
        public static bool ReadCardData_ReplacementCard(int keymode, uint meterid, 
            byte[] fileto_carddata, byte[] filefrom_indexdata, byte[] filefrom_carddata, 
            ref ClientID clientID, ref MeterID meterID, ref PriceSched priceSch,
            ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit, ref double overDraftCredit)
        {
            // As in the user card readers, keymode 0 returns true without decoding, and the ref
            // outputs keep their incoming values.
            if (keymode == 0)
            {
                return true; 
            }

            if (fileto_carddata == null)
                return false;

            // Same derivation and default-key fallback as the build side, for example meter 12345
            // gives root "000000012345".
            string strKeyParam = ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(meterid.ToString("D12"));
            if (string.IsNullOrEmpty(strKeyParam))
                strKeyParam = DIParameters.g_strDefaultKeyC;
            string chkeyStr = strKeyParam;

            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            if (!CardDataProtocol.ReadCardData(m_decimal, chkeyStr, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList,false,false))
                return false;

            // Fills only the replacement values; unlike the user card read-back, there are no
            // readings, balance or state outputs.
            return ClassFormatFixManger.GetCardReadBackData_ReplacementCard(CardPackageList, CardFileDataList, ref clientID, ref meterID, ref priceSch,
                 ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
        }

        /// <summary>
        /// The key root here is clientid formatted to 12 digits, not a meter number. The matching
        /// reader uses clientid too, so both sides need the same number.
        /// </summary>
        public static bool GetCardData_ReplacementCard_PriceScheme_SubPriceScheme(int cardmode, uint clientid,
           ClientID clientID, bool is20block_clientID, MeterID meterID, bool is20block_meterID,
           PriceSched priceSch, PriceSched subpriceSch, Deductions deduction, OffTimes offTimes, ThisCreditInfo thisCredit, double overDraftCredit,
           ref byte[] carddata)
        {
            bool isRandFloat = false;
            // For example clientid 7 gives the root string "000000000007"; an empty result falls
            // back to the default key C.
            string strKeyParam = ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(clientid.ToString("D12"));
            if (string.IsNullOrEmpty(strKeyParam))
                strKeyParam = DIParameters.g_strDefaultKeyC;
            string chkeyStr = strKeyParam;

            List<string> CardParamsList = new List<string>();
            List<string> paramKeyList = new List<string>();
            List<string> paramValueList = new List<string>();

            if (!ClassFormatFixManger.GetCardMakeData_ReplacementCard_PriceScheme_SubPriceScheme(clientID, is20block_clientID,
                meterID, is20block_meterID,
                priceSch, subpriceSch, deduction, offTimes, thisCredit, overDraftCredit,
                ref paramKeyList, ref paramValueList, ref CardParamsList))
                return false;
            // Built with MelvoroSetParam mode and strKeyParam in the key-path slot, like the plain
            // replacement card.
            return CardDataProtocol.BuildCardData_forReadDataAndSetData(m_decimal,
                chkeyStr, CardParamsList, paramKeyList, paramValueList, null,
                ref carddata, eLS645EncryptMode.MelvoroSetParam, isRandFloat, strKeyParam);
        }
        /// <summary>
        /// Reverses GetCardData_ReplacementCard_PriceScheme_SubPriceScheme: the key is derived from
        /// clientid, and both price schedules are filled.
        /// </summary>
        public static bool ReadCardData_ReplacementCard_PriceScheme_SubPriceScheme(int keymode, uint clientid,
            byte[] fileto_carddata, byte[] filefrom_indexdata, byte[] filefrom_carddata,
            ref ClientID clientID, ref MeterID meterID, ref PriceSched priceSch, ref PriceSched subpriceSch,
            ref Deductions deduction, ref OffTimes offTimes, ref ThisCreditInfo thisCredit, ref double overDraftCredit)
        {
            // keymode 0 short-circuits with success before the null check, as in every
            // keymode-taking reader here.
            if (keymode == 0)
            {
                return true;
            }

            if (fileto_carddata == null)
                return false; 

            // This has to match the build-side derivation: same clientid, same D12 format, same
            // default-key fallback.
            string strKeyParam = ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(clientid.ToString("D12"));
            if (string.IsNullOrEmpty(strKeyParam))
                strKeyParam = DIParameters.g_strDefaultKeyC;
            string chkeyStr = strKeyParam;

            List<STSCardPackage> CardPackageList = null;
            List<STSCardFileFromData_OneMeterData> CardFileDataList = null;

            if (!CardDataProtocol.ReadCardData(m_decimal, chkeyStr, fileto_carddata,
                    filefrom_indexdata, filefrom_carddata,
                    ref CardPackageList, ref CardFileDataList,false,false))
                return false;

            // Read-back fills both price schedules along with the other replacement values; its
            // result is the method's result.
            return ClassFormatFixManger.GetCardReadBackData_ReplacementCard_PriceScheme_SubPriceScheme(CardPackageList, CardFileDataList, 
                 ref clientID, ref meterID, ref priceSch, ref subpriceSch, ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
        }
    }
}
