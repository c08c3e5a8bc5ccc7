/*
 * Converts between 128-byte card records and structured card fields. It also unpacks a 48-byte
 * holiday bitmap into month and day lists, and remaps meter action bits between a one-byte layout
 * and a four-byte layout for each card type. Both ObjToCardInfoBytes overloads fill the record in
 * two 64-byte halves and close each half with a sum byte, at offsets 63 and 127.
 * CardInfoBytesToObj reads fields back from fixed offsets in the same record. ActionsToList and
 * ListToActions turn the four-byte flag set into enum lists and back. Every method is static, and
 * no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BridaNo;
using BridgeTool.JsCommunication.Models.CPUCardData;
using System.Globalization;
namespace Templates.BridegeModels
{
    public class DataChangeUtil
    {
        /// <summary>
        /// 获取节假日日期表
        /// </summary>
        /// <param name="shownstr">节假日日期数据</param>
        /// <returns></returns>
        public static bool GetHolidayDateFromCardParameter(byte[] shownstr, ref List<int> mongthintlist, ref List<int> dayintlist)
        {
            // A null input returns false before the ref lists are touched, so the caller's lists
            // keep their old contents.
            if (shownstr == null)
            {
                return false;
            }
            // The lists are replaced only after the null check passes, so a false return from the
            // length check below leaves both lists empty.
            mongthintlist = new List<int>();
            dayintlist = new List<int>();
            byte[] HolidayData = Laison645ProtocolBase.FixHolidayData(shownstr);
            // The fixed data must be exactly 48 bytes, which is 12 months of 4 bytes each, or 32
            // day bits per month.
            if (HolidayData.Length != 48)
            {
                return false;
            }
            //十二个月
            for (int i = 0; i < 12; i++)
            {
                // Output is capped at 25 entries in total. This check stops scanning later months,
                // and the inner check stops partway through a month. Both lists grow together, so
                // their counts stay equal.
                if (mongthintlist.Count >= 25)
                {
                    break;
                }
                int mongth = i + 1;
                byte[] monthbytes = new byte[4];
                Array.Copy(HolidayData,i*4, monthbytes, 0, monthbytes.Length);
                // Days per month come from the current year, so day 29 of February is read only in
                // a leap year. For example, month 2 in a non-leap year checks bits 0 to 27 only.
                int maxdaycount = DateTime.DaysInMonth(DateTime.Now.Year,mongth);
                // Month i takes bytes i*4 to i*4+3. For example, month 3 reads bytes 8 to 11.
                List<int> daylist_onmonth = GetHolidayDate_OneMonth(monthbytes, maxdaycount);
                if (daylist_onmonth != null && daylist_onmonth.Count >= 1)
                {
                    foreach (int hd in daylist_onmonth)
                    {
                        if (dayintlist.Count >= 25)
                        {
                            break;
                        }
                        mongthintlist.Add(mongth);
                        dayintlist.Add(hd);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 获取某个月的日期列表
        /// </summary>
        /// <param name="onemongthBytes">某个月份的byte数据</param>
        /// <param name="maxdaycount">判断该月份多少天内的判断返回</param>
        /// <returns></returns>
        private static List<int> GetHolidayDate_OneMonth(byte[] onemongthBytes,int maxdaycount)
        {
            List<int> holidaydayList = new List<int>();
            // Bit d marks day d+1, so bit 0 is day 1 and bit 30 is day 31. Bits at or past
            // maxdaycount are never read.
            for (int d = 0; d < maxdaycount; d++)
            {
                bool valueday = CommonCompute.GetBitValue(onemongthBytes, d);
                if (valueday)
                {
                    holidaydayList.Add(d + 1);
                }
            }
            return holidaydayList;
        }
        /// <summary>
        /// 转换节假日
        /// </summary>
        /// <param name="timelist"></param>
        /// <returns></returns>
        public static byte[] GetHolidayBytes(List<int> timelist)
        {
            // The buffer is always 25 bytes long. Each value keeps only its low 8 bits, and unused
            // slots stay zero. A list longer than 25 items throws IndexOutOfRangeException.
            byte[] holidayBytes = new byte[25];
            for (int k = 0; k < timelist.Count; k++)
            {
                holidayBytes[k] = (byte)timelist[k];
            }
            return holidayBytes;
        }

        /// <summary>
        /// 针对HC020的工作日，需要调整相反
        /// </summary>
        /// <param name="meterWrkDays"></param>
        /// <returns></returns>
        public static byte CompatibleWrkDays(byte meterWrkDays)
        {
            // Every flag is inverted and moved. Source flag 6 goes to flag 7, and source flags 0
            // to 5 go to flags 6 down to 1 in reverse order. Source flag 7 is ignored, and result
            // flag 0 is always false. For example, an input with all flags false gives flags 1 to
            // 7 true and flag 0 false.
            bool[] result = DataFormatProcessor.ByteToBooleanArray(meterWrkDays);
            bool[] finalResult = new bool[8];
            finalResult[7] = !result[6];
            finalResult[6] = !result[0];
            finalResult[5] = !result[1];
            finalResult[4] = !result[2];
            finalResult[3] = !result[3];
            finalResult[2] = !result[4];
            finalResult[1] = !result[5];


            return DataFormatProcessor.BooleanArrayToByte(finalResult);
        }

        /// <summary>
        /// 将卡数据转换为子卡数据
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public static byte[] ObjToCardInfoBytes(byte[] cardInfo, byte[] multiMeterExt = null, uint meterAction = 0, byte keymode = 0,uint clientid=0,uint meterid=0,byte sewedgeService=0,byte clientCateory=0,ushort rightCtrl=0,byte secKeyCtrl=2,byte[] minBytes=null,byte maintainCardClientCat=0)
        {
            // Layout written here: cardInfo at the start; keymode at 46; clientid at 34–37;
            // meterAction at 38–41; a constant 1 at 42–45; meterid at 53–56; and minBytes from 57.
            // A cardInfo longer than 128 bytes throws. minBytes must be non-null despite its null
            // default, because it is copied unconditionally.
            byte[] data = new byte[128];
            Array.Copy(cardInfo, 0, data, 0, cardInfo.Length);

            if (multiMeterExt!= null)
            {
                // The extension block starts at 24. Its first two bytes are also copied to 77,
                // where CardInfoBytesToObj reads timesEffective.
                Array.Copy(multiMeterExt, 0, data, 24, multiMeterExt.Length);
                //第2条缴费记录表73                   
                Array.Copy(multiMeterExt, 0, data, 77, 2);
            }

            // BitConverter byte order follows the host. The reader uses BitConverter as well, so
            // the two sides agree.
            data[46] = keymode;
            byte[] clientidBytes = BitConverter.GetBytes(clientid);
           
            Array.Copy(clientidBytes, 0, data, 34, clientidBytes.Length);
            byte[] meterIDBytes = BitConverter.GetBytes(meterid);
          
            Array.Copy(meterIDBytes, 0, data, 53, meterIDBytes.Length);
            byte[] meterActionBytes = BitConverter.GetBytes(meterAction);
           
            Array.Copy(meterActionBytes, 0, data, 38, meterActionBytes.Length);
            byte[] meterVersionBytes = BitConverter.GetBytes(1u);
            
            Array.Copy(meterVersionBytes, 0, data, 42, meterVersionBytes.Length);

            data[47] = sewedgeService;
            data[48] = clientCateory;
           
            byte[] rightCtrlBytes = BitConverter.GetBytes(rightCtrl);
            Array.Copy(rightCtrlBytes, 0, data, 49, rightCtrlBytes.Length);
            data[51] = secKeyCtrl;
            data[52] = (byte)1;//跨系统操作

            Array.Copy(minBytes, 0, data, 57, minBytes.Length);

            data[61] = maintainCardClientCat;


            // The first-half sum is taken after every field in 0..62 is set. Any field written
            // into that range after this line would not be covered by the sum.
            data[63] = CommonCompute.CalculateBytesSum(data, 0, 64);


            //清除插卡标记
            Array.Copy(meterActionBytes, 0, data, 72, meterActionBytes.Length);
            //默认的IC卡插卡日期

            byte[] issuedate = new byte[5];
            // Bytes 18–22 of cardInfo are copied to 79–83. This is where the other overload places
            // its last-transaction date and where the reader parses lastTransDate.
            Array.Copy(cardInfo, 18, issuedate, 0, issuedate.Length);
            Array.Copy(issuedate, 0, data, 79, issuedate.Length);

            // Bytes 84–85 are zeroed. The reader takes them as meterCount, so a freshly built
            // record reports 0.
            byte[] resultAction = new byte[2];
            Array.Copy(resultAction, 0, data, 84, resultAction.Length);
            // secKeyCtrl is stored both at 51 and at 86. The reader takes it from 86.
            data[86] = secKeyCtrl;  //密钥控制


            // The second-half sum is taken last, after every write to 64..126.
            data[127] = CommonCompute.CalculateBytesSum(data, 64, 64);

            return data;
        }

        /// <summary>
        /// 将结构体转换为byte[]
        /// </summary>
        /// <param name="cardID"></param>
        /// <returns></returns>
        public static byte[] ObjToCardInfoBytes(CardID cardID ,byte[] minDayBytes, MultiMeterExt multiMeterExt = null, uint meterAction = 0, int keymode = 0, uint clientid=0,byte sewedgeService = 0, byte clientCateory = 0, ushort rightCtrl = 0, byte secKeyCtrl = 2
            ,byte systemnum=1)
        {
            // The first 24 bytes are built from cardID. CompID goes to 0, CardFun to 2, CardNo to
            // 3–6 and mode to 7. The issue date goes to 8, the re-card date to 13 and the
            // last-transaction date to 18.
            byte[] data = new byte[128];
            byte[] cardInfo = new byte[24];

            byte CompID = cardID.CompID;
            byte CardFun = cardID.CardFun;      
            byte mode = cardID.mode;

            cardInfo[0] = CompID;
            cardInfo[2] = CardFun;
            cardInfo[7] = mode;

            byte[] cardNumBytes = System.BitConverter.GetBytes(cardID.CardNo);
            Array.Copy(cardNumBytes, 0, cardInfo, 3, 4);

            DateTime issueDate = cardID.issueDate;
            // Dates are formatted with DLLDataConvert.mmHHddMMyy and converted from hex text to
            // bytes. GetFourBytesForm_yyMMddHHmm applies the reverse conversion when reading.
            byte[] issueDateBytes = DataFormatProcessor_D8.HexStringToBytes(issueDate.ToString(DLLDataConvert.mmHHddMMyy), true);
            Array.Copy(issueDateBytes, 0, cardInfo, 8, issueDateBytes.Length);

            DateTime lastTransDate = cardID.lastTransDate;
            byte[] lastTransDateBytes = DataFormatProcessor_D8.HexStringToBytes(lastTransDate.ToString(DLLDataConvert.mmHHddMMyy), true);
            Array.Copy(lastTransDateBytes, 0, cardInfo, 18, lastTransDateBytes.Length);

            //得到最大天数，如果刚好为零回购日期是修改时候的日期
            uint maxminday = cardID.Min;
            // The re-card date is issueDate plus Min days, clamped to the whole days left before
            // 2099-12-31. For example, an issue date of 2099-12-01 with Min 100 gives maxReMinday
            // 30 and a re-card date of 2099-12-31.
            TimeSpan timespan = new DateTime(2099, 12, 31) - issueDate;
            uint maxReMinday = (uint)timespan.TotalDays;
            if (maxminday<0||maxminday> maxReMinday)//否则如果在天数之外改为直接回购
            {
                maxminday = maxReMinday;
            }
            if (maxReMinday <0)
            {
                maxminday = 0;
            }
            DateTime reCardTime = issueDate.AddDays(maxminday);
            byte[] makeMinDayTimeB = DataFormatProcessor_D8.HexStringToBytes(reCardTime.ToString(DLLDataConvert.mmHHddMMyy), true);
            Array.Copy(makeMinDayTimeB, 0, cardInfo, 13, makeMinDayTimeB.Length);
          
            Array.Copy(cardInfo, 0, data, 0, cardInfo.Length);

            if (multiMeterExt != null)
            {
                // The same timesEffective bytes are written at 24 and at 77. The reader takes the
                // two bytes at 77 as a ushort.
                byte[] eachMaxTimeBytes = BitConverter.GetBytes(multiMeterExt.timesEffective);

                Array.Copy(eachMaxTimeBytes, 0, data, 24, eachMaxTimeBytes.Length);    

                //用户起始编号
                byte[] startConusmerIDBytes = BitConverter.GetBytes(multiMeterExt.startConusmerID);
                Array.Copy(startConusmerIDBytes, 0, data, 26, startConusmerIDBytes.Length);

                //用户结束编号
                byte[] endConusmerIDBytes = BitConverter.GetBytes(multiMeterExt.endConusmerID);
                Array.Copy(endConusmerIDBytes, 0, data, 30, endConusmerIDBytes.Length);

                //第1条缴费记录表7天数                             
                Array.Copy(eachMaxTimeBytes, 0, data, 77, eachMaxTimeBytes.Length);                
            }                     

            // The int keymode is truncated to its low byte.
            data[46] = (byte)keymode;
            byte[] clientidBytes = BitConverter.GetBytes(clientid);

            Array.Copy(clientidBytes, 0, data, 34, clientidBytes.Length);

            byte[] meterActionBytes = BitConverter.GetBytes(meterAction);

            Array.Copy(meterActionBytes, 0, data, 38, meterActionBytes.Length);
            byte[] meterVersionBytes = BitConverter.GetBytes(1u);

            Array.Copy(meterVersionBytes, 0, data, 42, meterVersionBytes.Length);

            data[47] = sewedgeService;
            data[48] = clientCateory;
           
            byte[] rightCtrlBytes = BitConverter.GetBytes(rightCtrl);
            Array.Copy(rightCtrlBytes, 0, data, 49, rightCtrlBytes.Length);
            data[51] = secKeyCtrl;
            data[52] = systemnum;//跨系统操作

            // Unlike the byte[] overload, this one writes no meter id at 53–56 and nothing at 61,
            // so those bytes stay zero.
            Array.Copy(minDayBytes, 0, data, 57, minDayBytes.Length);
            // The first-half sum is taken only after all of bytes 0..62 are final, as in the other
            // overload.
            data[63] = CommonCompute.CalculateBytesSum(data,0,64);            

            //清除插卡标记
            Array.Copy(meterActionBytes, 0, data, 72, meterActionBytes.Length);
            //默认的IC卡插卡日期
            Array.Copy(lastTransDateBytes, 0, data, 79, lastTransDateBytes.Length);
          
            byte[] resultAction = new byte[2];
            Array.Copy(resultAction, 0, data, 84, resultAction.Length);
            data[86] = secKeyCtrl;  //密钥控制

            // The second-half sum comes after the last write to the upper half.
            data[127] = CommonCompute.CalculateBytesSum(data, 64, 64);

            return data;
        }

        /// <summary>
        /// 将IC卡信息转换为结构体
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public static bool CardInfoBytesToObj(byte[] cardInfo,ref CardID basicinfo,
            ref MultiMeterExt multiMeterExt,  ref byte[] meterActionBytes, ref CardInfoOthers cardInfoOthers)
        {
            // cardInfoOthers is replaced before validation, so even a false return leaves the
            // caller a fresh, empty object.
            cardInfoOthers = new CardInfoOthers();
            // Only a record of exactly 128 bytes is parsed. Anything else returns false with
            // basicinfo and multiMeterExt untouched.
            if (cardInfo == null || cardInfo.Length != 128)
            {
                return false;
            }
            // Existing objects passed by ref are reused and their fields overwritten. New ones are
            // created only when null.
            if (basicinfo==null)
            {
                basicinfo = new CardID();
            }
            if (multiMeterExt==null)
            {
                multiMeterExt = new MultiMeterExt();
            }

            byte CompID = cardInfo[0];
            byte CardFun = cardInfo[2];
            byte mode = cardInfo[7];

            basicinfo.CompID = CompID;
            basicinfo.CardFun = CardFun;          
            basicinfo.mode = mode;
            byte[] cardNumBytes = new byte[4];
            Array.Copy(cardInfo, 3, cardNumBytes, 0, 4);
            uint cardNo = BitConverter.ToUInt32(cardNumBytes, 0);

            basicinfo.CardNo = cardNo;
            DateTime issueDate = new DateTime();
            byte[] cardIssueDateBytes = new byte[5];
            Array.Copy(cardInfo, 8, cardIssueDateBytes, 0, cardIssueDateBytes.Length);
            // An unparsable date does not fail the call. GetFourBytesForm_yyMMddHHmm returns the
            // current time instead.
            issueDate = GetFourBytesForm_yyMMddHHmm(cardIssueDateBytes);
            basicinfo.issueDate = issueDate;

            DateTime lastTransDate = new DateTime();
            byte[] lastTransDateBytes = new byte[5];
            // lastTransDate comes from 79, not from 18, even though both writers store it at 18 as
            // well.
            Array.Copy(cardInfo, 79, lastTransDateBytes, 0, lastTransDateBytes.Length);
            lastTransDate = GetFourBytesForm_yyMMddHHmm(lastTransDateBytes);
            basicinfo.lastTransDate = lastTransDate;


            byte[] mindaybytes = new byte[4];
            Array.Copy(cardInfo, 57, mindaybytes, 0, mindaybytes.Length);             
            // Min is read from 57–60, the start of where minBytes or minDayBytes was written.
            basicinfo.Min = BitConverter.ToUInt32(mindaybytes, 0);
            cardInfoOthers.min = BitConverter.ToUInt32(mindaybytes, 0);

            byte[] multiTimesBytes = new byte[2];
            // timesEffective comes from the copy at 77, not from offset 24.
            Array.Copy(cardInfo, 77, multiTimesBytes, 0, multiTimesBytes.Length);
            ushort multiTimes =BitConverter.ToUInt16(multiTimesBytes, 0);
            //每个单价的表缴费次数

            //用户起始编号
            byte[] startConusmerIDBytes = new byte[4];
            Array.Copy(cardInfo, 26, startConusmerIDBytes, 0, startConusmerIDBytes.Length);
            uint startConusmerID= BitConverter.ToUInt32(startConusmerIDBytes, 0);
            //用户结束编号
            byte[] endConusmerIDBytes = new byte[4];
            Array.Copy(cardInfo, 30, endConusmerIDBytes, 0, endConusmerIDBytes.Length);
            uint endConusmerID =BitConverter.ToUInt32(endConusmerIDBytes, 0);

            multiMeterExt.timesEffective = multiTimes;                      
            multiMeterExt.startConusmerID = startConusmerID;
            multiMeterExt.endConusmerID = endConusmerID;

            meterActionBytes = new byte[4];
            Array.Copy(cardInfo, 38, meterActionBytes, 0, meterActionBytes.Length);

            byte[] clientIDBytes = new byte[4];
            Array.Copy(cardInfo, 34, clientIDBytes, 0, clientIDBytes.Length);
            uint clientID = BitConverter.ToUInt32(clientIDBytes, 0);
            cardInfoOthers.clientID = clientID;

            byte[] meterIDBytes = new byte[4];
            Array.Copy(cardInfo, 53, meterIDBytes, 0, meterIDBytes.Length);
            uint meterID = BitConverter.ToUInt32(meterIDBytes, 0);
            cardInfoOthers.meterID = meterID;
            cardInfoOthers.multiMeterExt = multiMeterExt;
            // meterActions is decoded from 38–41, the slot both writers fill from meterAction.
            uint actionBytes = BitConverter.ToUInt32(meterActionBytes, 0);
            cardInfoOthers.meterActions = actionBytes;
            cardInfoOthers.keyMode = cardInfo[46];
            cardInfoOthers.sewedgeService = cardInfo[47];
            cardInfoOthers.clientCateory = cardInfo[48];
            byte[] rightCtrlBytes = new byte[2];
            Array.Copy(cardInfo, 49, rightCtrlBytes, 0, rightCtrlBytes.Length);
            ushort rightCtrl = BitConverter.ToUInt16(rightCtrlBytes, 0);
            cardInfoOthers.rightCtrl = rightCtrl;
            // Byte 52 is the slot the writers fill with 1 or systemnum.
            cardInfoOthers.customerCode = cardInfo[52];

            byte[] meterVersionBytes = new byte[4];
            // meterVersion is read from 64–67. Both writers put their constant 1 at 42 and leave
            // 64–67 zero.
            Array.Copy(cardInfo, 64, meterVersionBytes, 0, meterVersionBytes.Length);
            uint meterVersion = BitConverter.ToUInt32(meterVersionBytes, 0);
            cardInfoOthers.meterVersion = meterVersion;


            byte[] cardStructVersionBytes = new byte[4];
            Array.Copy(cardInfo, 68, cardStructVersionBytes, 0, cardStructVersionBytes.Length);
            uint cardStructVersion = BitConverter.ToUInt32(cardStructVersionBytes, 0);
            cardInfoOthers.cardStructVersion = cardStructVersion;

            byte[] resultActionBytes = new byte[4];
            // resultAction is read from 72–75, the second copy of meterAction written by both
            // builders.
            Array.Copy(cardInfo, 72, resultActionBytes, 0, resultActionBytes.Length);
            uint resultAction = BitConverter.ToUInt32(resultActionBytes, 0);
            cardInfoOthers.resultAction = resultAction;

            byte[] meterCountBytes = new byte[2];
            Array.Copy(cardInfo, 84, meterCountBytes, 0, meterCountBytes.Length);
            ushort meterCount = BitConverter.ToUInt16(meterCountBytes, 0);
            cardInfoOthers.meterCount = meterCount;
            // secKeyCtrl comes from 86, not from its other copy at 51.
            cardInfoOthers.secKeyCtrl = cardInfo[86];
            return true;
        }

        public static byte[] HCActionToLSAction(eCPUCardType cardType, byte meterAction)
        {
            // The four-byte result starts all zero. Card types not handled below return it
            // unchanged.
            byte[] result = new byte[4];


            // Input flags 0 to 7 are read by index. Only RetrievalCard uses flag 0, and ConfigCard
            // uses only flags 4 to 7.
            bool cardaction0_Reset = CommonCompute.GetBitValue(meterAction, 0);
            bool cardactio1_opencover = CommonCompute.GetBitValue(meterAction, 1);
            bool cardactio2_LargeCur = CommonCompute.GetBitValue(meterAction, 2);
            bool cardaction3_boom = CommonCompute.GetBitValue(meterAction, 3);
            bool cardaction4_Powerdown = CommonCompute.GetBitValue(meterAction, 4);
            bool cardaction5_lowbalance = CommonCompute.GetBitValue(meterAction, 5);
            bool cardaction6_close = CommonCompute.GetBitValue(meterAction, 6);
            bool cardaction7_open = CommonCompute.GetBitValue(meterAction, 7);

            // Example for RechargingCard: an input with only flag 7 set yields a result with only
            // flag 0 set.
            if (cardType == eCPUCardType.RechargingCard)
            {
                //7对应0
                CommonCompute.SetBitValue(result, 0, cardaction7_open);
                //6对应2
                CommonCompute.SetBitValue(result, 2, cardaction6_close);
                //5对应5
                CommonCompute.SetBitValue(result, 5, cardaction5_lowbalance);
                //4对应4
                CommonCompute.SetBitValue(result, 4, cardaction4_Powerdown);
                //3对应3
                CommonCompute.SetBitValue(result, 3, cardaction3_boom);
                //2对应6
                CommonCompute.SetBitValue(result, 6, cardactio2_LargeCur);
                //1对应9
                CommonCompute.SetBitValue(result, 9, cardactio1_opencover);
            }

            if (cardType == eCPUCardType.ConfigCard)
            {
                //7对应13
                CommonCompute.SetBitValue(result, 13, cardaction7_open);
                //6对应14
                CommonCompute.SetBitValue(result, 14, cardaction6_close);
                //5对应15
                CommonCompute.SetBitValue(result, 15, cardaction5_lowbalance);
                //4对应16
                CommonCompute.SetBitValue(result, 16, cardaction4_Powerdown);

                // For ConfigCard, flag 9 is set regardless of input. LSActionToHCAction does not
                // map flag 9 back for that type.
                CommonCompute.SetBitValue(result, 9, true);
            }

            if (cardType == eCPUCardType.MaintainCard)
            {
                //7对应0
                CommonCompute.SetBitValue(result, 0, cardaction7_open);
                //6对应2
                CommonCompute.SetBitValue(result, 2, cardaction6_close);
                //5对应5
                CommonCompute.SetBitValue(result, 5, cardaction5_lowbalance);
                //4对应19
                CommonCompute.SetBitValue(result, 19, cardaction4_Powerdown);
                //3对应20
                CommonCompute.SetBitValue(result, 20, cardaction3_boom);
                //2对应18
                CommonCompute.SetBitValue(result, 18, cardactio2_LargeCur);
                //1对应17
                CommonCompute.SetBitValue(result, 17, cardactio1_opencover);
            }

            if (cardType == eCPUCardType.RetrievalCard)
            {
                //7对应2
                CommonCompute.SetBitValue(result, 2, cardaction7_open);
                //6对应3
                CommonCompute.SetBitValue(result, 3, cardaction6_close);
                //5对应5
                CommonCompute.SetBitValue(result, 5, cardaction5_lowbalance);
                //4对应0
                CommonCompute.SetBitValue(result, 0, cardaction4_Powerdown);
                //3对应4
                CommonCompute.SetBitValue(result, 4, cardaction3_boom);
                //2对应10
                CommonCompute.SetBitValue(result, 10, cardactio2_LargeCur);
                //1对应11
                CommonCompute.SetBitValue(result, 11, cardactio1_opencover);
                //0对应12
                CommonCompute.SetBitValue(result, 12, cardaction0_Reset);
            }

            return result;
        }

        public static byte LSActionToHCAction(eCPUCardType cardType, byte[] resultAction)
        {
            // Each card type's table mirrors HCActionToLSAction. A round trip for a given type
            // restores flags 1 to 7, plus flag 0 for RetrievalCard and only flags 4 to 7 for
            // ConfigCard. Output flags not named for the type stay 0.
            byte result = 0;
            // 应该等于确认标记 即清除插卡标记
            bool YEF_F0 = CommonCompute.GetBitValue(resultAction, 0);
            bool YEF_F1 = CommonCompute.GetBitValue(resultAction, 1);
            // 小金额
            bool YEF_F2 = CommonCompute.GetBitValue(resultAction, 2);
            // 启阀
            bool YEF_F3 = CommonCompute.GetBitValue(resultAction, 3);
            // 断气
            bool YEF_F4 = CommonCompute.GetBitValue(resultAction, 4);
            // 大金额
            bool YEF_F5 = CommonCompute.GetBitValue(resultAction, 5);
            // 恢复供气
            bool YEF_F6 = CommonCompute.GetBitValue(resultAction, 6);

            bool YEF_F7 = CommonCompute.GetBitValue(resultAction, 7);
            bool YEF_F8 = CommonCompute.GetBitValue(resultAction, 8);
            // 终端已参数初始化
            bool YEF_F9 = CommonCompute.GetBitValue(resultAction, 9);
            // 终端已设置允许开阀
            bool YEF_F10 = CommonCompute.GetBitValue(resultAction, 10);

            bool YEF_F11 = CommonCompute.GetBitValue(resultAction, 11);
            bool YEF_F12 = CommonCompute.GetBitValue(resultAction, 12);

            bool YEF_F13 = CommonCompute.GetBitValue(resultAction, 13);
            bool YEF_F14 = CommonCompute.GetBitValue(resultAction, 14);

            bool YEF_F15 = CommonCompute.GetBitValue(resultAction, 15);

            bool YEF_F16 = CommonCompute.GetBitValue(resultAction, 16);

            bool YEF_F17 = CommonCompute.GetBitValue(resultAction, 17);
            bool YEF_F18 = CommonCompute.GetBitValue(resultAction, 18);
            bool YEF_F19 = CommonCompute.GetBitValue(resultAction, 19);
            bool YEF_F20 = CommonCompute.GetBitValue(resultAction, 20);

            // Example for ConfigCard: input flags 13 and 16 set give output flags 7 and 4 set.
            if (cardType == eCPUCardType.ConfigCard)
            {
                //7对应13
                CommonCompute.SetBitValue(7, YEF_F13, ref result);
                //6对应14
                CommonCompute.SetBitValue(6, YEF_F14, ref result);
                //5对应15
                CommonCompute.SetBitValue(5, YEF_F15, ref result);
                //4对应16 终端已设置允许开阀
                CommonCompute.SetBitValue(4, YEF_F16, ref result);
            }
            if (cardType == eCPUCardType.RechargingCard)
            {
                //7对应0
                CommonCompute.SetBitValue(7, YEF_F0, ref result);
                //6对应2
                CommonCompute.SetBitValue(6, YEF_F2, ref result);
                //5对应5
                CommonCompute.SetBitValue(5, YEF_F5, ref result);
                //4对应4
                CommonCompute.SetBitValue(4, YEF_F4, ref result);
                //3对应3
                CommonCompute.SetBitValue(3, YEF_F3, ref result);
                //2对应6
                CommonCompute.SetBitValue(2, YEF_F6, ref result);
                //1对应9
                CommonCompute.SetBitValue(1, YEF_F9, ref result);
            }
            // MaintainCard shares flags 0, 2 and 5 with RechargingCard but takes flags 4 to 1 from
            // 19, 20, 18 and 17.
            if (cardType == eCPUCardType.MaintainCard)
            {
                //7对应0
                CommonCompute.SetBitValue(7, YEF_F0, ref result);
                //6对应2
                CommonCompute.SetBitValue(6, YEF_F2, ref result);
                //5对应5
                CommonCompute.SetBitValue(5, YEF_F5, ref result);
                //4对应19
                CommonCompute.SetBitValue(4, YEF_F19, ref result);
                //3对应20
                CommonCompute.SetBitValue(3, YEF_F20, ref result);
                //2对应18
                CommonCompute.SetBitValue(2, YEF_F18, ref result);
                //1对应17
                CommonCompute.SetBitValue(1, YEF_F17, ref result);
            }
            // RetrievalCard is the only type whose output flag 0 is set, from input flag 12.
            if (cardType == eCPUCardType.RetrievalCard)
            {
                //7对应2
                CommonCompute.SetBitValue(7, YEF_F2, ref result);
                //6对应3
                CommonCompute.SetBitValue(6, YEF_F3, ref result);
                //5对应5
                CommonCompute.SetBitValue(5, YEF_F5, ref result);
                //4对应0
                CommonCompute.SetBitValue(4, YEF_F0, ref result);
                //3对应4
                CommonCompute.SetBitValue(3, YEF_F4, ref result);
                //2对应10
                CommonCompute.SetBitValue(2, YEF_F10, ref result);
                //1对应11
                CommonCompute.SetBitValue(1, YEF_F11, ref result);
                //0对应12
                CommonCompute.SetBitValue(0, YEF_F12, ref result);
            }

            return result;

        }

        /// <summary>
        /// Flags 0 to 31 are scanned, so meterActions must hold at least 4 bytes. Each set flag
        /// index is cast to the enum value, and the list comes out in ascending index order.
        /// </summary>
        public static List<eTotalMeterActions> ActionsToList(byte[] meterActions)
        {
            List<eTotalMeterActions> listResult = new List<eTotalMeterActions>();

            for (int i = 0; i < 32; i++)
            {
                if (CommonCompute.GetBitValue(meterActions, i))
                {
                    listResult.Add((eTotalMeterActions)i);
                }
            }

            return listResult;

        }

        /// <summary>
        /// A null or empty list gives 0. Duplicate entries only set the same flag again. The value
        /// is assembled with BitConverter, matching ActionsToList when the value goes back through
        /// BitConverter.GetBytes on the same host.
        /// </summary>
        public static uint ListToActions(List<eTotalMeterActions> list)
        {
            uint meterAction = 0;

            if (list == null || list.Count == 0)
            {
                return meterAction;
            }
            byte[] bitBytesData = new byte[4];
            for (int i = 0; i < list.Count; i++)
            {
                eTotalMeterActions enumBit = list[i];
                CommonCompute.SetBitValue(bitBytesData, (int)enumBit, true);
            }
            meterAction = BitConverter.ToUInt32(bitBytesData, 0);

            return meterAction;
        }
        
        /// <summary>
        /// Each call returns a new zero-filled 10-byte array, so callers may modify it freely.
        /// </summary>
        public static byte[] GetClearFileFromIndexData()
        {
            return new byte[10];
        }



        /// <summary>
        /// The 5 bytes are turned into hex text. "20" is inserted before the last two characters to
        /// form 12 characters for the DLLDataConvert.mmHHddMMyyyy format. Input shorter than 5
        /// bytes makes Substring throw, because that step runs outside the try block.
        /// </summary>
        private static DateTime GetFourBytesForm_yyMMddHHmm(byte[] dateBytes)
        {
            string dateStr = DataFormatProcessor_D8.BytesToHexString(dateBytes, true);
            //字符串的长度要是12位
            dateStr = dateStr.Substring(0, 8) + "20" + dateStr.Substring(8, 2);
            DateTime dtTemp = DateTime.Now;
            try
            {
                // Any parse failure falls back to DateTime.Now, so a blank or corrupt date reads
                // as the current time rather than failing.
                dtTemp = DateTime.ParseExact(dateStr, DLLDataConvert.mmHHddMMyyyy, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                dtTemp = DateTime.Now;
            }
            return dtTemp;
        }

        /// <summary>
        /// 00-07-->07-00
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static byte[] ReverseBitsInt(byte[] result)
        {
            for (int i = 0; i < 8; i++)
            {
                bool val1 = CommonCompute.GetBitValue(result, i);
                bool val2 = CommonCompute.GetBitValue(result, 15-i);
                CommonCompute.SetBitValue(result, i, val2);
                CommonCompute.SetBitValue(result, 15- i, val1);
            }
            return result;
        }
    }


}
