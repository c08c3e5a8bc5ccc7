/*
 * Converts between the byte image of a hardware card file and lists of meter commands and replies.
 * On the build side, BuildCardData_forReadDataAndSetData collects packages in a fixed order:
 * set-parameter, read, token, key-change and history. Each package comes from a frame built by the
 * shared static m_LS645Base, cut down to a length byte plus the frame's data.
 * SetDataAreaIntoCardBytes then writes a 64-byte index and the packages after it. On the parse
 * side, ReadCardData splits a to-card file by that index and a from-card index/data file pair into
 * per-meter regions, then decodes each package with ParsePackage. DI runs must be walked in order,
 * because each DI's length gives the address of the next one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BridaNo
{
    /// <summary>
    /// Stateless apart from the static m_LS645Base protocol instance, which builds frames, gives DI
    /// data lengths and decodes values. Every member is static, so callers never create an
    /// instance.
    /// </summary>
    public class CardDataProtocol
    {
        /// <summary>
        /// 从文件转硬件卡规约数据
        /// </summary>
        /// <param name="decparam"></param>
        /// <param name="setParamKey"></param>
        /// <param name="fileto_carddata"></param>
        /// <param name="filefrom_indexdata"></param>
        /// <param name="filefrom_carddata"></param>
        /// <param name="filetodatalist"></param>
        /// <param name="filefromdatalist"></param>
        /// <param name="onlyread">只读数据模块解析</param>
        /// <returns></returns>
        public static bool ReadCardData(DecimalParameter decparam, string setParamKey, byte[] fileto_carddata, byte[] filefrom_indexdata, byte[] filefrom_carddata
            , ref List<STSCardPackage> filetodatalist, ref List<STSCardFileFromData_OneMeterData> filefromdatalist, bool onlyread = false, bool isgetreaddata = false)
        {
             // Only the to-card file is required. A null here fails at once, while a null
             // from-card pair is tolerated further down.
             if (fileto_carddata == null)
                 return false;
            // The list is replaced again inside ParseCardData_FileToData. Whatever the caller
            // passed in is therefore never kept.
            filetodatalist = new List<STSCardPackage>();
             // isgetreaddata reaches ParsePackage for every package. Without it, outgoing plain
             // read packages are accepted but their DI list stays empty.
             if (!ParseCardData_FileToData(decparam, setParamKey, fileto_carddata, ref filetodatalist, isgetreaddata))
                 return false;
             //只做读模块解析的时候 不会解析写的数据块解析内容 会为空
             if (!onlyread)
             {
                 // ReadPackagesData_FileToData succeeds with no packages when the count byte is 0.
                 // ParseCardData_FileToData also drops packages that fail ParsePackage. Outside
                 // only-read mode, either case makes the whole read fail.
                 if (filetodatalist == null || filetodatalist.Count<1)
                     return false;
             }
                
             // With either from-card file missing, the call still succeeds and filefromdatalist is
             // left as the caller gave it.
             if (filefrom_indexdata == null || filefrom_carddata == null)
                 return true;
             // The result is not checked. Once the to-card part has parsed, ReadCardData returns
             // true whether or not the from-card files yielded any meters.
             ParseCardData_FileFromData(decparam, setParamKey, filefrom_indexdata, filefrom_carddata, ref filefromdatalist);
             return true;
        }

        /// <summary>
        /// 把读DI列表转成书面读DI列表
        /// </summary>
        /// <param name="startdi"></param>
        /// <param name="enddi"></param>
        /// <param name="hasenddi"></param>
        /// <param name="readlist"></param>
        public static void GetReadDIList_StartDIToEndDI(string startdi, string enddi, bool hasenddi, ref List<string> readlist)
        {
            // readlist is appended to, not replaced. DIs already present are kept, and Contains
            // checks stop duplicates.
            if (readlist == null)
            {
                readlist = new List<string>();
            }
            string curdi = string.Empty;
            string strdi = startdi;
            // curdiAddr holds the DI read as an integer and curdilen its data length. Their sum,
            // written back as hex, is the next DI in the walk.
            int curdiAddr = 0; int curdilen = 0;
            Melvoro645ProtocolBase melvoroProtocol = Melvoro645ProtocolBase.GetInstance();
            while (true)
            {  
                // Example: if strdi reads as 0x10 and GetDIDataLength gives 4, the next DI is the
                // hex form of 0x14.
                DataFormatProcessor.HexStringToInt32(strdi, ref curdiAddr, false);
                curdilen = melvoroProtocol.GetDIDataLength(strdi);
                if (!readlist.Contains(strdi))
                {
                    readlist.Add(strdi);
                }
                curdi = DataFormatProcessor.Int32ToHexString(curdiAddr + curdilen, false);
                // The loop ends only on an exact string match. enddi must therefore be reachable
                // by these steps and written in the same hex form Int32ToHexString produces.
                if (curdi == enddi)
                {
                    // hasenddi decides whether the end DI itself is included. The start DI is
                    // always added on the first pass.
                    if (hasenddi)
                    {
                        if (!readlist.Contains(curdi))
                        {
                            readlist.Add(curdi);
                        }
                    }
                    break;
                }
                strdi = curdi;
            }
        }

        /// <summary>
        /// 构造硬件卡文件转出的数据
        /// </summary>
        /// <param name="decparam"></param>
        /// <param name="encryptKey"></param>
        /// <param name="readlist"></param>
        /// <param name="setDIList"></param>
        /// <param name="setDataList"></param>
        /// <param name="tokenlist"></param>
        /// <param name="cardbytes"></param>
        /// <param name="encryptmode"></param>
        /// <param name="isSetParameterKey">true时 写命令的开头会加上更改密钥的数据</param>
        /// <param name="setParamKey">更改用的参数密钥</param>
        /// <returns></returns>
        public static bool BuildCardData_forReadDataAndSetData(DecimalParameter decparam, string encryptKey, List<string> readlist, List<string> setDIList, List<string> setDataList, List<string> tokenlist
             , ref byte[] cardbytes, eLS645EncryptMode encryptmode = eLS645EncryptMode.None, bool isSetParameterKey = false, string setParamKey = null, List<HistoryDataParameter> historylist = null)
        {
            // Collects every package in card order. The index written later records lengths in
            // this same order, and the meter side relies on that order.
            List<byte[]> packagedatalist = new List<byte[]>();
            
            List<byte[]> setparamlist = new List<byte[]>();
            // If GetPackageDataFromSetParameter fails, the set-parameter section is skipped
            // without error. The build then continues with the read section.
            if ((setDIList != null && setDIList.Count > 0)
                && GetPackageDataFromSetParameter(decparam, encryptmode, encryptKey, setDIList, setDataList, ref setparamlist))
            {
                // AddPackageDataToList returns false both for an empty list and for running past
                // 62 packages. The Count test makes only the overflow case stop the whole build.
                if (!AddPackageDataToList(setparamlist, ref packagedatalist) && setparamlist.Count > 0)
                    return false;
            }
            // A fresh list is used for each section so packages from the previous one are not
            // added twice.
            setparamlist = new List<byte[]>();
            if ((readlist != null && readlist.Count > 0)
                && GetPackageDataFromReadParameter(readlist, ref setparamlist))
            {
                if (!AddPackageDataToList(setparamlist, ref packagedatalist) && setparamlist.Count > 0)
                    return false;
            }
            setparamlist = new List<byte[]>();
            // A single bad token makes GetPackageDataFromTokienList return false. In that case no
            // token packages are added at all, though the build goes on.
            if ((tokenlist != null && tokenlist.Count > 0)
                && GetPackageDataFromTokienList(tokenlist, ref setparamlist))
            {
                if (!AddPackageDataToList(setparamlist, ref packagedatalist) && setparamlist.Count > 0)
                    return false;
            }
            // The key-change package is added directly, without the 62-package check.
            // PackageIndexInfoToBytes still rejects the card if the total ends above 62.
            if (isSetParameterKey)
            {
                byte[] curpackdata = null;
                if (GetPackageDataForSetParameterKey(encryptmode, encryptKey, setParamKey, ref curpackdata))
                {
                    packagedatalist.Add(curpackdata);
                }
            }
            setparamlist = new List<byte[]>();
            // Unlike tokens, history entries whose frame cannot be built are skipped one by one.
            // An all-failing list adds nothing and does not fail the build.
            if ((historylist != null && historylist.Count > 0)
               && GetPackageDataFromReadHistoryRecordList(historylist, ref setparamlist))
            {
                if (!AddPackageDataToList(setparamlist, ref packagedatalist) && setparamlist.Count > 0)
                    return false;
            }
            // The package list must be non-empty here. PackageIndexInfoToBytes refuses zero
            // packages, so a call with nothing to send returns false.
            return SetDataAreaIntoCardBytes(packagedatalist, ref cardbytes);
        }

        #region 构建写硬件卡板的部分

        /// <summary>
        /// 把数据区域内容放入cardbytes
        /// </summary>
        /// <param name="packagebyteslist"></param>
        /// <param name="cardbytes"></param>
        /// <returns></returns>
        private static bool SetDataAreaIntoCardBytes(List<byte[]> packagebyteslist, ref byte[] cardbytes)
        {
            //准备好存放数据的byte数组
            if (cardbytes == null || cardbytes.Length < 1)
            {
                // The size is the 64-byte index plus the sum of package lengths. Example: packages
                // of 10 and 20 bytes give a 94-byte card image.
                int len = 64;
                foreach (byte[] package in packagebyteslist)
                {
                    len += package.Length;
                }
                // A caller-supplied non-empty cardbytes is used as is. It must hold at least 64
                // plus the package total, or the copies below throw.
                cardbytes = new byte[len];
            }
            //处理前64字节的下标部分
            if (!PackageIndexInfoToBytes(packagebyteslist, cardbytes))
            {
                return false;
            }
            
            //处理数据区数据
            byte[] curdatas = null;
            // Packages are laid end to end from offset 64 with no separators. Readers find the
            // boundaries only through the lengths stored in the index.
            int index = 64;
            for (int i = 0; i < packagebyteslist.Count; i++)
            {
                curdatas = packagebyteslist[i];
                Array.Copy(curdatas, 0, cardbytes, index, curdatas.Length);
                index += curdatas.Length;
            }
            return true;
        }

        /// <summary>
        /// 整合包长度字节
        /// </summary>
        /// <param name="packagebyteslist"></param>
        /// <param name="cardbytes"></param>
        /// <returns></returns>
        private static bool PackageIndexInfoToBytes(List<byte[]> packagebyteslist, byte[] cardbytes)
        { 
            //包最多62个
            if (packagebyteslist == null || packagebyteslist.Count < 1 || packagebyteslist.Count> 62)
            {
                // 62 is the most that fits: one count byte, up to 62 length bytes and one checksum
                // byte make exactly 64.
                return false;
            }
            int i = 0;
            int crc_start = 0;
            // Layout: byte 0 is the count, bytes 1..n are the package lengths, and byte n+1 is the
            // byte sum of bytes 0..n. Example: two packages of 10 and 20 bytes give 02 0A 14, then
            // the sum of those three bytes.
            cardbytes[i] = (byte)packagebyteslist.Count;
            i++;
            for (int j = 0; j < packagebyteslist.Count; j++)
            {
                // Each length is cast to a byte, so a package longer than 255 bytes would be
                // recorded wrongly. GetIndexPackageDataFromLS645Frame produces at most 256 bytes,
                // namely one length byte plus up to 255 data bytes.
                cardbytes[i] = (byte)packagebyteslist[j].Length;
                i++;
            }
            // ReadPackagesData_FileToData checks this sum at the same position, packcnt + 1, when
            // reading the card back.
            cardbytes[i] = CommonCompute.CalculateBytesSum(cardbytes, crc_start, packagebyteslist.Count+1);
            return true;
        }

        /// <summary>
        /// 转成填到硬件卡里的数据格式 多这么一步的原因是可能后面扩展用其他方式生成命令
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool GetIndexPackageDataFromLS645Frame(byte[] frame, ref byte[] data)
        {
            // Frames shorter than 15 bytes are refused before any offset is read.
            if (frame.Length < 15)
                return false;
            // The byte 8 places after the frame head is read as the data length. Example: if it is
            // 5, the package becomes 6 bytes, 05 followed by the 5 bytes after it.
            int datalen = frame[Melvoro645ProtocolBase.FrameHeadBytes.Length+8];
            // The leading length byte is what ParsePackage later checks as packagebytes.Length -
            // 1.
            data = new byte[datalen+1];
            data[0] =(byte)datalen;
            Array.Copy(frame, Melvoro645ProtocolBase.FrameHeadBytes.Length + 8+1, data, 1, datalen);
            return true;
        }

        /// <summary>
        /// 判断当前返回数据是否为读取电表事件记录
        /// </summary>
        /// <param name="conpackData"></param>
        /// <returns></returns>
        private static void CheckIsReadEventRecord(byte[] conpackData, ref bool isReadevent)
        {
            // The flag starts false, so short or null content reports "not an event record".
            isReadevent = false;
            if (conpackData == null || conpackData.Length < 5)
                return;
            int ctrl = conpackData[4];
            // Bytes 1 to 4 hold the DI in the read-block layout. Only the single DI 10001A00 marks
            // an event-record reply.
            string strDI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            if (strDI == "10001A00")
            {
                isReadevent = true;
            }
        }

        /// <summary>
        /// 计算crc
        /// </summary>
        /// <param name="rawdata"></param>
        /// <param name="start"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private static byte[] CalculteCRC(byte[] rawdata, int start, int len)
        {
            byte[] retbytes = new byte[2];
            // CommonCompute.CalculateCRC16 runs with initial value 0xFFFF. Int16ToBytes fixes the
            // two-byte order that every CRC comparison in this class expects.
            DataFormatProcessor.Int16ToBytes(CommonCompute.CalculateCRC16(rawdata, start, len, 0xFFFF), ref retbytes, false);
            return retbytes;
        }

        #endregion

        #region 解析读DI和数据部分 不与控制码绑定

        /// <summary>
        /// 解析数据块里dilist和数据部分 不与控制码绑定 因为没有地址域
        /// </summary>
        /// <param name="dataarea"></param>
        /// <param name="DecimalParam"></param>
        /// <param name="dilist"></param>
        /// <param name="datalist"></param>
        /// <returns></returns>
        private static bool ParseData_LS645Data(byte[] dataarea, DecimalParameter decparam, ref List<string> dilist, ref List<string> datalist)
        {
            // Both ref lists are replaced with new ones rather than appended to. A caller gets
            // back only this block's DIs and values.
            dilist = new List<string>();
            datalist = new List<string>(); 
            // The block must be in read-reply layout: count byte, DI and length entries, values,
            // then CRC. m_LS645Base.ParseData_ReadData does the decoding with decparam.
            if (!m_LS645Base.ParseData_ReadData(dataarea, ref dilist, ref datalist, decparam)
                || dilist == null || dilist.Count < 0
                || datalist == null || dilist.Count!=datalist.Count)
                return false;
         
            return true;
        }

        /// <summary>
        /// 解析dilist和给dilist和data
        /// </summary>
        /// <param name="distr"></param>
        /// <param name="dataLenAll"></param>
        /// <param name="diDataAll"></param>
        /// <param name="DecimalParam"></param>
        /// <param name="DIList"></param>
        /// <param name="DIVauleList"></param>
        /// <param name="DIPackData"></param>
        /// <returns></returns>
        private static bool ParseDIDataForList(string distr, int dataLenAll, byte[] diDataAll, DecimalParameter DecimalParam, ref List<string> DIList, ref List<string> DIVauleList, ref List<byte[]> DIPackData)
        {
            // The three output lists are appended to, so results from several calls for one
            // package accumulate in the caller's lists.
            if (DIList == null)
            {
                DIList = new List<string>();
            }
            if (DIVauleList == null)
            {
                DIVauleList = new List<string>();
            }
            if (DIPackData == null)
            {
                DIPackData = new List<byte[]>();
            }
            string strdi = distr;
            string curdi = string.Empty;
            int curdiAddr = 0; int curdilen = 0;
            int totalLen = dataLenAll;
            // Works on a private copy of the first dataLenAll bytes. diDataAll must hold at least
            // that many bytes or Array.Copy throws.
            byte[] DIdataAll = new byte[totalLen];
            Array.Copy(diDataAll, 0, DIdataAll, 0, dataLenAll);
            while (totalLen > 0)
            {
                DataFormatProcessor.HexStringToInt32(strdi, ref curdiAddr, false);
                // A non-positive length, or one larger than the bytes left, stops the walk with
                // false. Entries already added to the lists stay in them.
                curdilen = m_LS645Base.GetDIDataLength(strdi);//注意必须得顺序读 不然长度取不到
                if (curdilen <= 0 || curdilen > totalLen)
                {
                    return false;
                }
                byte[] curDIValueByte = new byte[curdilen];
                Array.Copy(DIdataAll, 0, curDIValueByte, 0, curdilen);
                //按照读帧呢数据去解析 把要查的di那几个字节也退回去
                byte[] curdibytes = DataFormatProcessor.HexStringToBytes(strdi, false);
                // A one-DI read block is rebuilt for each DI: count 1, four DI bytes, length byte,
                // value, CRC. Example: a 4-byte value gives 12 bytes, with the CRC over the first
                // 10.
                byte[] databytes = new byte[6 + curdilen + 2];
                databytes[0] = 1;
                Array.Copy(curdibytes, 0, databytes, 1, 4);
                databytes[5] = (byte)curdilen;
                Array.Copy(curDIValueByte, 0, databytes, 6, curDIValueByte.Length);
                byte[] crc = CalculteCRC(databytes, 0, databytes.Length - 2);
                Array.Copy(crc, 0, databytes, databytes.Length - 2, crc.Length);
                DIPackData.Add(databytes);
              
                List<string> curDilist = new List<string>();
                List<string> curDatalist = new List<string>();
                // Only the parse of this rebuilt block feeds the DI and value lists. A block that
                // fails to parse is still kept in DIPackData but adds no values.
                if (ParseData_LS645Data(databytes, DecimalParam, ref curDilist, ref curDatalist)
                    && curDilist != null && curDilist.Count > 0 && curDatalist != null && curDatalist.Count > 0)
                {
                    for (int x = 0; x < curDilist.Count; x++)
                    {
                        DIList.Add(curDilist[x]);
                        DIVauleList.Add(curDatalist[x]);
                    }
                }
                // The next DI is this DI's value plus its length, the same stepping
                // GetReadDIList_StartDIToEndDI uses.
                strdi = DataFormatProcessor.Int32ToHexString(curdiAddr + curdilen, false);
                totalLen = totalLen - curdilen;
                DIdataAll = new byte[totalLen];
                // The rest is re-cut from the original array at offset dataLenAll - totalLen.
                // Example: with 6 bytes and a first DI of length 2, bytes 2..5 remain.
                Array.Copy(diDataAll, dataLenAll - totalLen, DIdataAll, 0, totalLen);

            }
            return true;
        }

        /// <summary>
        /// 解析dilist
        /// </summary>
        /// <param name="distr"></param>
        /// <param name="dataLenAll"></param>
        /// <param name="dilist"></param>
        /// <returns></returns>
        private static bool ParseDIForList(string distr, int dataLenAll, ref List<string> dilist)
        {
            if (dilist == null)
            {
                dilist = new List<string>();
            }
            string strdi = distr;
            //这种情况只返回一个di 后跟2*N的len
            if (distr.Substring(0, 2) == "04" || distr.Substring(0, 2) == "05")
            {
                dilist.Add(strdi);
                return true;
            }
            string curdi = string.Empty;
            int curdiAddr = 0; int curdilen = 0;
            int totalLen = dataLenAll;
            // Example: a run of 6 bytes starting at a DI of length 2, followed by one of length 4,
            // lists both DIs. If the lengths overshoot, totalLen goes negative and the loop ends
            // after the last DI added.
            while (totalLen > 0)
            {
                DataFormatProcessor.HexStringToInt32(strdi, ref curdiAddr, false);
                curdilen = m_LS645Base.GetDIDataLength(strdi);//注意必须得顺序读 不然长度取不到
                if (curdilen <= 0)
                {
                    // An unknown DI, with a length of 0 or less, fails the whole expansion. DIs
                    // listed before it stay in dilist.
                    return false;
                }
                dilist.Add(strdi);
                strdi = DataFormatProcessor.Int32ToHexString(curdiAddr + curdilen, false);
                totalLen = totalLen - curdilen;//如果从数据区里找到的di不是要的那个就会out of range
            }
            return true;
        }

        /// <summary>
        /// 把设置数据用的di的数据部分修改为6字节 这样方便之后填到发向电表的帧
        /// </summary>
        /// <param name="di"></param>
        /// <param name="didata"></param>
        /// <param name="decimalparam"></param>
        /// <returns></returns>
        private static string ChangeDIDataToHexString(string di, string didata, DecimalParameter decimalparam)
        {
            // The trailing K is removed before BuildDIData sees the value. The value is then
            // turned into bytes and shown as hex with reversed order set to true.
            CheckDisplaySign_K(decimalparam, ref didata);
            string strVauleAddxx = DataFormatProcessor.BytesToHexString(m_LS645Base.BuildDIData(di, didata, decimalparam), true);
            return strVauleAddxx;
        }

        /// <summary>
        /// 设置数据的时候 有的命令会设置为9.999K 默认是不带K的
        /// </summary>
        /// <param name="decimalparam"></param>
        /// <param name="data"></param>
        private static void CheckDisplaySign_K(DecimalParameter decimalparam, ref string data)
        {
            // data must not be null. Length is read before any other check, so an empty string
            // returns unchanged.
            if (data.Length < 1)
                return;
            // The K is stripped only when decimalparam.DisplaySign_K is set. Otherwise a trailing
            // K reaches BuildDIData as written.
            if (!decimalparam.DisplaySign_K)
                return;
            if (data[data.Length - 1] != 'K')
                return;
            // Example: "9.999K" becomes "9.999", and "9.999 K" becomes "9.999" once the Trim
            // removes the space.
            data = data.Substring(0, data.Length - 1);
            data = data.Trim();
        }

        private static bool AddPackageDataToList(List<byte[]> packdatalist, ref List<byte[]> packagebyteslist)
        {
            // An empty input also returns false. Callers tell this apart from overflow by checking
            // their own list's Count.
            if (packdatalist == null || packdatalist.Count < 1)
                return false;
            if (packagebyteslist == null)
                packagebyteslist = new List<byte[]>();
            foreach (byte[] package in packdatalist)
            {
                // Packages past the 62-slot limit are not added and the method returns false, so
                // the caller can stop the build.
                if (!CheckIfOverAddPackage(packagebyteslist.Count, 1))
                    return false;
                // On overflow, the packages added before it stay in packagebyteslist. The caller
                // then abandons the whole build.
                packagebyteslist.Add(package);
            }
            return true;
        }

        private static bool CheckIfOverAddPackage(int curpackcnt,int needAddpackcnt=1)
        {
            // Room remains while the count after adding is at most 62. Example: 61 existing plus 1
            // gives true, while 62 existing gives false.
            if (curpackcnt >= 62 || (curpackcnt + needAddpackcnt) > 62)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 组织发送  历史数据 单元项
        /// <summary>
        /// 处理历史数据
        /// </summary>
        /// <param name="historylist"></param>
        /// <param name="packagebyteslist"></param>
        /// <returns></returns>
        private static bool GetPackageDataFromReadHistoryRecordList(List<HistoryDataParameter> historylist, ref List<byte[]> packagebyteslist)
        {
            // An empty history list returns false, which leaves the history section out of the
            // build.
            if (historylist.Count < 1)
            {
                return false;
            }
            packagebyteslist = new List<byte[]>();
            for (int i = 0; i < historylist.Count; i++)
            {
                HistoryDataParameter curone = historylist[i];

                byte[] curframe = null;
                // An entry whose frame cannot be built, or whose frame is too short to cut, is
                // skipped silently. The method still returns true.
                if (!GetCardDataForHistoryRecord(curone, ref curframe))
                    continue;
                byte[] curpackdata = new byte[0];
                if (!GetIndexPackageDataFromLS645Frame(curframe, ref curpackdata))
                    continue;
                packagebyteslist.Add(curpackdata);
            }
            return true;
        }

        /// <summary>
        /// 读历史数据的发送数据据
        /// </summary>
        /// <param name="param"></param>
        /// <param name="frame"></param>
        /// <returns></returns>
        private static bool GetCardDataForHistoryRecord(HistoryDataParameter param, ref byte[] frame)
        {
            if (param == null)
            {
                return false;
            }

            bool result = false;

            // Hour, daily and event records share one DI-based read frame. Month and recharge
            // frames also carry ControlBytes. Any other DataType gives false and the entry is
            // skipped.
            switch (param.DataType)
            {
                case eHistoryDataType.HourData:
                case eHistoryDataType.DailyData:
                case eHistoryDataType.EventData:
                    result = m_LS645Base.BuildFrame_ReadHistoryRecord_ByDI(param.HistoryReadDI, param.ReadCnt, ref frame);
                    break;
                case eHistoryDataType.MonthDataByMonth:
                case eHistoryDataType.MonthDataByIndex:
                    result = m_LS645Base.BuildFrame_ReadMonthBilling_ByDI(param.HistoryReadDI, param.ReadCnt, param.ControlBytes, ref frame);
                    break;
                case eHistoryDataType.RechargeData:
                    result = m_LS645Base.BuildFrame_ReadRecharge_ByDI(param.HistoryReadDI, param.ReadCnt, param.ControlBytes, ref frame);
                    break;
                default:
                    result = false;
                    break;
            }

            return result;
        }
        #endregion

        #region 组织发送 设置toke单元项
        /// <summary>
        /// 处理Token设置
        /// </summary>
        /// <param name="tokenlist"></param>
        /// <param name="packagebyteslist"></param>
        /// <returns></returns>
        private static bool GetPackageDataFromTokienList(List<string> tokenlist, ref List<byte[]> packagebyteslist)
        {
            if (tokenlist.Count < 1)
            {
                return false;
            }
            packagebyteslist = new List<byte[]>();
            for (int i = 0; i < tokenlist.Count; i++)
            {
                byte[] curframe = null;
                // Each token becomes one set-token frame and then one package. The first failure
                // abandons the whole token list.
                if (!m_LS645Base.BuildFrame_SetToken(tokenlist[i], ref curframe))
                    return false;
                byte[] curpackdata = new byte[0];
                if (!GetIndexPackageDataFromLS645Frame(curframe, ref curpackdata))
                    return false;
                packagebyteslist.Add(curpackdata);
            }
            return true;
        }
        #endregion

        #region 组织发送 设置参数单元项
        /// <summary>
        /// 处理参数设置
        /// </summary>
        /// <param name="packagebyteslist"></param>
        /// <returns></returns>
        private static bool GetPackageDataFromSetParameter(DecimalParameter decparam, eLS645EncryptMode encryptmode, string setParamKey, List<string> setDIList, List<string> setDataList, ref List<byte[]> packagebyteslist)
        {
            List<string> setvaluelist = new List<string>();
            for (int i = 0; i < setDIList.Count; i++)
            {
                // Every DI must be known to DIParameters. One unknown DI cancels the whole
                // set-parameter section.
                DIIndex curddi = DIParameters.GetDIIndexByDI(setDIList[i]);
                if (curddi == null)
                {
                    return false;
                }
                // setDataList is read by the same index. It must therefore have at least as many
                // entries as setDIList.
                string curdivaule = ChangeDIDataToHexString(setDIList[i], setDataList[i], decparam);
                // A DI with a data length must give a non-empty hex value. DIs with a length of 0
                // may carry an empty value.
                if (curddi.DataLength > 0)
                {
                    if (curdivaule == null || curdivaule == "")
                    {
                        return false;
                    }
                }
                setvaluelist.Add(curdivaule);
            }

            Dictionary<string, string> dic_packorigndata = new Dictionary<string, string>();
            //整理每个包长度要少于一定范围 & 获取要分包的数据 & 获取具体请求的数据
            if (!GetSetParameterIndexPackage(setDIList, setvaluelist, ref dic_packorigndata))
            {
                return false;
            }
            //修改为根据请求数据来获取真实的分包数据
            packagebyteslist = new List<byte[]>();
            if (!GetPackageDataFromSTSCardPackageList_SetParameter(encryptmode, setParamKey, dic_packorigndata, decparam, ref packagebyteslist))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取分包数据 以及每个分包长度已经和总的多少个包 给上一个参数数据
        /// </summary>
        /// <param name="dilist"></param>
        /// <param name="hexstringlist"></param>
        /// <param name="dic_packorigndata"></param>
        /// <returns></returns>
        private static bool GetSetParameterIndexPackage(List<string> dilist, List<string> hexstringlist, ref Dictionary<string, string> dic_packorigndata)
        {
            // The two lists must be non-empty and equal in length. Otherwise no grouping happens.
            if (dilist == null || hexstringlist == null || dilist.Count < 1 || hexstringlist.Count < 1 || dilist.Count != hexstringlist.Count)
            {
                return false;
            }
            dic_packorigndata = new Dictionary<string, string>();
            int dilistcnt = dilist.Count;
            string strdi = dilist[0];
            int curDIStart = DataFormatProcessor.HexStringToInt32(strdi, false);//第一个要写的di
            string curdi = String.Empty; string nextdi = String.Empty;
            StringBuilder strb = new StringBuilder(255);//判断可以放的最大字节数
            int curdiAddr = 0; int curdidataLen = 0;
            int nextdiAddr = 0; int nextdidataLen = 0;
            int curDataLength = 0;
            for (int di_i = 0; di_i < dilistcnt; di_i++)
            {
                curdi = dilist[di_i];
                DataFormatProcessor.HexStringToInt32(curdi, ref curdiAddr, false);//转成int
                curdidataLen = m_LS645Base.GetDIDataLength(curdi);
                // A value longer than the DI's length is cut to the first curdidataLen bytes. A
                // shorter value makes Substring throw, so each value must be at least that long.
                if (curdidataLen != hexstringlist[di_i].Length / 2)
                {
                    string curDIData = hexstringlist[di_i].Substring(0, curdidataLen * 2);
                    strb.Append(curDIData);
                }
                else
                {
                    strb.Append(hexstringlist[di_i]);
                }

                // The next DI and its length decide whether the current run can grow. On the last
                // DI, "0000" stands in as the next DI and the run is always closed.
                if (di_i < (dilistcnt - 1))//未到最大时
                {
                    nextdi = dilist[di_i + 1];
                    nextdiAddr = DataFormatProcessor.HexStringToInt32(nextdi, false);
                    nextdidataLen = hexstringlist[di_i + 1].Length / 2;
                    nextdidataLen = m_LS645Base.GetDIDataLength(nextdi);
                }
                else
                {
                    nextdi = "0000";
                    nextdiAddr = 0;
                }

                int curDIDataLen = strb.Length / 2;
                // A run closes when the next DI does not follow on directly, at the last DI, or
                // when adding the next one would reach 255 bytes. Example: DIs 0x100 of length 2,
                // 0x102 of length 4 and 0x200 of length 1 give runs keyed 0x100 with 6 bytes and
                // 0x200 with 1 byte.
                if ((curdiAddr + curdidataLen != nextdiAddr)
                     || (di_i == (dilistcnt - 1))
                     || ((curDIDataLen + nextdidataLen) >= 255))
                {
                    string curData = null;
                    // If the DI just appended has no data length, the run is stored with an empty
                    // value. It is later sent as a no-data frame.
                    if (curdidataLen > 0)
                    {
                        curDataLength = curDIStart + strb.Length / 2 - 1;
                        curData = strb.ToString();
                    }
                    else
                    {
                        curDataLength = curDIStart;
                        curData = "";
                    }

                    // Dictionary.Add throws if two runs start at the same DI, so the same start DI
                    // must not open two runs.
                    dic_packorigndata.Add(strdi, curData);

                    strdi = nextdi;
                    curDIStart = DataFormatProcessor.HexStringToInt32(strdi, false);//第一个要写的di
                    // The builder is cleared so the next run starts empty. strdi already points at
                    // the next run's first DI.
                    strb.Remove(0, strb.Length);
                }
           }
            return true;
        }

        /// <summary>
        /// 把设置参数的命令的构建位置修改为具体获取真实要发的数据
        /// </summary>
        /// <param name="dic_packorigndata"></param>
        /// <param name="packagebyteslist"></param>
        /// <returns></returns>
        private static bool GetPackageDataFromSTSCardPackageList_SetParameter(eLS645EncryptMode encryptmode, string encryptKey, Dictionary<string, string> dic_packorigndata, DecimalParameter DecimalParam, ref List<byte[]> packagebyteslist)
        {
            if (dic_packorigndata == null || dic_packorigndata.Count < 1)
            {
                return false;
            }
            packagebyteslist = new List<byte[]>();

            // One package per run. Any frame that fails to build or cut abandons every
            // set-parameter package.
            foreach (var kv in dic_packorigndata)
            {
                string curdi = kv.Key;
                string curdata = kv.Value;

                byte[] curpackdata = new byte[0];
                if (!GetPackDataFromSTSCardPackage_SetParameter(encryptmode, encryptKey, DecimalParam, curdi, curdata, ref curpackdata))
                {
                    return false;
                }
                packagebyteslist.Add(curpackdata);
            }
            return true;
        }

        /// <summary>
        /// 这里都是非变长的数据 如果要设置变长的数据 考虑是否用其他方法 或是修改这些个方法
        /// </summary>
        /// <param name="di"></param>
        /// <param name="data"></param>
        /// <param name="packagebytes"></param>
        /// <returns></returns>
        private static bool GetPackDataFromSTSCardPackage_SetParameter(eLS645EncryptMode encryptmode, string encryptKey, DecimalParameter DecimalParam, string di, string data, ref byte[] packagebytes)
        {
            byte[] framedata = new byte[0];      
            bool noresult = false;
            // An empty run value selects the no-data frame builder. Otherwise the hex data is
            // sent. Both frames are built with the given encryption mode and key.
            if (string.IsNullOrEmpty(data))
            {
                noresult = m_LS645Base.BuildFrame_DINoDataLen_Encrypt(encryptmode, di, encryptKey, ref framedata);
            }
            else
            {
                noresult = m_LS645Base.BuildFrame_SetHexDataEncrypt(encryptmode, encryptKey, di, data, ref framedata);
            }
            if (!noresult)
            {
                return false;
            }
            // The frame is cut to length byte plus data, like every other package on the card.
            return GetIndexPackageDataFromLS645Frame(framedata, ref packagebytes);
        }
        #endregion

        #region 组织发送 读数据单元项 读数据单元项与读帧结构体无关 这个方法通过D|Q算包数据
        /// <summary>
        /// 获取分包数据 先用这种不常用的方式获取包里的数据 从与读帧相关的函数慢慢再替换 包里数据不考虑命令行
        /// </summary>
        /// <param name="dilist"></param>
        /// <param name="packDIlist"></param>
        /// <param name="packDIDataLenlist"></param>
        /// <returns></returns>
        private static bool GetReadParameterIndexPackage(List<string> dilist, ref List<string> packDIlist, ref List<int> packDIDataLenlist)
        {
            if (dilist == null || dilist.Count < 1)
            {
                return false;
            }
            packDIlist = new List<string>();
            packDIDataLenlist = new List<int>();
            int dilistcnt = dilist.Count;
            string strdi = dilist[0];
            int curDIStart = DataFormatProcessor.HexStringToInt32(strdi, false);//第一个要写的di
            string curdi = String.Empty; string nextdi = String.Empty;
            int curdiAddr = 0; int curdidataLen = 0;
            int nextdiAddr = 0; int nextdidataLen = 0;
            int curDIDataLen = 0;
            // Uses the same run rules as GetSetParameterIndexPackage. Here only each run's first
            // DI and summed byte length are kept.
            for (int di_i = 0; di_i < dilistcnt; di_i++)
            {
                curdi = dilist[di_i];
                DataFormatProcessor.HexStringToInt32(curdi, ref curdiAddr, false);
                curdidataLen = m_LS645Base.GetDIDataLength(curdi);
                // curDIDataLen sums the lengths of the current run. It is reset to 0 each time a
                // run is recorded.
                curDIDataLen = curDIDataLen + curdidataLen;
                //取下一个
                if (di_i < (dilistcnt - 1))
                {
                    nextdi = dilist[di_i + 1];
                    nextdiAddr = DataFormatProcessor.HexStringToInt32(nextdi, false);
                }
                else
                {
                    nextdi = "0000";//占位
                    nextdiAddr = 0;
                }
                nextdidataLen = m_LS645Base.GetDIDataLength(nextdi);
                //条件不满足要分包了 取值分包
                if (curdiAddr + curdidataLen != nextdiAddr
                    || di_i == dilistcnt - 1
                    || curDIDataLen + nextdidataLen >= 255)
                {
                    // Example: DIs 0x100 of length 2, 0x102 of length 4 and 0x200 of length 1 give
                    // start DIs 0x100 and 0x200 with lengths 6 and 1.
                    packDIlist.Add(strdi);
                    packDIDataLenlist.Add(curDIDataLen);
                    curDIDataLen = 0;
                    strdi = nextdi;
                    curDIStart = DataFormatProcessor.HexStringToInt32(strdi, false);//第一个要写的di
          
                }
            }
            return true;
        }

        /// <summary>
        /// 把读数据用的DI列表按读数据格式整理 并解析数据
        /// </summary>
        /// <param name="readDIList"></param>
        /// <param name="packdatalist"></param>
        /// <returns></returns>
        private static bool GetPackageDataFromReadParameter(List<string> readDIList, ref List<byte[]> packdatalist)
        {
            if (readDIList.Count < 1)
            {
                return false;
            }
            packdatalist = new List<byte[]>();
            List<string> packDIlist = new List<string>();
            List<int> packDIDataLenlist = new List<int>();
            // The two output lists must match one to one. Each start DI and its length become one
            // read frame.
            if (!GetReadParameterIndexPackage(readDIList, ref packDIlist, ref packDIDataLenlist)
                || packDIlist.Count != packDIDataLenlist.Count)
            {
                return false;
            }
            for (int packList_i = 0; packList_i < packDIlist.Count; packList_i++)
            {
                string strdi = packDIlist[packList_i];
                int datalen = packDIDataLenlist[packList_i];
                byte[] curframe = null;
                // One read frame covers a whole run of DIs by its start DI and total length. The
                // meter side and ParseDIForList unpack the run again.
                if (!m_LS645Base.BuildFrame_ReadData(strdi, datalen, ref curframe))
                    return false;

                byte[] curpackdata = new byte[0];
                if (!GetIndexPackageDataFromLS645Frame(curframe, ref curpackdata))
                    return false;
                packdatalist.Add(curpackdata);
            }
            return true;
        }
        #endregion

        #region 组织发送 写密钥数据单元项
        /// <summary>
        /// 写参数密钥的发送数据
        /// </summary>
        /// <param name="encrykey"></param>
        /// <param name="packagebytes"></param>
        /// <returns></returns>
        private static bool GetPackageDataForSetParameterKey(eLS645EncryptMode encryptmode, string encrykey, string setParamKey, ref byte[] packagebytes)
        {

            byte[] curframe = new byte[0];
            // The old key encrykey and the new key setParamKey go into one change-key frame. The 1
            // is passed through to the builder unchanged.
            if (!m_LS645Base.BuildFrame_ChangeMeterKey(encrykey, setParamKey, encryptmode, 1, ref curframe))
                return false;

            return GetIndexPackageDataFromLS645Frame(curframe, ref packagebytes);
        }
        #endregion

        #region 解析返回读取数据的数据库部分 不与控制码绑定

        /// <summary>
        /// 解析返回的表写卡文件 得到分包的数据
        /// </summary>
        /// <param name="decparam"></param>
        /// <param name="setParamKey"></param>
        /// <param name="filefrom_indexdata"></param>
        /// <param name="filefrom_carddata"></param>
        /// <param name="packagelist"></param>
        /// <returns></returns>
        private static bool ParseCardData_FileFromData(DecimalParameter decparam, string setParamKey, byte[] filefrom_indexdata, byte[] filefrom_carddata, ref List<STSCardFileFromData_OneMeterData> packagelist)
        {
            byte[] paramkeybytes = DataFormatProcessor.HexStringToBytes(setParamKey, false);
            List<byte[]> filefromdatalist = new List<byte[]>();
            //处理下标文件
            STSCardFileFromData_IndexPackage curindexdata = null;
            // The index file must parse first. It gives the data-area length and each meter's
            // offset, length and package count.
            if (!ReadPackagesData_FileFromIndexData(filefrom_indexdata, ref curindexdata))
                return false;
            //处理数据区文件
            return ReadPackagesData_FileFromAreaData(decparam, setParamKey, curindexdata, filefrom_carddata, ref packagelist);
        }

        /// <summary>
        /// 由filefrom下标数据结构体和数据区文件 得到每个电表的数据对象列表 
        /// </summary>
        /// <param name="decparam"></param>
        /// <param name="setParamKey"></param>
        /// <param name="indexdata"></param>
        /// <param name="filefrom_carddata"></param>
        /// <param name="meterdatalist"></param>
        /// <returns></returns>
        private static bool ReadPackagesData_FileFromAreaData(DecimalParameter decparam, string setParamKey, STSCardFileFromData_IndexPackage indexdata, byte[] filefrom_carddata, ref List<STSCardFileFromData_OneMeterData> meterdatalist)
        {
            // The data area must fit inside the data file, and at least one meter entry must
            // exist. Otherwise nothing is read.
            if (indexdata == null || filefrom_carddata == null || indexdata.MeterIndexList == null || indexdata.MeterIndexList.Count < 1 || indexdata.DataAreaLength < 0 || indexdata.DataAreaLength > filefrom_carddata.Length)
            {
                return false;
            }
            meterdatalist = new List<STSCardFileFromData_OneMeterData>();
            byte[] areadatabytes = new byte[indexdata.DataAreaLength];
            Array.Copy(filefrom_carddata, 0, areadatabytes, 0, areadatabytes.Length);
            foreach (STSCardFileFromData_OneMeterDataBase curmeter in indexdata.MeterIndexList)
            {
                // Meters with no bytes or no packages are skipped. So are meters whose slice runs
                // past the area. Example: offset 10 and length 20 in a 25-byte area fails because
                // 10 > 25 - 20.
                if (curmeter.Length < 1 || curmeter.PackageCount < 1 || curmeter.ByteIndex < 0 || curmeter.ByteIndex > areadatabytes.Length - curmeter.Length)
                {
                    continue;
                }
                byte[] curmeterdatabytes = new byte[curmeter.Length];
                Array.Copy(areadatabytes, curmeter.ByteIndex, curmeterdatabytes, 0, curmeter.Length);
                STSCardFileFromData_OneMeterData curmeterdata = new STSCardFileFromData_OneMeterData();
                curmeterdata.Copy(curmeter);
                curmeterdata.Data = curmeterdatabytes;
                // A meter is kept only when at least one package boundary can be found in its
                // bytes. Packages that then fail ParsePackage are dropped from its list.
                if (GetMeterPackagesDataListFromAreaData(decparam, setParamKey, curmeter.PackageCount, curmeterdatabytes, ref curmeterdata.MeterPackDatalist))
                {
                    meterdatalist.Add(curmeterdata);
                }
            }
            // A file with no usable meter counts as a failure, even though the index parsed.
            if (meterdatalist.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读包数据 得到电表读到的值
        /// </summary>
        /// <param name="decparam"></param>
        /// <param name="setParamKey"></param>
        /// <param name="packcount"></param>
        /// <param name="areadata"></param>
        /// <param name="packlist"></param>
        /// <returns></returns>
        private static bool GetMeterPackagesDataListFromAreaData(DecimalParameter decparam, string setParamKey, int packcount, byte[] areadata, ref List<STSCardPackage> packlist)
        {
            // The meter slice must be non-empty and must claim at least one package.
            if (areadata == null || areadata.Length < 1 || packcount < 1)
            {
                return false;
            }
            List<byte[]> packbyteslist = null;
            if (!GetMeterPackagesBytesDataListFromAreaData(packcount, areadata, ref packbyteslist))
            {
                return false;
            }
            byte[] paramkeybytes = DataFormatProcessor.HexStringToBytes(setParamKey, false);
            packlist = new List<STSCardPackage>();
            for (int i = 0; i < packbyteslist.Count; i++)
            {
                STSCardPackage package = new STSCardPackage();
                // Packages from the meter are parsed with isgetreaddata false. Outgoing plain read
                // packages therefore give no DI list here.
                if (ParsePackage(packbyteslist[i], paramkeybytes, decparam, ref package, false))
                {
                    packlist.Add(package);
                }
            }
            return true;
        }

        /// <summary>
        /// 读取属于一个包的数据 读取后格式应该对应ParsePackage的要求 保留长度信息
        /// </summary>
        /// <param name="packcount"></param>
        /// <param name="areadata"></param>
        /// <param name="packbyteslist"></param>
        /// <returns></returns>
        private static bool GetMeterPackagesBytesDataListFromAreaData(int packcount, byte[] areadata, ref List<byte[]> packbyteslist)
        {
            packbyteslist = new List<byte[]>();
            int byteIndex = 0;
            for (int packcnt = 0; packcnt < packcount; packcnt++)
            {
                // Each package starts with its own length byte L and takes L + 1 bytes, keeping
                // the length byte that ParsePackage needs.
                int curPackageLen = areadata[byteIndex];
                // Example: in 10 bytes with a first byte of 4, bytes 0..4 form one package. If
                // byte 5 is 4, bytes 5..9 form the next. If byte 5 is 5, it would need byte 10, so
                // the split stops.
                if (byteIndex + curPackageLen >= areadata.Length)
                {
                    break;
                }
                byte[] curPackarea = new byte[curPackageLen + 1];
                Array.Copy(areadata, byteIndex, curPackarea, 0, curPackarea.Length);
                packbyteslist.Add(curPackarea);
                byteIndex += curPackarea.Length;
                if (byteIndex >= areadata.Length)
                {
                    break;
                }
            }
            // Fewer packages than packcount is accepted. Only finding none at all fails.
            if (packbyteslist.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解析返回的下标文件
        /// </summary>
        /// <param name="filefrom_indexdata"></param>
        /// <param name="indexdata"></param>
        /// <returns></returns>
        private static bool ReadPackagesData_FileFromIndexData(byte[] filefrom_indexdata, ref STSCardFileFromData_IndexPackage indexdata)
        {
            // 26 bytes are the least accepted: a 10-byte header plus one 16-byte meter entry.
            if (filefrom_indexdata == null || filefrom_indexdata.Length < 26)
            {
                return false;
            }
            byte[] validindexdata = new byte[10];
            Array.Copy(filefrom_indexdata, 0, validindexdata, 0, validindexdata.Length);
            // Byte 8 must equal the byte sum of header bytes 0..7. Byte 9 of the header is not
            // read here.
            if (CommonCompute.CalculateBytesSum(validindexdata, 0, validindexdata.Length - 2) != validindexdata[validindexdata.Length - 2])
            {
                return false;
            }
            indexdata = new STSCardFileFromData_IndexPackage();
            byte[] curbytes = new byte[2];
            Array.Copy(validindexdata, 0, curbytes, 0, curbytes.Length);
            // Bytes 0 and 1 give the index length, read with byte-order flag true. Values under 24
            // reject the file.
            int curvalue = DataFormatProcessor.BytesToInt16(curbytes, true);
            if (curvalue < 24)
            {
                return false;
            }
            indexdata.IndexLength = curvalue;
            byte[] curbytes4 = new byte[4];
            Array.Copy(validindexdata, 2, curbytes4, 0, curbytes4.Length);
            // Bytes 2..5 give the data-area length and bytes 6..7 the meter count. Both are read
            // with the same byte order as the index length.
            indexdata.DataAreaLength = DataFormatProcessor.BytesToInt32(curbytes4, true);
            byte[] curbytes2 = new byte[2];
            Array.Copy(validindexdata, 6, curbytes2, 0, curbytes2.Length);
            indexdata.MeterIndexCount = DataFormatProcessor.BytesToInt16(curbytes2, true);
            // Everything after the header goes to the entry loop. It is read in 16-byte steps, one
            // per meter.
            byte[] validindexdata2 = new byte[filefrom_indexdata.Length - 10];
            Array.Copy(filefrom_indexdata, 10, validindexdata2, 0, validindexdata2.Length);
            //循坏处理下标列表
            return ReadPackagesIndexData_FileFromIndexData(validindexdata2, ref indexdata);
        }

        /// <summary>
        /// 解析下表文件中每个电表的下标列表
        /// </summary>
        /// <param name="validindexdata"></param>
        /// <param name="indexdata"></param>
        /// <returns></returns>
        private static bool ReadPackagesIndexData_FileFromIndexData(byte[] validindexdata, ref STSCardFileFromData_IndexPackage indexdata)
        {
            if (validindexdata == null || indexdata == null || validindexdata.Length < 16)
                return false;
            int totallen = 0;
            List<STSCardFileFromData_OneMeterDataBase> meterdatabaselist = new List<STSCardFileFromData_OneMeterDataBase>();
            // Entries are read one per meter in MeterIndexCount. Too few bytes for any entry fails
            // the whole index.
            for (int metercnt = 0; metercnt < indexdata.MeterIndexCount; metercnt++)
            {
                int index = metercnt * 16;
                if (index + 16 > validindexdata.Length)
                {
                    return false;
                }
                byte[] onemeterindexdata = new byte[16];
                Array.Copy(validindexdata, index, onemeterindexdata, 0, onemeterindexdata.Length);
                STSCardFileFromData_OneMeterDataBase onemeter = ReadOneMeterIndexPackage(onemeterindexdata);
                // Entries failing their checksum are dropped, and their length is not added to
                // totallen.
                if (onemeter != null)
                {
                    totallen += onemeter.Length;
                    meterdatabaselist.Add(onemeter);
                }
            }
            indexdata.MeterIndexList = meterdatabaselist;
            // The lengths of the kept meters must add up exactly to DataAreaLength. A dropped or
            // extra entry therefore fails the index.
            if (totallen != indexdata.DataAreaLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解析每个电表的下标数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static STSCardFileFromData_OneMeterDataBase ReadOneMeterIndexPackage(byte[] data)
        {
            if (data == null || data.Length != 16)
                return null;
            STSCardFileFromData_OneMeterDataBase curmeter = new STSCardFileFromData_OneMeterDataBase();
            // Byte 15 must equal the byte sum of bytes 0..14. A mismatch returns null, which the
            // caller skips.
            if (CommonCompute.CalculateBytesSum(data, 0, data.Length - 1) != data[data.Length - 1])
            {
                return null;
            }
            byte[] curbytes = new byte[4];
            Array.Copy(data, 0, curbytes, 0, curbytes.Length);
            // Layout: bytes 0..3 meter ID, 4..7 client ID, 8..11 offset into the data area, 12..13
            // length, 14 package count. The IDs are stored as decimal strings of the integers.
            int curvalue = DataFormatProcessor.BytesToInt32(curbytes, true);
            curmeter.MeterID = curvalue.ToString();
            byte[] curbytes2 = new byte[4];
            Array.Copy(data, 4, curbytes2, 0, curbytes2.Length);
            curvalue = DataFormatProcessor.BytesToInt32(curbytes2, true);
            curmeter.ClientID = curvalue.ToString();
            byte[] curbytes3 = new byte[4];
            Array.Copy(data, 8, curbytes3, 0, curbytes3.Length);
            curmeter.ByteIndex = DataFormatProcessor.BytesToInt32(curbytes3, true);
            byte[] curbytes4 = new byte[2];
            Array.Copy(data, 12, curbytes4, 0, curbytes4.Length);
            curmeter.Length = DataFormatProcessor.BytesToInt16(curbytes4, true);
            curmeter.PackageCount = data[14];
            return curmeter;
        }

        /// <summary>
        /// 解析工具向硬件卡写分包数据
        /// </summary>
        /// <param name="decparam"></param>
        /// <param name="setParamKey"></param>
        /// <param name="fileto_carddata"></param>
        /// <param name="packagelist"></param>
        /// <returns></returns>
        private static bool ParseCardData_FileToData(DecimalParameter decparam, string setParamKey, byte[] fileto_carddata, ref List<STSCardPackage> packagelist, bool isgetreaddata = false)
        {
            byte[] paramkeybytes = DataFormatProcessor.HexStringToBytes(setParamKey, false);
            List<byte[]> filetodatalist = new List<byte[]>();
            //处理数据区文件
            if (!ReadPackagesData_FileToData(fileto_carddata, ref filetodatalist))
                return false;
            packagelist = new List<STSCardPackage>();
            // Packages that fail ParsePackage are dropped. The method still returns true even if
            // none survive.
            for (int i = 0; i < filetodatalist.Count; i++)
            {
                STSCardPackage package = new STSCardPackage();
                if (ParsePackage(filetodatalist[i], paramkeybytes, decparam, ref package, isgetreaddata))
                {
                    packagelist.Add(package);
                }
            }
            return true;
        }

        /// <summary>
        /// 工具向硬件卡写的结构分为index[64字节]数据区
        /// </summary>
        /// <param name="databytes"></param>
        /// <param name="packagedatalist"></param>
        /// <returns></returns>
        private static bool ReadPackagesData_FileToData(byte[] databytes, ref List<byte[]> packagedatalist)
        {
            // The file must be longer than the 64-byte index. It is split by the count, the
            // lengths and the checksum that PackageIndexInfoToBytes wrote.
            if (databytes == null || databytes.Length <= 64)
            {
                return false;
            }
            List<int> packagelens = new List<int>();
            byte[] indexbyte = new byte[64];
            Array.Copy(databytes, 0, indexbyte, 0, indexbyte.Length);
            int packcnt = indexbyte[0];
            // A count of 0 is a valid empty card. packagedatalist is left as the caller passed it.
            if (packcnt < 1)
            {
                return true;
            }
            if (packcnt > 62)
            {
                return false;
            }
            // The checksum sits right after the last length byte. With at most 62 packages it is
            // never beyond byte 63.
            if (CommonCompute.CalculateBytesSum(indexbyte, 0, packcnt + 1) != indexbyte[packcnt + 1])
            {
                return false;
            }
            for (int j = 0; j < packcnt; j++)
            {
                packagelens.Add(indexbyte[1 + j]);
            }
            byte[] leftbytes = new byte[databytes.Length - indexbyte.Length];
            Array.Copy(databytes, indexbyte.Length, leftbytes, 0, leftbytes.Length);
            packagedatalist = new List<byte[]>();
            byte[] curbytes = null;
            int index = 0;
            foreach (int len in packagelens)
            {
                // A package running past the end of the file fails the whole file. Bytes left over
                // after the last package are ignored.
                if (index + len > leftbytes.Length)
                {
                    return false;
                }
                curbytes = new byte[len];
                Array.Copy(leftbytes, index, curbytes, 0, len);
                index += len;
                packagedatalist.Add(curbytes);
            }
            return true;
        }

        #endregion

        #region 解析返回数据一个包的格式 与电表要发出的命令有相应考虑

        /// <summary>
        ///  解析一个数据单元
        /// </summary>
        /// <param name="packagebytes"></param>
        /// <param name="package"></param>
        /// <returns></returns>
        public static bool ParsePackage(byte[] packagebytes, byte[] encryptKey, DecimalParameter DecimalParam, ref STSCardPackage package, bool isgetreaddata = false)
        {
            package = new STSCardPackage();

            if (packagebytes == null || packagebytes.Length < 1)
            {
                return false;
            }

            // Layout: length byte, transmit control byte, data control byte, content, then a
            // 2-byte CRC. The length byte counts everything after itself.
            int packlen = packagebytes[0];

            if (packlen < 4 || packlen != packagebytes.Length - 1)
            {
                //包长度只有一个字节
                return false;
            }
            package.TransmitControl.Parse(packagebytes[1]);
            package.DataControl.Parse(packagebytes[2]);
            // Example: 12 bytes with a length of 11 give 7 content bytes, taken from offsets 3..9,
            // and a CRC at offsets 10..11.
            byte[] conpack = new byte[packlen - 4];
            Array.Copy(packagebytes, 3, conpack, 0, conpack.Length);
            byte[] crcbytes = new byte[2];
            Array.Copy(packagebytes, packlen + 1 - 2, crcbytes, 0, crcbytes.Length);
            //解析命令
            switch (package.DataControl.OperateMode)
            {
                // Operate modes other than read, write and set-token match no case. They return
                // true with only the two control codes filled in.
                case eLS645OperateMode.Read:
                    if (!ParsePackageData_Read( package.TransmitControl, package.DataControl, DecimalParam, conpack, crcbytes, ref package,isgetreaddata))
                        return false;
                    break; 
                case eLS645OperateMode.Write:
                    if (!ParsePackageData_Write(package.TransmitControl, encryptKey, conpack, crcbytes, DecimalParam, ref package))
                        return false;
                    break;
                case eLS645OperateMode.SetToken:
                    if (!ParsePackageData_Token(package.TransmitControl, conpack, crcbytes, DecimalParam, ref package))
                        return false;
                    break;
            }

            return true;
        }

        private static bool ParsePackageData_Token(LS645TransmitControlCode transmitCtrl, byte[] conpackData, byte[] CRC, DecimalParameter DecimalParam, ref STSCardPackage package)
        {
            string errorcode = String.Empty;
            string billdata = String.Empty;
            string tokenstr = String.Empty;
            // The transmit control's response flag decides whether the content is a meter reply or
            // an outgoing command.
            if (transmitCtrl.IsResponse)//解析回复
            {
                if (!ParsePackageData_Respond_SetTokenResult(conpackData, CRC, DecimalParam, ref errorcode, ref billdata))
                    return false;
            }
            else//解析发送
            {
                if (!ParsePackageData_Send_SetTokenResult(conpackData, CRC, ref tokenstr))
                    return false;
            }
            package.BillingDataInToken = billdata;
            package.TokenList = new List<string>();
            package.TokenList.Add(tokenstr);
            package.ErrorCode = errorcode;
            return true;
        }

        /// <summary>
        /// 解析设置Token的主站发送
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="CRC"></param>
        /// <param name="tokenstr"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Send_SetTokenResult(byte[] conpackData, byte[] CRC, ref string tokenstr)
        {
            if (conpackData == null || conpackData.Length < 16)
            {
                return false;
            }
            // The CRC is taken over all content bytes. The token is the 10 bytes from offset 6,
            // read as hex with reversed order set to false.
            if (!CommonCompute.BytesEqual(CalculteCRC(conpackData, 0, conpackData.Length), CRC))
            {
                return false;
            }
            tokenstr = DataFormatProcessor.BytesToHexString(conpackData, 6, 10, false);
            return true;
        }

        /// <summary>
        /// 解析设置Token的电表返回
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="CRC"></param>
        /// <param name="decparam"></param>
        /// <param name="errorcode"></param>
        /// <param name="billingdata"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Respond_SetTokenResult(byte[] conpackData, byte[] CRC, DecimalParameter decparam, ref string errorcode, ref string billingdata)
        {
            errorcode = String.Empty;
            billingdata = String.Empty;
            if (conpackData == null || conpackData.Length < 6)
                return false;
            // Byte 1 holds the result code. A code other than Correct returns true with that code
            // and an empty billing value.
            eTokenErrorCode curcode = GetTokenErrorCode(conpackData[1]);
            errorcode = curcode.ToString();
            if (curcode != eTokenErrorCode.Correct)
            {
                return true;
            }
            // For a correct reply, the 4-byte value at offset 2 is turned into a number using
            // decparam and stored as text.
            billingdata = m_LS645Base.ParseItem_4BytesToDouble(conpackData, 2, decparam, true).ToString();
            return true;
        }

        /// <summary>
        /// 获取Token的错误信息
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private static eTokenErrorCode GetTokenErrorCode(byte code)
        {
            // Any byte outside the listed cases maps to Invalid. The starting value is overwritten
            // in every branch.
            eTokenErrorCode errorcode = eTokenErrorCode.CRCError;
            switch (code)
            { 
                case 0x01:errorcode = eTokenErrorCode.Correct;break;
                case 0x04: errorcode = eTokenErrorCode.CRCError; break;
                case 0x7f: errorcode = eTokenErrorCode.UnSupportTypeError; break;
                case 0x14: errorcode = eTokenErrorCode.PurchaseTypeError; break;
                case 0x10: errorcode = eTokenErrorCode.OverPurchaseLimit; break; 
                case 0x07: errorcode = eTokenErrorCode.RePuchaseToken; break;
                case 0x06: errorcode = eTokenErrorCode.TIDOverdue; break;
                case 0x05: errorcode = eTokenErrorCode.ManufacturerCodeError; break;
                case 0x15: errorcode = eTokenErrorCode.UnSupportIndexType; break;
                case 0x16: errorcode = eTokenErrorCode.TotalPuchaseLessthan0; break;
                case 0x17: errorcode = eTokenErrorCode.TotalRemainLessthan0; break;
                case 0x11: errorcode = eTokenErrorCode.PasswordTypeError; break;
                case 0x13: errorcode = eTokenErrorCode.DataRangeError; break;
                default: errorcode = eTokenErrorCode.Invalid; break;
            }
            return errorcode;
        }


        /// <summary>
        /// 处理写的数据
        /// </summary>
        /// <param name="transmitCtrl"></param>
        /// <param name="conpackData"></param>
        /// <param name="CRC"></param>
        /// <param name="DecimalParam"></param>
        /// <param name="package"></param>
        private static bool ParsePackageData_Write(LS645TransmitControlCode transmitCtrl, byte[] encryptKey, byte[] conpackData, byte[] CRC, DecimalParameter DecimalParam, ref STSCardPackage package)
        {
            List<string> curDIlist = new List<string>();
            List<string> curDIVauleList = new List<string>();
            List<byte[]> curDIPackData = new List<byte[]>();
            string errorcode = String.Empty;

            // A meter reply to a write gives only an OK or Error code and empty DI lists.
            if (transmitCtrl.IsResponse)//解析回复
            {
                if (!ParsePackageData_Respond_SetParameter(conpackData, CRC, ref errorcode))
                    return false;
            }
            else//解析发送
            {
                // Frames sent in one of these two modes are decrypted with the key bytes first.
                // Frames in other modes are read directly in the read-reply layout.
                if (transmitCtrl.EncryptMode == eLS645EncryptMode.MelvoroSetParam || transmitCtrl.EncryptMode == eLS645EncryptMode.SolidResetMeterKey) //用密钥加密的帧数据格式
                {
                    if (!ParsePackageData_Send_SetParameter(conpackData, CRC, encryptKey, DecimalParam, ref curDIlist, ref curDIVauleList, ref curDIPackData))
                        return false;
                }
                else
                {
                    if (!ParsePackageData_Respond_ReadParameter(conpackData, CRC, DecimalParam, ref curDIlist, ref curDIVauleList, ref curDIPackData))
                        return false;
                }
            }

            package.DIList = curDIlist;
            package.DataList = curDIVauleList;
            package.PackDataInfo = curDIPackData;
            package.ErrorCode = errorcode;
            return true;
        }

        /// <summary>
        /// 解析主站发送的包
        /// </summary>
        /// <param name="packData"></param>
        /// <param name="CRC"></param>
        /// <param name="dncrypekey"></param>
        /// <param name="DecimalParam"></param>
        /// <param name="DIList"></param>
        /// <param name="DIVauleList"></param>
        /// <param name="DIPackData"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Send_SetParameter(byte[] packData, byte[] CRC, byte[] dncrypekey, DecimalParameter DecimalParam, ref List<string> DIList, ref List<string> DIVauleList, ref List<byte[]> DIPackData)
        {
            DIList = new List<string>();
            DIVauleList = new List<string>();
            DIPackData = new List<byte[]>();
            //设置参数要解密

            byte[] curPackDatas = new byte[0];
            // The key bytes come from setParamKey through HexStringToBytes in the callers. A
            // failed decrypt returns false and leaves all three lists empty.
            if (!STAProcessor.Decrypt(dncrypekey, packData, ref curPackDatas))
            {
                return false;
            }
             // The original CRC goes with the decrypted content.
             // ParsePackageData_Respond_ReadParameter compares it against a CRC of the decrypted
             // bytes.
             return ParsePackageData_Respond_ReadParameter(curPackDatas, CRC, DecimalParam, ref DIList, ref DIVauleList, ref DIPackData);
        }

        /// <summary>
        /// 解析电表回复设置参数的包
        /// </summary>
        /// <param name="packData"></param>
        /// <param name="CRC"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Respond_SetParameter(byte[] packData, byte[] CRC, ref string errorcode)
        {
            if (packData == null || packData.Length < 1)
            {
                return false;
            }
            if (!CommonCompute.BytesEqual(CalculteCRC(packData, 0, packData.Length), CRC))
            {
                return false;
            }
            // Only the first content byte is read. 0 gives "OK" and any other value gives "Error".
            int result = packData[0];
            if (result.ToString("X2") == "00")
            {
                errorcode = "OK";
            }
            else
            {
                errorcode = "Error";
            }
            return true;
        }

        /// <summary>
        /// 解析主站和回复读数据的帧
        /// </summary>
        /// <param name="transmitCtrl"></param>
        /// <param name="dataCtrl"></param>
        /// <param name="DecimalParam"></param>
        /// <param name="conpackData"></param>
        /// <param name="CRC"></param>
        /// <param name="package"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Read(LS645TransmitControlCode transmitCtrl, LS645DataControlCode dataCtrl, DecimalParameter DecimalParam, byte[] conpackData, byte[] CRC, ref STSCardPackage package,bool isgetreaddata=false)
        {
            bool isReadevent = false;
            List<string> curDIlist = new List<string>();
            List<string> curDIVauleList = new List<string>();
            List<byte[]> curDIPackData = new List<byte[]>();
            //读电表状态相关的
            MeterState curstate = null;
            bool result = false;
            string errorcode = String.Empty;
            //读记录数据相关的
            CheckIsReadEventRecord(conpackData, ref isReadevent);
            HistoryDataParameter hisdata=null;
            string str67DI=string.Empty;
            string strDatall = string.Empty;
            if (!transmitCtrl.IsResponse)//作为发送命令的 解析下行报文
            {
                // Outgoing frames are tried as history requests first. Only when that fails and
                // isgetreaddata is set are they read as plain DI read requests.
                result = ParsePackageData_Send_HistoryData(conpackData, true, ref hisdata, DecimalParam);//判断是不是历史记录如果不是继续判断普通读数据的主站报文
                // When the history parse fails and isgetreaddata is false, the package is still
                // returned as true with empty DI lists.
                if (!result)
                {
                    if (isgetreaddata)
                    {
                        result = ParsePackageData_Send_ReadParameter(conpackData, CRC, ref curDIlist);
                        if (!result)
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                // A reply with the error flag in the data control code is read as a single result
                // byte, giving OK or Error.
                if (dataCtrl.HasError)//解析回复写数据的结果
                {
                    result = ParsePackageData_Respond_SetParameter(conpackData, CRC, ref errorcode);
                    if (!result)
                        return false;
                }
                else//解析回复 包括普通读数据 也包括历史数据
                {
                    // ParsePackageData_Send_HistoryData assigns a new hisdata for any content of 6
                    // bytes or more, and its branches fill fields before failing.
                    // HistoryRecordData can therefore be non-null even when the package is an
                    // ordinary read.
                    result = ParsePackageData_Send_HistoryData(conpackData, false, ref hisdata, DecimalParam);
                    if (!result)
                    {
                        if (!isReadevent)
                        {
                            result = ParsePackageData_Respond_ReadParameter(conpackData, CRC, DecimalParam, ref curDIlist, ref curDIVauleList, ref curDIPackData);
                        }
                        else
                        {
                            // Fills the meter state, the DI found in the content and the 60 data
                            // bytes as one hex string.
                            result = ParsePackageData_Respond_ReadEventRecord(conpackData, CRC, DecimalParam, ref curstate, ref str67DI, ref strDatall);
                            if (!string.IsNullOrEmpty(str67DI))
                            {
                                if (str67DI == "10001A00")
                                {
                                    // The meter state is spread over the DIs walked from 10001A00
                                    // to 10001A36, with the values in a fixed order.
                                    result = ParsePackageData_Respond_ReadEventRecord_GetBelveVioDIList(curstate, ref curDIlist, ref curDIVauleList);
                                }
                                else
                                {
                                    curDIlist.Add(str67DI);
                                    curDIVauleList.Add(strDatall);
                                }
                            }
                            if (result)
                            {
                                if (curDIVauleList.Count >= 1)
                                    result = true;
                            }
                        }
                        if (!result)
                            return false;
                    }
                }
            }
            package.DIList = curDIlist;
            package.DataList = curDIVauleList;
            package.PackDataInfo = curDIPackData;
            package.ErrorCode = errorcode;
            package.MState = curstate;
            package.HistoryRecordData = hisdata;
            return true;
        }

        /// <summary>
        /// 解析电表状态返回内容 返回为具体属性 对应配置的要读的DI列表
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dilist"></param>
        /// <param name="datalist"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Respond_ReadEventRecord_GetBelveVioDIList(MeterState data, ref List<string> dilist, ref List<string> datalist)
        {
            if (data == null)
            {
                return false;
            }
            if (dilist == null)
            {
                dilist = new List<string>();
            }
            if (datalist == null)
            {
                datalist = new List<string>();
            }
            // The DI list is appended to with duplicates skipped. The 15 values below are added in
            // their own fixed order.
            GetReadDIList_StartDIToEndDI("10001A00", "10001A36", true, ref dilist);
            //依次添加到值列表里
            datalist.Add(data.MeterCurrentState.ToString("D2"));
            datalist.Add(data.LastValveErrorDate[0].ToString("yyMMddHHmmss"));
            datalist.Add(data.LastValveErrorDate[1].ToString("yyMMddHHmmss"));
            datalist.Add(data.LastValveErrorDate[2].ToString("yyMMddHHmmss"));
            datalist.Add(data.LastValveErrorDate[3].ToString("yyMMddHHmmss")); 
            datalist.Add(data.MeterEventLogs[0].CurrentCount.ToString("D2"));
            datalist.Add(data.MeterEventLogs[0].OccurDate.ToString("yyMMddHHmmss"));
            datalist.Add(data.MeterEventLogs[1].CurrentCount.ToString("D2"));
            datalist.Add(data.MeterEventLogs[1].OccurDate.ToString("yyMMddHHmmss"));
            datalist.Add(data.MeterEventLogs[2].CurrentCount.ToString("D2"));
            datalist.Add(data.MeterEventLogs[2].OccurDate.ToString("yyMMddHHmmss"));
            datalist.Add(data.MeterEventLogs[3].CurrentCount.ToString("D2"));
            datalist.Add(data.MeterEventLogs[3].OccurDate.ToString("yyMMddHHmmss"));
            datalist.Add(data.MeterEventLogs[4].CurrentCount.ToString("D2"));
            datalist.Add(data.MeterEventLogs[4].OccurDate.ToString("yyMMddHHmmss"));
            return true;
        }
        
        /// <summary>
        /// 解析主站的电表状态读返回  
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="CRC"></param>
        /// <param name="eventdata"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Respond_ReadEventRecord(byte[] conpackData, byte[] CRC, DecimalParameter DecimalParam, ref MeterState eventdata, ref string DI, ref string Data)
        {
            // 66 bytes are the least accepted: one count byte, four DI bytes, one length byte and
            // 60 data bytes.
            if (conpackData == null || conpackData.Length < 66)
            {
                return false;
            }
            if (!CommonCompute.BytesEqual(CalculteCRC(conpackData, 0, conpackData.Length), CRC))
            {
                return false;
            }
            // The DI is taken from bytes 1..4, and the 60 bytes from offset 6 are kept as hex as
            // well as decoded into MeterState.
            DI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            byte[] curbytes = new byte[60];
            Array.Copy(conpackData, 6, curbytes, 0, curbytes.Length);
            Data = DataFormatProcessor.BytesToHexString(curbytes, true);
            if (!m_LS645Base.ParseData_ReadEvent(curbytes, ref eventdata))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解析从表返回读到的值
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="CRC"></param>
        /// <param name="DecimalParam"></param>
        /// <param name="DIList"></param>
        /// <param name="DIVauleList"></param>
        /// <param name="DIPackData"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Respond_ReadParameter(byte[] conpackData, byte[] CRC, DecimalParameter DecimalParam, ref List<string> DIList, ref List<string> DIVauleList, ref List<byte[]> DIPackData)
        {
            DIList = new List<string>();
            DIVauleList = new List<string>();
            DIPackData = new List<byte[]>();
            //注意读数据没有加密
            if (conpackData == null || conpackData.Length < 5)
            {
                return false;
            }
            byte[] curbytes = CalculteCRC(conpackData, 0, conpackData.Length);
            if (!CommonCompute.BytesEqual(curbytes, CRC))
            {
                return false;
            }

            byte[] curPackDatas = new byte[conpackData.Length + CRC.Length];
            Array.Copy(conpackData, 0, curPackDatas, 0, conpackData.Length);
            Array.Copy(CRC, 0, curPackDatas, conpackData.Length, CRC.Length);

            //判断还有没有数据 有数据就再数据块里找读地址的数据
            byte returnctrl = conpackData[4];
            // Byte 4 is the byte ParsePackageData_Send_HistoryData switches on. Content with one
            // of these values there is refused as an ordinary read.
            switch (returnctrl)
            {
                case 0x04: return false;
                case 0x34: return false; 
                case 0x35: return false;
                case 0x06: return false;
            }
            List<string> dilist = new List<string>();
            List<int> dilenlist = new List<int>();
            List<byte[]> divaluelist = new List<byte[]>();
            //先把这一帧的di取出来
            if (!ParseDIsInOnePack_Respond_ReadParameter(conpackData, ref dilist, ref dilenlist, ref divaluelist))
            {
                return false;
            }
            if (divaluelist.Count < 1)
                return false;
            for (int curdis = 0; curdis < dilist.Count; curdis++)//遍历外层读DI
            {
                string di = dilist[curdis];
                int dilen = dilenlist[curdis];
                // Every DI in the block must be known to DIParameters. An unknown one fails the
                // whole package.
                DIIndex curdidata = DIParameters.GetDIIndexByDI(di);
                if (curdidata == null)
                {
                    return false;
                }
                // DIs with no data length are listed with an empty value.
                if (curdidata.DataLength == 0)  //长度为0的只取DI
                {
                    DIList.Add(di);
                    DIVauleList.Add("");
                }
                //获取当前数据项的di和长度
                int curdi = 0, curdilen = 0;
                DataFormatProcessor.HexStringToInt32(di, ref curdi, false);
                curdilen = m_LS645Base.GetDIDataLength(di);
                byte[] curValuebytes = divaluelist[curdis];
                // In the first branch the value slice is wrapped as a one-DI block and parsed.
                // Otherwise it is treated as a run and walked DI by DI through ParseDIDataForList.
                if (curdi + curdilen == dilen)
                {
                    //生成读帧
                    byte[] curdibytes = DataFormatProcessor.HexStringToBytes(di, false);
                    byte[] databytes = new byte[6 + curdilen + 2];
                    databytes[0] = 1;
                    Array.Copy(curdibytes, 0, databytes, 1, 4);
                    databytes[5] = (byte)curdilen;
                    Array.Copy(curValuebytes, 0, databytes, 6, curValuebytes.Length);
                    curbytes = CalculteCRC(databytes, 0, databytes.Length - 2);
                    Array.Copy(curbytes, 0, databytes, databytes.Length - 2, curbytes.Length);
                    DIPackData.Add(databytes);
                    //解析读数据
                    ParseData_LS645Data(databytes, DecimalParam, ref DIList, ref DIVauleList);
                }
                else
                {
                    if (!ParseDIDataForList(di, dilen, curValuebytes, DecimalParam, ref DIList, ref DIVauleList, ref DIPackData))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 得到按读数据格式列出的读数据帧里的DI和长度
        /// </summary>
        /// <param name="packdata"></param>
        /// <param name="dilist"></param>
        /// <param name="dilenlist"></param>
        /// <param name="divaluelist"></param>
        /// <returns></returns>
        private static bool ParseDIsInOnePack_Respond_ReadParameter(byte[] packdata, ref List<string> dilist, ref List<int> dilenlist, ref List<byte[]> divaluelist)
        {
            dilist = new List<string>();
            dilenlist = new List<int>();
            divaluelist = new List<byte[]>();
            // The first byte gives the entry count for both the DI table and the value slices.
            int packcnt = packdata[0];//数量在第一个字节
            if (!ParseDIsInOnePack_Send_ReadParameter(packdata, ref dilist, ref dilenlist))
                return false;
            if (dilist.Count < 1)
                return false;
            //取完DI 取值
            int index = 5 * packcnt + 1;
            if (packcnt > 1)
            {
                index = 5 * packcnt + 1;
            }
            for (int i = 0; i < packcnt; i++)
            {
                int curlen = dilenlist[i];
                // Each value slice must fit in the content. Slices are taken in table order, with
                // lengths taken from the table.
                if (index + curlen > packdata.Length)
                {
                    return false;
                }
                byte[] curbytes = new byte[curlen];
                Array.Copy(packdata, index, curbytes, 0, curlen);
                divaluelist.Add(curbytes);
                index += curlen;
            }
            return true;
        }

        /// <summary>
        /// 获得按读数据格式包含的DI和长度
        /// </summary>
        /// <param name="packdata"></param>
        /// <param name="dilist"></param>
        /// <param name="dilenlist"></param>
        /// <returns></returns>
        private static bool ParseDIsInOnePack_Send_ReadParameter(byte[] packdata, ref List<string> dilist, ref List<int> dilenlist)
        {
            dilist = new List<string>();
            dilenlist = new List<int>();
            if (packdata == null || packdata.Length < 1)
                return false;
            int packcnt = packdata[0];
            // Each entry is 5 bytes from offset 1: four DI bytes read as hex with reversed order
            // set to false, then one length byte. Example: with 2 entries, they sit at bytes 1..5
            // and 6..10.
            for (int i = 0; i < packcnt; i++)
            {
                int index = 1 + i * 5;
                // A table running past the content fails, and entries read so far stay in the
                // lists.
                if (index + 5 > packdata.Length)
                {
                    return false;
                }
                string str = DataFormatProcessor.BytesToHexString(packdata, index, 4, false);
                int curlen = packdata[4 + index];
                dilist.Add(str);
                dilenlist.Add(curlen);
            }
            return true;
        }


        /// <summary>
        /// 解析主站的非密钥加密帧的读数据帧
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="CRC"></param>
        /// <param name="DIList"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Send_ReadParameter( byte[] conpackData, byte[] CRC, ref  List<string> DIList)
        {
            DIList = new List<string>();
            // The CRC is taken over the whole content, as for every other package type.
            if (!CommonCompute.BytesEqual(CalculteCRC(conpackData, 0, conpackData.Length), CRC))
            {
                return false;
            }
            //判断还有没有数据 有数据就再数据块里找读地址的数据
            List<string> dilist = new List<string>();
            List<int> dilenlist = new List<int>();
            if (!ParseDIsInOnePack_Send_ReadParameter(conpackData, ref dilist, ref dilenlist))
                return false;
            if (dilist.Count < 1)
                return false;
            byte returnctrl = conpackData[4];
            switch (returnctrl)
            {
                case 0x04: return false;
                case 0x34: return false; 
                case 0x35: return false;
                case 0x06: return false;
            }
            for (int curdis = 0; curdis < dilist.Count; curdis++)
            {
                string di = dilist[curdis];
                int dilen = dilenlist[curdis];
                int curdi = 0, curdilen = 0;
                DataFormatProcessor.HexStringToInt32(di, ref curdi, false);
                curdilen = m_LS645Base.GetDIDataLength(di);
                // In the first branch the DI is listed as it stands. Otherwise ParseDIForList
                // expands it over dilen bytes into the run of DIs it covers.
                if (curdi + curdilen == dilen)
                {
                    DIList.Add(di);
                }
                else
                {
                    if (!ParseDIForList(di, dilen, ref DIList))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 解析读历史数据的项
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="issenddata"></param>
        /// <param name="hisdata"></param>
        /// <param name="decparam"></param>
        /// <returns></returns>
        private static bool ParsePackageData_Send_HistoryData(byte[] conpackData, bool issenddata, ref HistoryDataParameter hisdata, DecimalParameter decparam = null)
        {
            if (conpackData == null || conpackData.Length < 6)
            {
                return false;
            }
            hisdata = new HistoryDataParameter();
            // Byte 4 chooses the record type. For value 0x06, byte 3 further selects
            // month-by-index, month-by-month or recharge.
            byte curctrl = conpackData[4];
            if (curctrl == 4)//是一小时记录
            {
               return ParsePackageData_HistoryData_HourRecord(conpackData, issenddata, ref hisdata, decparam);
            }
            else if (curctrl == 0x34)//是日结算
            {
                return ParsePackageData_HistoryData_DailyRecord(conpackData, issenddata, ref hisdata, decparam);
            }
            else if (curctrl == 5 || curctrl == (byte)0x25)//是电表事件记录
            {
                return ParsePackageData_HistoryData_EventRecord(conpackData, issenddata, ref hisdata, decparam);
            }
            else if (curctrl == 0x06)
            {
                if (conpackData[3] == 0x09)//月结算数据
                {
                    return ParsePackageData_HistoryData_MonthRecord_ByIndex(conpackData, issenddata, ref hisdata, decparam);
                }
                else if (conpackData[3] == 0x08)//月结算数据
                {
                    return ParsePackageData_HistoryData_MonthRecord_ByMonth(conpackData, issenddata, ref hisdata, decparam);
                }
                else if (conpackData[3] == 0x0A)//充值记录
                {
                    return ParsePackageData_HistoryData_RechargeRecord(conpackData, issenddata, ref hisdata, decparam);
                }
            }
            // Any other combination returns false. Callers then try the ordinary read parsers.
            return false;
        }

        /// <summary>
        /// 读一小时历史数据的帧
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="issenddata"></param>
        /// <param name="hisdata"></param>
        /// <param name="decparam"></param>
        /// <returns></returns>
        private static bool ParsePackageData_HistoryData_HourRecord(byte[] conpackData, bool issenddata, ref HistoryDataParameter hisdata, DecimalParameter decparam = null)
        {
            if (conpackData == null)
            {
                return false;
            }
            if (hisdata == null)
                hisdata = new HistoryDataParameter();
            hisdata.DataType = eHistoryDataType.HourData;
            //控制DI
            hisdata.HistoryReadDI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            // The DI hex is split into fixed-position pairs. Chars 2..3 give the year after "20",
            // chars 4..5 the month and chars 6..7 the day. Convert.ToInt32 throws if a pair is not
            // decimal.
            int controlyear = System.Convert.ToInt32("20" + hisdata.HistoryReadDI.Substring(2, 2));
            int controlmonth = System.Convert.ToInt32(hisdata.HistoryReadDI.Substring(4, 2));
            int controlday = System.Convert.ToInt32(hisdata.HistoryReadDI.Substring(6, 2));
            hisdata.ReadDateTime = DataFormatProcessor.GetDateTime(controlyear, controlmonth, controlday, 0, 0, 0);
            // Byte 5 is the record count. Outgoing requests stop here, with only the request
            // fields filled in.
            hisdata.ReadCnt = conpackData[5];
            if (issenddata)
            {
                return true;
            }
            // A reply must report at least one record before m_LS645Base decodes the billing
            // values.
            if (hisdata.ReadCnt < 1)
            {
                return false;
            }

            List<string> shownvaluelist = new List<string>();
            if (!m_LS645Base.ParseData_ReadBilling_Hour(conpackData, ref hisdata.HistoryReadDI, ref shownvaluelist, ref hisdata.BillingDataDoubleList, null))
            {
                return false;
            }
            // The shown values are joined with ";" into ReadBackData.
            hisdata.ReadBackData = DataFormatProcessor.ListToString(shownvaluelist, ";");
            return true;
        }

        /// <summary>
        ///  读日结算数据的帧
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="issenddata"></param>
        /// <param name="hisdata"></param>
        /// <param name="decparam"></param>
        /// <returns></returns>
        private static bool ParsePackageData_HistoryData_DailyRecord(byte[] conpackData, bool issenddata, ref HistoryDataParameter hisdata, DecimalParameter decparam = null)
        {
            if (conpackData == null)
            {
                return false;
            }
            if (hisdata == null)
                hisdata = new HistoryDataParameter();
            hisdata.DataType = eHistoryDataType.DailyData;
            //控制DI
            hisdata.HistoryReadDI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            // The start index is byte 1, the first DI byte.
            hisdata.ReadStartIndex = conpackData[1];
            hisdata.ReadCnt = conpackData[5];
            if (issenddata)
            {
                return true;
            }
            if (hisdata.ReadCnt < 1)
            {
                return false;
            }

            List<string> shownvaluelist = new List<string>();
            if (!m_LS645Base.ParseData_ReadBilling_Daily(conpackData,  ref hisdata.ReadStartIndex, ref shownvaluelist,  ref hisdata.BillingDataDoubleList, null))
            {
                return false;
            }
            hisdata.ReadBackData = DataFormatProcessor.ListToString(shownvaluelist, ";");
            return true;
        }

        /// <summary>
        /// 读事件记录的帧
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="issenddata"></param>
        /// <param name="hisdata"></param>
        /// <param name="decparam"></param>
        /// <returns></returns>
        private static bool ParsePackageData_HistoryData_EventRecord(byte[] conpackData, bool issenddata, ref HistoryDataParameter hisdata, DecimalParameter decparam = null)
        { 
            if (conpackData == null)
            {
                return false;
            }
            if (hisdata == null)
                hisdata = new HistoryDataParameter();
            hisdata.DataType = eHistoryDataType.EventData;
            //控制DI
            hisdata.HistoryReadDI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            hisdata.ReadStartIndex = conpackData[1]; 
            // Byte 3 is cast straight to eMeterEventType as the requested event code.
            hisdata.ReadEventCode = (eMeterEventType)conpackData[3];
            hisdata.ReadCnt = conpackData[5];
            if (issenddata)
            {
                return true;
            }
            if (hisdata.ReadCnt < 1)
            {
                return false;
            }
            if (!m_LS645Base.ParseData_ReadEventRecord(conpackData, decparam, ref hisdata.EventRecordList, ref hisdata.EventRecordShownDataList))
            {
                return false;
            }
            // The event values shown are joined with ";", like the hour and daily records.
            hisdata.ReadBackData = DataFormatProcessor.ListToString(hisdata.EventRecordShownDataList, ";");
            return true;
        }

        /// <summary>
        /// 读当月月结算数据
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="issenddata"></param>
        /// <param name="hisdata"></param>
        /// <param name="decparam"></param>
        /// <returns></returns>
        private static bool ParsePackageData_HistoryData_MonthRecord_ByMonth(byte[] conpackData, bool issenddata, ref HistoryDataParameter hisdata, DecimalParameter decparam = null)
        {
            // At least 8 bytes are needed, because the two control bytes sit at offsets 6 and 7.
            if (conpackData == null || conpackData.Length < 8)
            { 
                return false;
            }
            if (hisdata == null)
                hisdata = new HistoryDataParameter();
            hisdata.DataType = eHistoryDataType.MonthDataByMonth;
            //控制DI
            hisdata.HistoryReadDI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            // Here the year comes from DI chars 4..5 and the month from chars 6..7. The day is
            // fixed at 1.
            int controlyear = System.Convert.ToInt32("20" + hisdata.HistoryReadDI.Substring(4, 2));
            int controlmonth = System.Convert.ToInt32(hisdata.HistoryReadDI.Substring(6, 2));
            hisdata.ReadDateTime = DataFormatProcessor.GetDateTime(controlyear, controlmonth, 1, 0, 0, 0);
            hisdata.ReadCnt = conpackData[5];
            //注意要判断读指定数据范围 这时候数据标志配置全1
            hisdata.ControlBytes = new byte[2];
            hisdata.ControlBytes[0] = conpackData[6];
            hisdata.ControlBytes[1] = conpackData[7];
            // The control bytes are turned into the list of month-record types requested. This
            // also happens for outgoing requests.
            m_LS645Base.GeteMonthDataReadTypeListFromControl(hisdata.ControlBytes, ref hisdata.ReadMonthRecordTypeList);
            if (issenddata)
            {
                return true;
            }
            if (hisdata.ReadCnt < 1)
            {
                return false;
            }
            if (!m_LS645Base.ParseData_ReadMonthRecord_ByMonth(conpackData, ref hisdata.HistoryReadDI, ref hisdata.MonthRecordData))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 按序号读月结算数据
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="issenddata"></param>
        /// <param name="hisdata"></param>
        /// <param name="decparam"></param>
        /// <returns></returns>
        private static bool ParsePackageData_HistoryData_MonthRecord_ByIndex(byte[] conpackData, bool issenddata, ref HistoryDataParameter hisdata, DecimalParameter decparam = null)
        {
            if (conpackData == null || conpackData.Length < 8)
            {
                return false;
            }
            if (hisdata == null)
                hisdata = new HistoryDataParameter();
            hisdata.DataType = eHistoryDataType.MonthDataByIndex;
            //控制DI
            hisdata.HistoryReadDI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            // The start index is byte 1, and the control bytes are at offsets 6 and 7, as in the
            // month-by-month case.
            hisdata.ReadStartIndex = conpackData[1];
            hisdata.ReadCnt = conpackData[5];
            hisdata.ControlBytes = new byte[2];
            hisdata.ControlBytes[0] = conpackData[6];
            hisdata.ControlBytes[1] = conpackData[7];
            m_LS645Base.GeteMonthDataReadTypeListFromControl(hisdata.ControlBytes, ref hisdata.ReadMonthRecordTypeList);
            if (issenddata)
            {
                return true;
            }
            if (hisdata.ReadCnt < 1)
            {
                return false;
            }

            if (!m_LS645Base.ParseData_ReadMonthRecord_ByIndex(conpackData,  ref hisdata.ReadStartIndex, ref hisdata.MonthRecordData))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读充值记录的帧
        /// </summary>
        /// <param name="conpackData"></param>
        /// <param name="issenddata"></param>
        /// <param name="hisdata"></param>
        /// <param name="decparam"></param>
        /// <returns></returns>
        private static bool ParsePackageData_HistoryData_RechargeRecord(byte[] conpackData, bool issenddata, ref HistoryDataParameter hisdata, DecimalParameter decparam = null)
        {
            // At least 7 bytes are needed, since only one control byte, at offset 6, is read.
            if (conpackData == null || conpackData.Length < 7)
            {
                return false;
            }
            if (hisdata == null)
                hisdata = new HistoryDataParameter();
            hisdata.DataType = eHistoryDataType.RechargeData;
            //控制DI
            hisdata.HistoryReadDI = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false);
            hisdata.ReadStartIndex = conpackData[1];
            hisdata.ReadCnt = conpackData[5];
            hisdata.ControlBytes = new byte[2];
            // The second control byte is not filled and stays 0, as created.
            hisdata.ControlBytes[0] = conpackData[6]; 

            // The recharge types requested are derived from the control bytes before send and
            // reply paths split.
            m_LS645Base.GeteRechargeDataReadTypeListFromControl(hisdata.ControlBytes, ref hisdata.ReadRechargeTypeList);

            if (issenddata)
            {
                return true;
            }

            if (hisdata.ReadCnt < 1)
            {
                return false;
            }

            // Replies with at least one record are decoded into RechargeRecordData, starting from
            // ReadStartIndex.
            if (!m_LS645Base.ParseData_ReadRecharge(conpackData, ref hisdata.ReadStartIndex, ref hisdata.RechargeRecordData))
            {
                return false;
            }
            return true;
        }

        #endregion
        /// <summary>
        /// 读取数据的规约
        /// </summary>
        public static Melvoro645ProtocolBase m_LS645Base = Melvoro645ProtocolBase.GetInstance();
    }

}
