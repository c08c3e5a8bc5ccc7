/*
 * Builds and reads the byte images of a meter card that carry parameter writes and read requests
 * to meters, and the meters' replies back. On the build side, DI/value pairs are sorted and
 * grouped into runs of consecutive DIs. Each run is wrapped in a small frame, and the frames are
 * laid out behind a 64-byte index header that holds package lengths and a checksum. On the read
 * side, that header is split back into frames, while a separate index block and data area carry
 * per-meter reply packages. Each frame is routed by its data control byte to read or write
 * parsing, which checks a CRC16, decrypts encrypted set frames with a key derived from the meter
 * number, and expands multi-DI values into DI and value strings. The two UserCard methods at the
 * top connect these paths to the shared BridaNo parameter structures.
 */
using System.Collections.Generic;

using System;

using System.Text;

using BridaNo;

namespace Templates.Tellador
{
    public class TelladorDLL
    {
        /// <summary>
        /// Decodes a user card into the structures passed by reference. It derives the key from the
        /// meter number, parses the written area and, when both read-back arrays are given, the
        /// read-back area, then maps the DI values onto the ref arguments. It returns false when
        /// the written area is null, yields no valid package, or its set data cannot be mapped.
        /// </summary>
        public static bool ReadCardData_UserCard(uint meterid, Byte[] fileto_carddata, Byte[] filefrom_indexdata, Byte[] filefrom_carddata, ref BridaNo.ClientID clientID, ref BridaNo.MeterID meterID, ref BridaNo.PriceSched priceSch, ref BridaNo.Deductions deduction, ref BridaNo.OffTimes offTimes, ref BridaNo.ThisCreditInfo thisCredit, ref double overDraftCredit, ref BridaNo.ReadingsQty meterqty, ref BridaNo.CreditBalance curcreditbalance, ref BridaNo.MeterState mstate)
        {
            if (fileto_carddata == null)
            {
                return false;
            }
            string        encryptK = "";
            // The meter number is zero-padded to 12 digits before the key is derived, so 1234
            // becomes "000000001234". GetCardData_UserCard uses the same derivation.
            encryptK = BridaNo.ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(meterid.ToString("D12"));
            List<STSCardPackage> sourcefiletodatalist       = null;
            List<STSCardFileFromData_OneMeterData> sourcefilefromdatalist      = null;
            // Passing onlyread = false makes ReadCardData fail when no written package parses.
            // Passing isgetreaddata = false means outgoing read-request frames contribute no DI
            // list.
            if (!ReadCardData(new DecimalParameter(eCalculateMode.ByCurrency, 0.01, 0.1, 0.1, false), encryptK, fileto_carddata, filefrom_indexdata, filefrom_carddata, ref sourcefiletodatalist, ref sourcefilefromdatalist, false, false))
            {
                return false;
            }
            return  GetCardReadBackData_UserCard(sourcefiletodatalist, sourcefilefromdatalist, ref clientID, ref meterID, ref priceSch, ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit, ref meterqty, ref curcreditbalance, ref mstate);
        }

        /// <summary>
        /// Turns the values picked by the set flags into a card image in carddata. The transform
        /// returns DI/value pairs to write and, through readlist, DIs to read back. The pairs are
        /// sorted by DI and both lists are packed by BuildCardData_forReadDataAndSetData with the
        /// LaisonSetParam mode.
        /// </summary>
        public static bool GetCardData_UserCard(uint meterid, bool setActivityType, BridaNo.ClientID clientID, bool is20block_clientID, bool setMeterID, BridaNo.MeterID meterID, bool is20block_meterID, bool setPriceSched, BridaNo.PriceSched priceSch, bool setDeductions, BridaNo.Deductions deduction, bool setOffTimes, BridaNo.OffTimes offTimes, bool setThisCreditInfo, BridaNo.ThisCreditInfo thisCredit, bool setOverDraftCredit, double overDraftCredit, ref Byte[] carddata)
        {
            List<string>            readlist         = new List<string>();
            List<string>            setDIList        = new List<string>();
            List<string>            setDataList      = new List<string>();
            // readlist is passed by ref so the transform can return read DIs alongside the
            // dictionary of values to set.
            Dictionary<string, string> dic_setdata_para = ParamDITransform_Tellador.GetSetMeterDIData_UserCard_OnePriceScheme(setActivityType, clientID, is20block_clientID, setMeterID, meterID, is20block_meterID, setPriceSched, priceSch, setDeductions, deduction, setOffTimes, offTimes, setThisCreditInfo, thisCredit, setOverDraftCredit, overDraftCredit, ref readlist);
            // With nothing to set, this returns true and leaves carddata as it was. Any read DIs
            // collected in readlist are then not written either.
            if (dic_setdata_para == null || dic_setdata_para.Count < 1)
            {
                return true;
            }
            // Sorting into ascending numeric DI order lets GetSetParameterIndexPackage merge
            // neighbouring DIs into one frame.
            GetCardMakeData_SetMeterData(dic_setdata_para, ref setDIList, ref setDataList);
            // LaisonSetParam selects transmit control byte 0x40 in BuildFrameData_Set.
            eLS645EncryptMode administratorlayerencryptionmode      = eLS645EncryptMode.LaisonSetParam;
            string             setParamEncryptKey_admin = "";
            setParamEncryptKey_admin = BridaNo.ParameterKeyProcessor.BuildSetParamKeyByRootKeyString(meterid.ToString("D12"));
            // If carddata is null or empty, a buffer of exactly 64 bytes plus the package bytes is
            // allocated. Otherwise the existing buffer is written from offset 0 and must be at
            // least that large.
            return BuildCardData_forReadDataAndSetData(new DecimalParameter(eCalculateMode.ByCurrency, 0.01, 0.1, 0.1, false), setParamEncryptKey_admin, readlist, setDIList, setDataList, ref carddata, administratorlayerencryptionmode);
        }

        /// <summary>
        /// Layout of the result: a 64-byte index header, then set packages first and read packages
        /// after. If the set group fails to pack, false is returned. If the read group fails to
        /// pack, it is dropped without an error.
        /// </summary>
        public static bool BuildCardData_forReadDataAndSetData(BridaNo.DecimalParameter decparam, string encryptKey, List<string> readlist, List<string> setDIList, List<string> setDataList, ref Byte[] cardbytes, eLS645EncryptMode encryptmode = eLS645EncryptMode.None)
        {
            //如果有写表参数，加载写表参数包
            List<byte[]> listpackdata_setparamdata       = new List<byte[]>();
            // Holds the read-request frames, kept apart from the set frames so each group can be
            // added in its fixed order.
            List<byte[]> listpackdata_readparamdata      = new List<byte[]>();
            // This list collects every frame, set frames first; its order becomes the order of
            // lengths in the header and of frames in the data area.
            List<byte[]> packagebytes_alldata           = new List<byte[]>();
            // Any failure while converting, grouping or framing the set values aborts the whole
            // card.
            if (setDIList != null && setDIList.Count > 0)
            {
                if (!GetPackageDataFromSetParameter(decparam, encryptmode, encryptKey, setDIList, setDataList, ref listpackdata_setparamdata))
                {
                    return false;
                }
                // AddPackageDataToList stops silently once 62 frames are in the list, so set
                // frames can crowd out read frames.
                AddPackageDataToList(listpackdata_setparamdata, ref packagebytes_alldata);
            }
            //加载读参数包
            listpackdata_readparamdata = new List<byte[]>();
            if (readlist != null && readlist.Count > 0)
            {
                // Read frames get only the room left under the 62-frame cap after the set frames
                // are added.
                if (GetPackageDataFromReadParameter(readlist, ref listpackdata_readparamdata))
                {
                    AddPackageDataToList(listpackdata_readparamdata, ref packagebytes_alldata);
                }
            }
            //形成文件来值数据区，索引区数据不在生成，故只生成数据区之前写入文件
            return    SetDataAreaIntoCardBytes(packagebytes_alldata, ref cardbytes);
        }

        /// <summary>
        /// Converts each set value into the hex encoding of its DI and groups consecutive DIs into
        /// runs keyed by the first DI. Each run then becomes one framed package. It returns false
        /// on the first unknown DI, missing encoding, grouping failure or framing failure.
        /// </summary>
        private static bool GetPackageDataFromSetParameter(BridaNo.DecimalParameter decparam, eLS645EncryptMode encryptmode, string setParamKey, List<string> setDIList, List<string> setDataList, ref List<byte[]> packagebyteslist)
        {
            //**************  升级为按变送器DI格式转化数据值 *****************************
            List<string> dilist_changed         = new List<string>();
            List<string> datalist_changed       = new List<string>();
            int          cnt_changed           = setDIList.Count;
            for (int i = 0; i < cnt_changed; i++)
            {
                // Every DI must be known to DIParameters; one unknown DI fails the whole set
                // group.
                DIIndex diindex = DIParameters.GetDIIndexByDI(setDIList[i]);
                if (diindex == null)
                {
                    return false;
                }
                string data_changed_tohexstr = "";
                dilist_changed.Add(setDIList[i]);
                // setDataList is read at the same index as setDIList, so it needs at least as many
                // entries.
                data_changed_tohexstr = ChangeDIDataToHexString(setDIList[i], setDataList[i], decparam);
                // A DI whose table length is zero carries no value, so an empty encoding is
                // accepted only for such DIs.
                if (diindex.DataLength > 0)
                {
                    if (data_changed_tohexstr == null || data_changed_tohexstr == "")
                    {
                        return false;
                    }
                }
                datalist_changed.Add(data_changed_tohexstr);
            }
            Dictionary<string, string> dic_packorigndata_changed    = new Dictionary<string, string>();
            if (!GetSetParameterIndexPackage(dilist_changed, datalist_changed, ref dic_packorigndata_changed))
            {
                return false;
            }
            packagebyteslist = new List<byte[]>();
            if (!GetPackageDataFromSTSCardPackageList_SetParameter(encryptmode, setParamKey, dic_packorigndata_changed, decparam, ref packagebyteslist))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Merges DIs into runs whose values are contiguous. A DI joins the current run when its
        /// numeric value equals the previous DI's value plus that DI's data length. The result maps
        /// each run's first DI to the concatenated hex of its values. For example, DI 0x100 with
        /// length 4 followed by DI 0x104 with length 2 gives one entry, key 0x100, with 12 hex
        /// characters. It returns false for null or empty lists or lists of different lengths.
        /// </summary>
        private static bool GetSetParameterIndexPackage(List<string> dilist, List<string> hexstringlist, ref Dictionary<string, string> dic_packorigndata)
        {
            if (dilist == null || hexstringlist == null || dilist.Count < 1 || hexstringlist.Count < 1
                || dilist.Count != hexstringlist.Count)
            {
                return false;
            }
            dic_packorigndata = new Dictionary<string, string>();
            int            cnt                    = dilist.Count;
            string         firstdi                  = dilist[0];
            // firstdi is the start of the current run and becomes its dictionary key.
            int            firstdi_index          = (int)DataFormatProcessor.HexStringToInt32(firstdi, false);
            string         firstdi_currinput_data   = string.Empty;
            string         nextdi                    = string.Empty;
            StringBuilder origndata_builder       = new StringBuilder(255);
            int            dif_temp               = 0;
            int            length                = 0;
            int            nextdi_index           = 0;
            int            nextdi_origndata_len   = 0;
            int            next_length           = 0;
            for (int i = 0; i < cnt; i++)
            {
                string curdi  = dilist[i];
                DataFormatProcessor.HexStringToInt32(curdi, ref dif_temp, false);
                length = ParamDITransform_Tellador.GetDIDataLength(curdi);
                // If the hex value is longer than the DI's table length, only the first length
                // bytes are kept. A shorter value makes Substring throw.
                if (length != hexstringlist[i].Length / 2)
                {
                    string strtemlen = hexstringlist[i].Substring(0, length * 2);
                    origndata_builder.Append(strtemlen);
                }
                else
                {
                    origndata_builder.Append(hexstringlist[i]);
                }
                // The lookahead DI decides whether the run continues. After the last DI, the
                // sentinel "0000" with index 0 takes its place, and the run is closed by the i ==
                // cnt - 1 test anyway.
                if (i < cnt - 1)
                {
                    nextdi             = dilist[i + 1];
                    nextdi_index       = (int)DataFormatProcessor.HexStringToInt32(nextdi, false);
                    nextdi_origndata_len = hexstringlist[i + 1].Length / 2;
                    next_length       = ParamDITransform_Tellador.GetDIDataLength(nextdi);
                }
                else
                {
                    nextdi         = "0000";
                    nextdi_index = 0;
                }
                int origndata_len   = origndata_builder.Length / 2;
                // A run is closed when the next DI is not contiguous, when the list ends, or when
                // adding the next DI would bring the run to 255 bytes or more. For example, 250
                // bytes followed by a 6-byte DI closes the run at 250.
                if (dif_temp + length != nextdi_index
                    || i == cnt - 1
                    || origndata_len + next_length >= 255)
                {
                    string orignstr = "";
                    // When the DI that closes a run has zero table length, the run is stored with
                    // an empty value.
                    if (length > 0)
                    {
                        firstdi_currinput_data = (firstdi_index + origndata_builder.Length / 2 - 1).ToString("X8");
                        orignstr          = origndata_builder.ToString();
                    }
                    else
                    {
                        firstdi_currinput_data = firstdi_index.ToString("X8");
                        orignstr          = "";
                    }
                    // Dictionary.Add throws if two runs start with the same DI, for example when a
                    // DI appears twice in the input.
                    dic_packorigndata.Add(firstdi, orignstr);
                    // The next run starts at the lookahead DI. After the last DI this is the
                    // sentinel, which is never stored.
                    firstdi           = nextdi;
                    firstdi_index     = (int)DataFormatProcessor.HexStringToInt32(firstdi, false);
                    // The builder is emptied so the next run's byte count starts again from zero.
                    origndata_builder.Remove(0, origndata_builder.Length);
                }
            }
            return true;
        }

        /// <summary>
        /// Strips a trailing K unit when configured. The value is then encoded for its DI by the
        /// protocol singleton and rendered as a hex string.
        /// </summary>
        private static string ChangeDIDataToHexString(string di, string didata, BridaNo.DecimalParameter decimalparam)
        {
            CheckDisplaySign_K(decimalparam, ref didata);
            return DataFormatProcessor.BytesToHexString(Laison645ProtocolBase.GetInstance().BuildDIData(di, didata,
                                                                       decimalparam), true);
        }

        /// <summary>
        /// Removes a trailing 'K' and surrounding spaces only when DisplaySign_K is set. For
        /// example, "12.5 K" becomes "12.5", while "12.5" and empty strings stay unchanged.
        /// </summary>
        private static void CheckDisplaySign_K(BridaNo.DecimalParameter decimalparam, ref string data)
        {
            if (data.Length < 1)
            {
                return;
            }
            if (!decimalparam.DisplaySign_K)
            {
                return;
            }
            if (data[data.Length - 1] != 'K')
            {
                return;
            }
            data = data.Substring(0, data.Length - 1);
            data = data.Trim();
        }

        /// <summary>
        /// Builds one set frame per run, in the dictionary's enumeration order. The first frame
        /// that fails to build aborts the list, and an empty dictionary returns false.
        /// </summary>
        private static bool GetPackageDataFromSTSCardPackageList_SetParameter(eLS645EncryptMode encryptmode, string encryptKey, Dictionary<string, string> dic_packorigndata, BridaNo.DecimalParameter DecimalParam, ref List<byte[]> packagebyteslist)
        {
            if (dic_packorigndata == null || dic_packorigndata.Count < 1)
            {
                return false;
            }
            packagebyteslist = new List<byte[]>();
            foreach (string key_inner in dic_packorigndata.Keys)
            {
                byte[] packdata = new byte[0];
                if (!GetPackDataFromSTSCardPackage_SetParameter(encryptmode, encryptKey, key_inner, dic_packorigndata[key_inner], ref packdata))
                {
                    return false;
                }
                packagebyteslist.Add(packdata);
            }
            return true;
        }

        private static bool GetPackDataFromSTSCardPackage_SetParameter(eLS645EncryptMode encryptmode, string encryptKey, string di, string data, ref Byte[] packagebytes)
        {
            return BuildFrameData_Set(encryptmode, encryptKey, di, data, ref packagebytes);
        }

        /// <summary>
        /// Groups the read DIs into contiguous runs and builds one read-request frame per run. Each
        /// frame carries the run's first DI and its total length. It returns false for an empty
        /// list or for any frame that fails.
        /// </summary>
        private static bool GetPackageDataFromReadParameter(List<string> readDIList, ref List<byte[]> packdatalist)
        {
            //将读取参数转化成byte文件数据
            if (readDIList.Count < 1)
            {
                return false;
            }
            packdatalist = new List<byte[]>();
            List<string> packDIlist    = new List<string>();
            List<int>   packDIDataLenlist = new List<int>();
            // The two result lists are filled in step, so unequal counts mean the grouping is
            // inconsistent.
            if (!GetReadParameterIndexPackage(readDIList, ref packDIlist, ref packDIDataLenlist) || packDIlist.Count != packDIDataLenlist.Count)
            {
                return false;
            }
            for(int i=0;i<packDIlist.Count;i++)
            {
                string onepackdi    = packDIlist[i];
                int    onepacklen   = packDIDataLenlist[i];
                Byte[] byte_readdata = new Byte[0];
                if (!BuildFrameData_Read(onepackdi, onepacklen, ref byte_readdata))
                {
                    return false;
                }
                packdatalist.Add(byte_readdata);
            }
            return true;
        }

        /// <summary>
        /// Groups read DIs like GetSetParameterIndexPackage but records only the lengths. For
        /// example, DI A of length 4 followed by A+4 of length 2 gives one entry (A, 6), and a
        /// following DI other than A+6 starts a new entry.
        /// </summary>
        private static bool GetReadParameterIndexPackage(List<string> dilist, ref List<string> packDIlist, ref List<int> packDIDataLenlist)
        {
            if (dilist == null || dilist.Count < 1)
            {
                return false;
            }
            packDIlist = new List<string>();
            packDIDataLenlist = new List<int>();
            int     cnt           = dilist.Count;
            string  firstdi        = dilist[0];
            int     firstdi_index  = (int)DataFormatProcessor.HexStringToInt32(firstdi, false);
            string  nextdi         = string.Empty;
            int     dif_temp       = 0;
            int     nextdi_index   = 0;
            int     tempdilen      = 0;
            int     nextdi_origndata_len = 0;
            int     readdilen      = 0;
            for (int i = 0; i < cnt; i++)
            {
                string curdi = dilist[i];
                DataFormatProcessor.HexStringToInt32(curdi, ref dif_temp, false);
                tempdilen = ParamDITransform_Tellador.GetDIDataLength(curdi);
                // readdilen accumulates the current run's total length and is reset to zero when
                // the run is recorded.
                readdilen += tempdilen;
                if (i < cnt - 1)
                {
                    nextdi = dilist[i + 1];
                    nextdi_index = (int)DataFormatProcessor.HexStringToInt32(nextdi, false);
                }
                else
                {
                    nextdi = "0000";
                    nextdi_index = 0;
                }
                // For the last DI, the sentinel "0000" is looked up as well, but the i == cnt - 1
                // test already closes the run.
                nextdi_origndata_len = ParamDITransform_Tellador.GetDIDataLength(nextdi);
                // 先暂最大数据区为255
                if (dif_temp + tempdilen != nextdi_index
                    || i == cnt - 1
                    || readdilen + nextdi_origndata_len >= 255)
                {
                    packDIlist.Add(firstdi);
                    packDIDataLenlist.Add(readdilen);
                    readdilen = 0;
                    // The next run starts at the lookahead DI.
                    firstdi = nextdi;
                    DataFormatProcessor.HexStringToInt32(firstdi, false);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a read-request frame with both control bytes zero and no value. It is 11 bytes:
        /// [10][00][00][01][DI, 4 bytes][len][2 trailing bytes], where len is the requested data
        /// length.
        /// </summary>
        private static bool BuildFrameData_Read(string di, int len, ref Byte[] cardbytes)
        {
            int       dataformat = 0;
            byte      clevel    = 0;
            return BuildFrameData((byte)dataformat, clevel, di, len, ref cardbytes);
        }

        /// <summary>
        /// Builds a set frame. Byte 1 is the transmit control taken from the mode (None 0x00,
        /// LaisonSetParam 0x40, SolidResetMeterKey 0x60, anything else 0x00), and byte 2 is data
        /// control 0x01. The value bytes give the length, so 0 is passed for len.
        /// </summary>
        private static bool BuildFrameData_Set(BridaNo.eLS645EncryptMode mode, string encryptKey, string di, string data, ref Byte[] cardbytes)
        {
            byte transmitcontrol ;
            byte dataformat = 0x01;
            switch (mode)
            {
                case eLS645EncryptMode.None:
                    transmitcontrol = 0x00;
                    break;
                case eLS645EncryptMode.LaisonSetParam:
                    transmitcontrol = 0x40;
                    break;
                case eLS645EncryptMode.SolidResetMeterKey:
                    transmitcontrol = 0x60;
                    break;
                default:
                    transmitcontrol = 0x00;
                    break;
            }
            return BuildFrameData(transmitcontrol, dataformat, di, 0, ref cardbytes, data);
        }

        /// <summary>
        /// Lays out a frame: byte 0 holds the frame length minus one, bytes 1 and 2 hold the two
        /// control bytes, then 0x01, the 4 DI bytes, a length byte and the value bytes. Two
        /// trailing bytes at the end are not written here. For example, a 3-byte value gives a
        /// 14-byte frame with byte 0 = 13 and bytes 3 to 11 = 01 DI DI DI DI 03 v v v.
        /// </summary>
        private static bool BuildFrameData(byte formattype, byte clevel, string di, int len, ref Byte[] cardbytes, string data = null, string encryptKey = null)
        {
            int   origndatalen     = len;
            Byte[] origndatabytes    = null;
            if (!string.IsNullOrEmpty(data) && data.Length > 0)
            {
                origndatabytes = DataFormatProcessor.HexStringToBytes(data, true);
                origndatalen = origndatabytes.Length;
            }
            // The number 11 counts the length byte, two control bytes, the 0x01 marker, 4 DI
            // bytes, the length byte and two trailing bytes. Byte 0 therefore equals the bytes
            // after it, which ParsePackage checks on reading.
            int framedatalen = string.IsNullOrEmpty(data) ? 11 : 11 + origndatalen;
            cardbytes           = new Byte[framedatalen];
            cardbytes[0] = (byte)(framedatalen - 1);
            cardbytes[1] = formattype;
            cardbytes[2] = clevel;
            // The body is 5 bytes shorter than the frame: the length byte, two control bytes and
            // two trailing bytes fall outside it.
            Byte[] waitforencrydatabytes = new Byte[framedatalen - 5];
            waitforencrydatabytes[0] = 0x01;
            // The DI hex string must decode to at least 4 bytes, or Array.Copy throws.
            Array.Copy(DataFormatProcessor.HexStringToBytes(di, false), 0, waitforencrydatabytes, 1, 4);
            // For read frames this is the requested length; for set frames it is the number of
            // value bytes, stored in one byte.
            waitforencrydatabytes[5] = (byte)origndatalen;
            if (!string.IsNullOrEmpty(data))
            {
                Array.Copy(origndatabytes, 0, waitforencrydatabytes, 6, origndatabytes.Length);
            }
            if (string.IsNullOrEmpty(data))
            {
                Array.Copy(waitforencrydatabytes, 0, cardbytes, 3, waitforencrydatabytes.Length);
            }
            else
            {
                Array.Copy(waitforencrydatabytes, 0, cardbytes, 3, waitforencrydatabytes.Length);
            }
            return true;
        }

        /// <summary>
        /// Writes the 64-byte index header and then every frame back to back from offset 64. It
        /// returns false when the header cannot be written, for example with zero or more than 62
        /// frames.
        /// </summary>
        private static bool SetDataAreaIntoCardBytes(List<byte[]> packagebyteslist, ref Byte[] cardbytes)
        {
            // A fresh buffer is sized exactly: 64 plus the sum of the frame lengths.
            if (cardbytes == null || cardbytes.Length < 1)
            {
                int len = 64;
                foreach (byte[] onedata in packagebyteslist)
                {
                    len += onedata.Length;
                }
                cardbytes = new byte[len];
            }
            if (!PackageIndexInfoToBytes(packagebyteslist, cardbytes))
            {
                return false;
            }
            Byte[] onebytedata     = null;
            // Frame data always starts at offset 64, whatever the frame count.
            int      topos           = 64;
            for (int i = 0; i < packagebyteslist.Count; i++)
            {
                onebytedata = packagebyteslist[i];
                Array.Copy(onebytedata, 0, cardbytes, topos, onebytedata.Length);
                topos += onebytedata.Length;
            }
            return true;
        }

        /// <summary>
        /// Writes the header: byte 0 is the frame count, then one length byte per frame, then a
        /// single-byte sum of all preceding header bytes. For example, frames of 14, 11 and 20
        /// bytes give 3, 14, 11, 20 and then the sum of those four bytes at offset 4. The 62-frame
        /// cap makes 1 + 62 + 1 = 64, the full header.
        /// </summary>
        private static bool PackageIndexInfoToBytes(List<byte[]> packagebyteslist, Byte[] cardbytes)
        {
            if (packagebyteslist == null || packagebyteslist.Count < 1
                || packagebyteslist.Count > 62)
            {
                return false;
            }
            int frompos = 0;
            int postpos = 0;
            cardbytes[frompos++] = (byte)packagebyteslist.Count;//01字节个数
            for (int i = 0; i < packagebyteslist.Count; i++)
            {
                // Each frame length is stored in one byte.
                cardbytes[frompos++] = (byte)packagebyteslist[i].Length;
            } //n字节数据包长度
            // The checksum covers the count byte and all length bytes, count + 1 bytes starting at
            // offset 0.
            cardbytes[frompos] = CommonCompute.CalculateBytesSum(cardbytes, postpos, packagebyteslist.Count + 1);
            return true;
        }

        /// <summary>
        /// Appends frames until the shared total reaches 62, then drops the rest. It returns true
        /// even when frames are dropped, and false only for an empty or null input.
        /// </summary>
        private static bool AddPackageDataToList(List<byte[]> packdatalist, ref List<Byte[]> packagebyteslist)
        {
            if (packdatalist == null || packdatalist.Count < 1)
            {
                return false;
            }
            if (packagebyteslist == null)
            {
                packagebyteslist = new List<byte[]>();
            }
            foreach (byte[] onepackdata in packdatalist)
            {
                if (!CheckIfOverAddPackage(packagebyteslist.Count))
                {
                    break;
                }
                packagebyteslist.Add(onepackdata);
            }
            return true;
        }

        /// <summary>
        /// Allows an addition only while the total stays within 62. For example, 61 + 1 is allowed
        /// and 62 + 1 is refused.
        /// </summary>
        private static bool CheckIfOverAddPackage(int curpackcnt, int needAddpackcnt = 1)
        {
            if (curpackcnt >= 62
                || curpackcnt + needAddpackcnt > 62)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解析文件读入的数据，包括写入参数和读取参数
        /// </summary>
        public static bool ReadCardData(BridaNo.DecimalParameter decparam, string setParamKey, Byte[] fileto_carddata, Byte[] filefrom_indexdata, Byte[] filefrom_carddata, ref List<STSCardPackage> filetodatalist, ref List<STSCardFileFromData_OneMeterData> filefromdatalist, bool onlyread = false, bool isgetreaddata = false)
        {
            //*********   读取文件读出的数据卡文件数据 *************************
            if (fileto_carddata == null)
            {
                return false;
            }
            //写入卡数据
            filetodatalist = new List<STSCardPackage>();
            // Frames that fail ParsePackage are dropped, so the list can be shorter than the
            // header's count.
            if (!ParseCardData_FileToData(decparam, setParamKey, fileto_carddata, ref filetodatalist, isgetreaddata))
            {
                return false;
            }
            // onlyread lets a card with no valid written package still succeed.
            if (!onlyread)
            {
                if (filetodatalist == null || filetodatalist.Count < 1)
                {
                    return false;
                }
            }
            //读取卡数据
            if (filefrom_indexdata == null || filefrom_carddata == null)
            {
                //对于只有写入参数的包，读取数据区可以为空
                return true;
            }
            // The result is not checked. If parsing fails early, filefromdatalist keeps the value
            // the caller passed, which GetCardReadBackData_UserCard accepts when it is null or
            // empty.
            ParseCardData_FileFromData(decparam, setParamKey, filefrom_indexdata, filefrom_carddata, ref filefromdatalist);
            return true;
        }

        /// <summary>
        /// Splits the written area into frames by its header and parses each one with the key
        /// decoded from setParamKey. It fails only when the header is invalid.
        /// </summary>
        private static bool ParseCardData_FileToData(BridaNo.DecimalParameter decparam, string setParamKey, byte[] fileto_carddata, ref List<STSCardPackage> packagelist, bool isgetreaddata = false)
        {
            //先获取套解析数据密钥
            byte[] key = DataFormatProcessor.HexStringToBytes(setParamKey, false);
            //数据包文数据区域
            List<byte[]> filetodatalist = new List<byte[]>();
            if (!ReadPackagesData_FileToData(fileto_carddata, ref filetodatalist))
            {
                return false;
            }
            packagelist = new List<STSCardPackage>();
            for (int i = 0; i < filetodatalist.Count; i++)
            {
                STSCardPackage onedatapackage = new STSCardPackage();
                if (ParsePackage(filetodatalist[i], key, decparam, ref onedatapackage, isgetreaddata))
                {
                    packagelist.Add(onedatapackage);
                }
            }
            return true;
        }

        /// <summary>
        /// Splits the written area by its 64-byte header. More than 64 bytes are required. A count
        /// of zero returns true without filling the list. A count above 62 or a checksum mismatch
        /// returns false. Frames are cut in header order from offset 64, and bytes after the last
        /// declared frame are ignored.
        /// </summary>
        private static bool ReadPackagesData_FileToData(byte[] databytes, ref List<byte[]> packagedatalist)
        {
            if (databytes == null || databytes.Length <= 64)
            {
                return false;
            }
            List<int>   datalenlist        = new List<int>();
            byte[]        packageheaddata    = new byte[64];
            Array.Copy(databytes, 0, packageheaddata, 0, packageheaddata.Length);
            int count_temp = packageheaddata[0];
            if (count_temp < 1)
            {
                return true;
            }
            // count + 2 must fit in 64, so at most 62 length bytes plus the checksum byte follow
            // the count.
            if (count_temp + 2 > packageheaddata.Length)
            {
                return false;
            }
            // The checksum stored after the lengths must equal the sum of the count byte and the
            // length bytes, as written by PackageIndexInfoToBytes.
            if (CommonCompute.CalculateBytesSum(packageheaddata, 0, count_temp + 1) != packageheaddata[count_temp + 1])
            {
                return false;
            }
            for (int i = 0; i < count_temp; i++)
            {
                datalenlist.Add(packageheaddata[0 + 1 + i]);
            }
            byte[] savedata = new byte[databytes.Length - packageheaddata.Length];
            Array.Copy(databytes, packageheaddata.Length, savedata, 0, savedata.Length);
            packagedatalist = new List<byte[]>();
            byte[] everycarddata       = null;
            int     nextstartpos       = 0;
            foreach (int len in datalenlist)
            {
                // A declared length running past the data fails the whole split, not just that
                // frame.
                if (nextstartpos + len > savedata.Length)
                {
                    return false;
                }
                everycarddata = new byte[len];
                Array.Copy(savedata, nextstartpos, everycarddata, 0, len);
                nextstartpos += len;
                packagedatalist.Add(everycarddata);
            }
            return true;
        }

        /// <summary>
        /// Parses the read-back index block and then uses it to cut the read-back data area into
        /// per-meter package lists.
        /// </summary>
        private static bool ParseCardData_FileFromData(BridaNo.DecimalParameter decparam, string setParamKey, byte[] filefrom_indexdata, byte[] filefrom_carddata, ref List<STSCardFileFromData_OneMeterData> packagelist)
        {
            //先获取套解析数据密钥
            byte[] key = DataFormatProcessor.HexStringToBytes(setParamKey, false);
            //数据包文数据区域
            List<Byte[]> filefromdatalist = new List<byte[]>();
            STSCardFileFromData_IndexPackage filefrom_indexpackdata = null;
            if (!ReadPackagesData_FileFromIndexData(filefrom_indexdata, ref filefrom_indexpackdata))
            {
                return false;
            }
            return  ReadPackagesData_FileFromAreaData(decparam, setParamKey, filefrom_indexpackdata, filefrom_carddata, ref packagelist);
        }

        /// <summary>
        /// Copies DataAreaLength bytes from the start of the data block. Each meter entry whose
        /// byte range lies inside that area and whose frames parse is kept. Entries out of range or
        /// with unparsable data are skipped, and the method fails only when none are kept.
        /// </summary>
        private static bool ReadPackagesData_FileFromAreaData(BridaNo.DecimalParameter decparam, string setParamKey, STSCardFileFromData_IndexPackage indexdata, byte[] filefrom_carddata, ref List<STSCardFileFromData_OneMeterData> meterdatalist)
        {
            if (indexdata == null || filefrom_carddata == null || indexdata.MeterIndexList == null
                || indexdata.MeterIndexList.Count < 1 || indexdata.DataAreaLength < 0 || indexdata.DataAreaLength > filefrom_carddata.Length)
            {
                return false;
            }
            meterdatalist = new List<STSCardFileFromData_OneMeterData>();
            byte[] data_area = new byte[indexdata.DataAreaLength];
            Array.Copy(filefrom_carddata, 0, data_area, 0, data_area.Length);
            foreach (STSCardFileFromData_OneMeterDataBase curbaseIndexpkt in indexdata.MeterIndexList)
            {
                // The entry needs a positive length and package count, and ByteIndex + Length must
                // not exceed the area.
                if (curbaseIndexpkt.Length >= 1 && curbaseIndexpkt.PackageCount >= 1 && curbaseIndexpkt.ByteIndex >= 0 && curbaseIndexpkt.ByteIndex <= data_area.Length - curbaseIndexpkt.Length)
                {
                    byte[]         databyte     = new byte[curbaseIndexpkt.Length];
                    Array.Copy(data_area, curbaseIndexpkt.ByteIndex, databyte, 0, curbaseIndexpkt.Length);
                    STSCardFileFromData_OneMeterData thisIndexpkt = new STSCardFileFromData_OneMeterData();
                    // The index fields are copied from the base entry, then the raw bytes are
                    // attached. MeterPackDatalist is filled by ref.
                    thisIndexpkt.Copy(curbaseIndexpkt);
                    thisIndexpkt.Data = databyte;
                    if (GetMeterPackagesDataListFromAreaData(decparam, setParamKey, curbaseIndexpkt.PackageCount, databyte, ref thisIndexpkt.MeterPackDatalist))
                    {
                        meterdatalist.Add(thisIndexpkt);
                    }
                }
            }
            if (meterdatalist.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits one meter's bytes into frames and parses each one. Frames that fail to parse are
        /// dropped, and true is returned even if none parse.
        /// </summary>
        private static bool GetMeterPackagesDataListFromAreaData(BridaNo.DecimalParameter decparam, string setParamKey, int packcount, byte[] areadata, ref List<STSCardPackage> packlist)
        {
            if (areadata == null || areadata.Length < 1 || packcount < 1)
            {
                return false;
            }
            List<byte[]> packbyteslist = null;
            if (!GetMeterPackagesBytesDataListFromAreaData(packcount, areadata, ref packbyteslist))
            {
                return false;
            }
            byte[] key = DataFormatProcessor.HexStringToBytes(setParamKey, false);
            packlist = new List<STSCardPackage>();
            for (int i = 0; i < packbyteslist.Count; i++)
            {
                STSCardPackage onedatapackage = new STSCardPackage();
                if (ParsePackage(packbyteslist[i], key, decparam, ref onedatapackage))
                {
                    packlist.Add(onedatapackage);
                }
            }
            return true;
        }

        /// <summary>
        /// Cuts up to packcount frames, each read as a length byte followed by that many bytes. For
        /// example, area [3,a,b,c,2,d,e] gives [3,a,b,c] and [2,d,e] and then stops at the end. It
        /// stops early when a frame would overrun the area, and fails only when no frame was cut.
        /// </summary>
        private static bool GetMeterPackagesBytesDataListFromAreaData(int packcount, byte[] areadata, ref List<byte[]> packbyteslist)
        {
            packbyteslist = new List<byte[]>();
            int startpos = 0;
            for (int i = 0; i < packcount; i++)
            {
                int pullpos = areadata[startpos];
                // The frame's last byte is at startpos + pullpos, so that index must be below the
                // area length.
                if (startpos + pullpos >= areadata.Length)
                {
                    break;
                }
                byte[] oneonlypackdata = new byte[pullpos + 1];
                Array.Copy(areadata, startpos, oneonlypackdata, 0, oneonlypackdata.Length);
                packbyteslist.Add(oneonlypackdata);
                startpos += oneonlypackdata.Length;
                // This stops before the next length byte would be read past the end.
                if (startpos >= areadata.Length)
                {
                    break;
                }
            }
            if (packbyteslist.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the read-back index block: a 10-byte header followed by 16-byte meter entries,
        /// with at least 26 bytes in all. Header bytes 0 and 1 hold the index length (at least 24),
        /// bytes 2 to 5 the data area length, bytes 6 and 7 the meter count, and byte 8 a sum over
        /// bytes 0 to 7.
        /// </summary>
        private static bool ReadPackagesData_FileFromIndexData(byte[] filefrom_indexdata, ref STSCardFileFromData_IndexPackage indexdata)
        {
            if (filefrom_indexdata == null || filefrom_indexdata.Length < 26)
            {
                return false;
            }
            byte[] validindexdata = new byte[10];
            Array.Copy(filefrom_indexdata, 0, validindexdata, 0, validindexdata.Length);
            // The sum covers bytes 0 to 7 and is compared with byte 8; byte 9 is not checked.
            if (CommonCompute.CalculateBytesSum(validindexdata, 0, validindexdata.Length - 2) !=    validindexdata[validindexdata.Length - 2])
            {
                return false;
            }
            indexdata                   = new STSCardFileFromData_IndexPackage();
            byte[] validdatalen2byte = new byte[2];
            Array.Copy(validindexdata, 0, validdatalen2byte, 0, validdatalen2byte.Length);
            int datalenall = DataFormatProcessor.BytesToInt16(validdatalen2byte, true);
            if (datalenall < 24)
            {
                return false;
            }
            indexdata.IndexLength = datalenall;
            byte[] validdatalen4byte = new byte[4];
            Array.Copy(validindexdata, 2, validdatalen4byte, 0, validdatalen4byte.Length);
            int datalenfrom = DataFormatProcessor.BytesToInt32(validdatalen4byte, true);
            indexdata.DataAreaLength = datalenfrom;
            byte[] validpackcount2byte = new byte[2];
            Array.Copy(validindexdata, 6, validpackcount2byte, 0, validpackcount2byte.Length);
            int datalenpackcount = DataFormatProcessor.BytesToInt16(validpackcount2byte, true);
            indexdata.MeterIndexCount = datalenpackcount;
            // Everything after the 10-byte header holds the meter entries.
            byte[] validindexdata2 = new byte[filefrom_indexdata.Length - 10];
            Array.Copy(filefrom_indexdata, 10, validindexdata2, 0, validindexdata2.Length);
            return ReadPackagesIndexData_FileFromIndexData(validindexdata2, ref indexdata);
        }

        /// <summary>
        /// Reads MeterIndexCount entries of 16 bytes each. An entry with a bad checksum is skipped
        /// and its length is not added, so a skipped entry with a nonzero length makes the total
        /// differ from DataAreaLength and the method fail. Running out of bytes before the count is
        /// reached also fails.
        /// </summary>
        private static bool ReadPackagesIndexData_FileFromIndexData(byte[] validindexdata, ref STSCardFileFromData_IndexPackage indexdata)
        {
            if (validindexdata == null || indexdata == null
                || validindexdata.Length < 16)
            {
                return false;
            }
            int sum_datalen = 0;
            List<STSCardFileFromData_OneMeterDataBase> meterindexpackage = new List<STSCardFileFromData_OneMeterDataBase>();
            for (int i = 0; i < indexdata.MeterIndexCount; i++)
            {
                int frompos = i * 16;
                if (frompos + 16 > validindexdata.Length)
                {
                    return false;
                }
                byte[] onepkdata = new byte[16];
                Array.Copy(validindexdata, frompos, onepkdata, 0, onepkdata.Length);
                STSCardFileFromData_OneMeterDataBase dataindex = ReadOneMeterIndexPackage(onepkdata);
                if (dataindex != null)
                {
                    sum_datalen += dataindex.Length;
                    meterindexpackage.Add(dataindex);
                }
            }
            // The list is attached before the sum check, so it is set even when false is returned.
            indexdata.MeterIndexList = meterindexpackage;
            if (sum_datalen != indexdata.DataAreaLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes one 16-byte entry: bytes 0 to 3 meter ID, 4 to 7 client ID, 8 to 11 byte offset
        /// into the data area, 12 and 13 length, 14 package count, and 15 a sum over bytes 0 to 14.
        /// A wrong size or checksum gives null.
        /// </summary>
        private static STSCardFileFromData_OneMeterDataBase ReadOneMeterIndexPackage(byte[] data)
        {
            if (data == null || data.Length != 16)
            {
                return null;
            }
            STSCardFileFromData_OneMeterDataBase dataindex = new STSCardFileFromData_OneMeterDataBase();
            if (CommonCompute.CalculateBytesSum(data, 0, data.Length - 1) != data[data.Length - 1])
            {
                return null;
            }
            //表地址正式为4字节
            byte[] valid4bytedata = new byte[4];
            Array.Copy(data, 0, valid4bytedata, 0, valid4bytedata.Length);
            int iddata_temp = DataFormatProcessor.BytesToInt32(valid4bytedata, true);
            // Both IDs are stored as the decimal text of a 32-bit integer.
            dataindex.MeterID = iddata_temp.ToString();
            byte[] valid5bytedata = new byte[4];
            Array.Copy(data, 4, valid5bytedata, 0, valid5bytedata.Length);
            iddata_temp = DataFormatProcessor.BytesToInt32(valid5bytedata, true);
            dataindex.ClientID = iddata_temp.ToString();
            //改为4byte索引
            byte[] index4byte = new byte[4];
            Array.Copy(data, 8, index4byte, 0, index4byte.Length);
            dataindex.ByteIndex = DataFormatProcessor.BytesToInt32(index4byte, true);
            byte[] length2byte = new byte[2];
            Array.Copy(data, 12, length2byte, 0, length2byte.Length);
            dataindex.Length = DataFormatProcessor.BytesToInt16(length2byte, true);
            dataindex.PackageCount = data[14];
            return dataindex;
        }

        /// <summary>
        /// 解析包数据，分读参数和写参数
        /// </summary>
        public static bool ParsePackage(byte[] packagebytes, byte[] encryptKey, BridaNo.DecimalParameter DecimalParam, ref STSCardPackage package, bool isgetreaddata = false)
        {
            package = new STSCardPackage();
            // The package object is replaced before any check, so the caller gets a fresh one even
            // when false is returned.
            if (packagebytes == null || packagebytes.Length < 1)
            {
                return false;
            }
            // Byte 0 must equal the number of bytes after it. The minimum of 4 covers the two
            // control bytes and the two CRC bytes.
            int len = packagebytes[0];
            if (len < 4 || len != packagebytes.Length - 1)
            {
                return false;
            }
            package.TransmitControl.Parse(packagebytes[1]);
            package.DataControl.Parse(packagebytes[2]);
            // The body is bytes 3 through Length - 3, everything between the control bytes and the
            // CRC. An 11-byte read frame gives a 6-byte body.
            Byte[] datacontext = new Byte[len - 4];
            Array.Copy(packagebytes, 3, datacontext, 0, datacontext.Length);
            Byte[] CRC = new Byte[2];
            // The CRC is the last two bytes of the frame.
            Array.Copy(packagebytes, len + 1 - 2, CRC, 0, CRC.Length);
            // Operate modes other than Read and Write return true with only the control codes
            // parsed.
            switch (package.DataControl.OperateMode)
            {
                case eLS645OperateMode.Read:
                    if (!ParsePackageData_Read(package.TransmitControl, package.DataControl, DecimalParam, datacontext, CRC, ref package, isgetreaddata))
                    {
                        return false;
                    }
                    break;
                case eLS645OperateMode.Write:
                    if (!ParsePackageData_Write(package.TransmitControl, encryptKey, datacontext, CRC, DecimalParam, ref         package))
                    {
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Marks a body as an event-record reply when its bytes 1 to 4, rendered as hex, equal
        /// "10001A00". Null bodies and bodies shorter than 5 bytes count as not an event.
        /// </summary>
        private static void CheckIsReadEventRecord(byte[] conpackData, ref bool isReadevent)
        {
            isReadevent = false;
            if (conpackData == null || conpackData.Length < 5)
            {
                return;
            }
            byte diTemp3            = conpackData[5 - 1];
            if (DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false) == "10001A00") //0x10001A00=Key_InforMeter_AllData_Release_AllData
            {
                isReadevent = true;
            }
        }

        /// <summary>
        /// 计算CRC校验
        /// </summary>
        private static byte[] CalculteCRC(byte[] rawdata, int start, int len)
        {
            // The CRC16 is computed over len bytes from start with initial value 0xFFFF and
            // converted into two bytes by Int16ToBytes.
            byte[] retbytes = new byte[2];
            DataFormatProcessor.Int16ToBytes(CommonCompute.CalculateCRC16(rawdata, start, len, 0xFFFF), ref retbytes, false);
            return retbytes;
        }

        /// <summary>
        /// Expands a DI whose value spans several consecutive DIs into their list. Each next DI is
        /// the current DI's numeric value plus its table length, until dataLenAll bytes are
        /// covered. For example, DI 0x100 of length 4 and total 6 adds 0x100 and then 0x104,
        /// provided 0x104 has length 2.
        /// </summary>
        private static bool ParseDIForList(string distr, int dataLenAll, ref List<string> dilist)
        {
            if (dilist == null)
            {
                dilist = new List<string>();
            }
            string curDI                 = distr;
            string beforeTwoChar        = distr.Substring(0, 2);
            // DIs beginning with "04" or "05" are added whole and not expanded.
            if (beforeTwoChar == "04" || beforeTwoChar == "05")
            {
                dilist.Add(curDI);
                return true;
            }
            string tempDI                = string.Empty;
            int    tempDiIndex           = 0;
            int    tempDiLength         = 0;
            int    lenTempAll         = dataLenAll;
            while (lenTempAll > 0)
            {
                DataFormatProcessor.HexStringToInt32(curDI, ref tempDiIndex, false);
                tempDiLength          = ParamDITransform_Tellador.GetDIDataLength(curDI);
                // A DI with zero table length would never reduce the remaining count, so it fails
                // the expansion instead of looping forever.
                if (tempDiLength <= 0)
                {
                    return false;
                }
                dilist.Add(curDI);
                curDI = DataFormatProcessor.Int32ToHexString(tempDiIndex + tempDiLength, false);
                lenTempAll -= tempDiLength;
            }
            return true;
        }

        /// <summary>
        /// Like ParseDIForList, but also cuts the value bytes for each expanded DI. Each piece is
        /// wrapped in a sub-frame [01][DI, 4 bytes][len][value][CRC, 2 bytes] and decoded into a
        /// display string. It fails when a DI has zero length or needs more bytes than remain.
        /// </summary>
        private static bool ParseDIDataForList(string distr, int dataLenAll, byte[] diDataAll, BridaNo.DecimalParameter DecimalParam, ref List<string> DIList, ref List<string> DIVauleList, ref List<byte[]> DIPackData)
        {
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
            string curDI                 = distr;
            string tempDI                = string.Empty;
            int    tempDiIndex           = 0;
            int    tempDiLength         = 0;
            int    lenTempAll         = dataLenAll;
            byte[] tempbytedata        = new byte[lenTempAll];
            // diDataAll must hold at least dataLenAll bytes.
            Array.Copy(diDataAll, 0, tempbytedata, 0, dataLenAll);
            while (lenTempAll > 0)
            {
                DataFormatProcessor.HexStringToInt32(curDI, ref tempDiIndex, false);
                tempDiLength          = ParamDITransform_Tellador.GetDIDataLength(curDI);
                if (tempDiLength <= 0 || tempDiLength > lenTempAll)
                {
                    return false;
                }
                byte[] tempdiValue      = new byte[tempDiLength];
                Array.Copy(tempbytedata, 0, tempdiValue, 0, tempDiLength);
                byte[] aa = DataFormatProcessor.HexStringToBytes(curDI, false);
                // The sub-frame is 8 bytes longer than the value. For a 4-byte value it is 12
                // bytes, with the CRC over the first 10.
                byte[] tempdibyte     = new byte[ 6 + tempDiLength + 2 ];
                tempdibyte[0] = 0x01;
                Array.Copy(aa, 0, tempdibyte, 1, 4);
                tempdibyte[5] = (byte)tempDiLength;
                Array.Copy(tempdiValue, 0, tempdibyte, 6, tempdiValue.Length);
                byte[] CRC = CalculteCRC(tempdibyte, 0, tempdibyte.Length - 2);
                Array.Copy(CRC, 0, tempdibyte, tempdibyte.Length - 2, CRC.Length);
                DIPackData.Add(tempdibyte);
                List<string> DIList_temp     = new List<string>();
                List<string> DIVauleList_temp = new List<string>();
                // A piece that fails to decode is left out of DIList and DIVauleList, but its
                // sub-frame stays in DIPackData.
                if (ParseData_LS645Data(tempdibyte, DecimalParam, ref DIList_temp, ref DIVauleList_temp))
                {
                    if (DIList_temp != null && DIList_temp.Count > 0 && DIVauleList_temp != null && DIVauleList_temp.Count > 0)
                    {
                        for (int i = 0; i < DIList_temp.Count; i++)
                        {
                            DIList.Add(DIList_temp[i]);
                            DIVauleList.Add(DIVauleList_temp[i]);
                        }
                    }
                }
                curDI = DataFormatProcessor.Int32ToHexString(tempDiIndex + tempDiLength, false);
                lenTempAll -= tempDiLength;
                tempbytedata = new byte[lenTempAll];
                // The remaining bytes are taken from the tail of diDataAll, after dataLenAll -
                // lenTempAll bytes already used.
                Array.Copy(diDataAll, dataLenAll - lenTempAll, tempbytedata, 0, lenTempAll);
            }
            return true;
        }

        /// <summary>
        /// Decodes a body made of a DI count, 5-byte entries of 4 DI bytes plus a length byte, and
        /// then the values in the same order. Each value's size comes from the DI table, not from
        /// the length byte. It fails when any value decodes to an empty string.
        /// </summary>
        private static bool ParseData_LS645Data(byte[] dataarea, BridaNo.DecimalParameter decparam, ref List<string> dilist, ref List<string> datalist)
        {
            //数据区只包括一个包数据
            if (dataarea == null || dataarea.Length < 5)
            {
                return false;
            }
            // Both output lists are replaced, not appended to.
            dilist  = new List<string>();
            datalist = new List<string>();
            int diCountempBytesCnt = dataarea[0];
            int position = 1;
            string onedi = string.Empty;
            int datalen = 0;
            string onedatastr = string.Empty;
            int logger_len = dataarea.Length;
            int dicnt_temp = 0;
            for(int i=0;i<diCountempBytesCnt;i++)
            {
                onedi            = DataFormatProcessor.BytesToHexString(dataarea, position, 4, false);
                position          += 4;
                datalen           = ParamDITransform_Tellador.GetDIDataLength(onedi);
                position++;
                dicnt_temp += datalen;
                dilist.Add(onedi);
            }
            for(int i=0;i<dilist.Count;i++)
            {
                datalen = ParamDITransform_Tellador.GetDIDataLength(dilist[i]);
                onedatastr = ParseDIDataToString(dilist[i], dataarea, position, decparam);
                if (onedatastr.Length < 1)
                {
                    return false;
                }
                position += datalen;
                datalist.Add(onedatastr);
            }
            return dilist.Count > 0;
        }

        private static string ParseDIDataToString(string di, byte[] dibytes, int start, BridaNo.DecimalParameter decparam)
        {
            // The protocol singleton decodes the DI's bytes into one or more strings, which are
            // joined with ';'. No result gives an empty string, which callers treat as failure.
            List<string> strlist = Laison645ProtocolBase.GetInstance().ParseDIDataToList(di, dibytes, start, decparam);
            if (strlist == null || strlist.Count < 1)
            {
                return "";
            }
            return DataFormatProcessor.ListToString(strlist, ';');
        }

        /// <summary>
        /// Routes a write-mode body. A response yields an error code. Encrypted send frames
        /// (LaisonSetParam or SolidResetMeterKey) are decrypted and then decoded like a read reply.
        /// Other bodies are decoded as a read reply directly. On success, the results are stored on
        /// the package.
        /// </summary>
        private static bool ParsePackageData_Write(LS645TransmitControlCode transmitCtrl, byte[] encryptKey, byte[] conpackData, byte[] CRC, BridaNo.DecimalParameter DecimalParam, ref STSCardPackage package)
        {
            List<string> DIList          = new List<string>();
            List<string> DIVauleList     = new List<string>();
            List<byte[]> DIPackData     = new List<byte[]>();
            string       ErrorCode       = string.Empty;
            if (transmitCtrl.IsResponse)
            {
                if (!ParsePackageData_Respond_SetParameter(conpackData, CRC, ref ErrorCode))
                {
                    return false;
                }
            }
            else if (transmitCtrl.EncryptMode == eLS645EncryptMode.LaisonSetParam
                || transmitCtrl.EncryptMode == eLS645EncryptMode.SolidResetMeterKey)
            {
                if (!ParsePackageData_Send_SetParameter(conpackData, CRC, encryptKey, DecimalParam, ref DIList, ref DIVauleList, ref DIPackData))
                {
                    return false;
                }
            }
            else
            {
                if (!ParsePackageData_Respond_ReadParameter(conpackData, CRC, DecimalParam, ref DIList, ref DIVauleList, ref DIPackData))
                {
                    return false;
                }
            }
            package.DIList = DIList;
            package.DataList = DIVauleList;
            package.PackDataInfo = DIPackData;
            package.ErrorCode = ErrorCode;
            return true;
        }

        /// <summary>
        /// Decrypts the body with the key and decodes the result as a read reply. The frame's CRC
        /// is therefore checked against the decrypted bytes.
        /// </summary>
        private static bool ParsePackageData_Send_SetParameter(byte[] packData, byte[] CRC, byte[] dncrypekey, BridaNo.DecimalParameter DecimalParam, ref List<string> DIList, ref List<string> DIVauleList, ref List<byte[]> DIPackData)
        {
            DIList = new List<string>();
            DIVauleList = new List<string>();
            DIPackData = new List<byte[]>();
            byte[] datasegment = new byte[0];
            if (!STAProcessor.Decrypt(dncrypekey, packData, ref datasegment))
            {
                return false;
            }
            return ParsePackageData_Respond_ReadParameter(datasegment, CRC, DecimalParam, ref DIList, ref DIVauleList, ref DIPackData);
        }

        /// <summary>
        /// Checks the CRC over the body. The first body byte is then mapped to "OK" when zero and
        /// "Error" otherwise.
        /// </summary>
        private static bool ParsePackageData_Respond_SetParameter(byte[] packData, byte[] CRC, ref string errorcode)
        {
            if (!CommonCompute.BytesEqual(CalculteCRC(packData, 0, packData.Length), CRC))
            {
                return false;
            }
            if (packData.Length < 1)
            {
                return false;
            }
            int errorcode_temp = packData[0];
            if (errorcode_temp.ToString("X2") == "00")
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
        /// Routes a read-mode body. Outgoing requests give only a DI list, and only when
        /// isgetreaddata is set; otherwise the method returns true with empty lists. Replies with
        /// the error flag give an error code. Other replies are decoded as values or, for the
        /// event-record DI, as a MeterState.
        /// </summary>
        private static bool ParsePackageData_Read(LS645TransmitControlCode transmitCtrl, LS645DataControlCode dataCtrl, DecimalParameter DecimalParam, byte[] conpackData, byte[] CRC, ref STSCardPackage package, bool isgetreaddata = false)
        {
            bool isReadevent = false;
            List<string> DIList       = new List<string>();
            List<string> DIVauleList       = new List<string>();
            List<byte[]> DIPackData   = new List<byte[]>();
            MeterState eventdata = null;
            bool retval = false;
            string errorcode = string.Empty;
            CheckIsReadEventRecord(conpackData, ref isReadevent);
            string readevent_DI   = string.Empty;
            string readevent_Data = string.Empty;
            if (!transmitCtrl.IsResponse)
            {
                if (isgetreaddata)
                {
                    retval = ParsePackageData_Send_ReadParameter(conpackData, CRC, ref DIList);
                    if (!retval)
                    {
                        return false;
                    }
                }
            }
            else if (dataCtrl.HasError)
            {
                // Error replies are decoded with the set-response rule, so the first body byte
                // decides between "OK" and "Error".
                retval = ParsePackageData_Respond_SetParameter(conpackData, CRC, ref errorcode);
                if (!retval)
                {
                    return false;
                }
            }
            else
            {
                if (!isReadevent)
                {
                    retval = ParsePackageData_Respond_ReadParameter(conpackData, CRC, DecimalParam, ref DIList, ref DIVauleList, ref DIPackData);
                }
                else
                {
                    retval = ParsePackageData_Respond_ReadEventRecord(conpackData, CRC, DecimalParam, ref eventdata, ref readevent_DI, ref readevent_Data);
                    // A reply for "10001A00" is expanded into the fixed DI range and its 15
                    // values. Any other DI is stored with its raw hex data.
                    if (!string.IsNullOrEmpty(readevent_DI))
                    {
                        if (readevent_DI == "10001A00")
                        { //只对读取10/13表读取记录进行处理
                            retval = ParsePackageData_Respond_ReadEventRecord_GetBelveVioDIList(eventdata, ref DIList, ref DIVauleList);
                        }
                        else
                        {
                            DIList.Add(readevent_DI);
                            DIVauleList.Add(readevent_Data);
                        }
                    }
                    if (retval && DIVauleList.Count >= 1)
                    {
                        retval = true;
                    }
                }
                if (!retval)
                {
                    return false;
                }
            }
            package.DIList = DIList;
            package.DataList = DIVauleList;
            package.PackDataInfo = DIPackData;
            package.ErrorCode = errorcode;
            package.MState = eventdata;
            return true;
        }

        /// <summary>
        /// Fills the DI list from the range "10001A00" to "10001A36" and appends 15 values: the
        /// state, four dates, then five pairs of count and date. Dates use yyMMddHHmmss and counts
        /// use two digits. It relies on ParseData_ReadEvent having made 4 dates and 5 logs.
        /// </summary>
        private static bool ParsePackageData_Respond_ReadEventRecord_GetBelveVioDIList(MeterState data, ref List<string> dilist, ref List<string> datalist)
        {
            if (data == null)
            {
                return false;
            }
            if (dilist == null)
            {
                dilist = new List<string>(); //DI
            }
            if (datalist == null)
            {
                datalist = new List<string>(); //data
            }
            ParamDITransform_Tellador.GetReadDIList_StartDIToEndDI("10001A00", "10001A36", true, ref dilist);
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
        /// After the CRC check, the body needs 6 header bytes plus 60 data bytes. The DI is taken
        /// from bytes 1 to 4, and bytes 6 to 65 are both kept as hex and decoded into eventdata.
        /// </summary>
        private static bool ParsePackageData_Respond_ReadEventRecord(byte[] conpackData, byte[] CRC, BridaNo.DecimalParameter DecimalParam, ref MeterState eventdata, ref string DI, ref string Data)
        {
            if (!CommonCompute.BytesEqual(CalculteCRC(conpackData, 0, conpackData.Length), CRC))
            {
                return false;
            }
            if (conpackData.Length < 6 + 60)
            {
                return false;
            }
            DI           = DataFormatProcessor.BytesToHexString(conpackData, 1, 4, false); //DI
            byte[] databyte     = new byte[60];
            Array.Copy(conpackData, 6, databyte, 0, databyte.Length);
            Data         = DataFormatProcessor.BytesToHexString(databyte, true);
            if (!ParseData_ReadEvent(databyte, ref eventdata))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes the 60-byte event block: byte 0 is the state, bytes 1, 7, 13 and 19 start four
        /// 6-byte dates, and five logs follow, each a count byte and a 6-byte date. For the last
        /// log, i = 4, the count is at 25 + 28 = 53 and the date at 54 to 59. Fewer than 60 bytes
        /// fails.
        /// </summary>
        public static bool ParseData_ReadEvent(byte[] dataarea, ref MeterState eventdata)
        {
            if (dataarea.Length < 60)
            {
                return false;
            }
            eventdata                = new MeterState();
            eventdata.MeterCurrentState = dataarea[0 + 0];
            eventdata.MeterEventLogs   = new List<MeterState_OneLog>();
            eventdata.LastValveErrorDate = new List<System.DateTime>();
            byte[] databonedate = new byte[6];
            Array.Copy(dataarea, 1, databonedate, 0, databonedate.Length);
            DateTime lastVersionErrorDateTime = BytesToDateTime(databonedate, 0, Const_InvalidDate);
            eventdata.LastValveErrorDate.Add(lastVersionErrorDateTime);
            databonedate = new byte[6];
            Array.Copy(dataarea, 7, databonedate, 0, databonedate.Length);
            DateTime lastVersionEndDateTime = BytesToDateTime(databonedate, 0, Const_InvalidDate);
            eventdata.LastValveErrorDate.Add(lastVersionEndDateTime);
            databonedate = new byte[6];
            Array.Copy(dataarea, 13, databonedate, 0, databonedate.Length);
            DateTime lastVersionDateTime    = BytesToDateTime(databonedate, 0, Const_InvalidDate);
            eventdata.LastValveErrorDate.Add(lastVersionDateTime);
            databonedate = new byte[6];
            Array.Copy(dataarea, 19, databonedate, 0, databonedate.Length);
            DateTime envDateTime           = BytesToDateTime(databonedate, 0, Const_InvalidDate);
            eventdata.LastValveErrorDate.Add(envDateTime);
            List<MeterState_OneLog> listeventlog = new List<MeterState_OneLog>();
            for (int i = 0; i < 5; i++)
            {
                databonedate = new byte[6];
                Array.Copy(dataarea, 26 + i * 7, databonedate, 0, databonedate.Length);
                MeterState_OneLog eventlog_temp = new MeterState_OneLog();
                eventlog_temp.CurrentCount = dataarea[0 + 25 + i * 7];
                eventlog_temp.OccurDate   = BytesToDateTime(databonedate, 0, Const_InvalidDate);
                // Month and Day copy from the decoded date, so an unreadable date gives the
                // fallback date's month and day.
                eventlog_temp.Month       = eventlog_temp.OccurDate.Month;
                eventlog_temp.Day         = eventlog_temp.OccurDate.Day;
                listeventlog.Add(eventlog_temp);
            }
            eventdata.MeterEventLogs = listeventlog;
            return true;
        }

        /// <summary>
        /// Reads all six bytes as 12 hex digits in yy MM dd HH mm ss order, prefixed with "20" and
        /// parsed as yyyyMMddHHmmss, with Const_InvalidDate as the default.
        /// </summary>
        private static DateTime BytesToDateTime(byte[] databytes, int start, DateTime defaultdate)
        {
            return DataFormatProcessor.GetDateTimeFromMeterData("20" + DataFormatProcessor.BytesToHexString(databytes, false), "yyyyMMddHHmmss", Const_InvalidDate);
        }

        /// <summary>
        /// Checks the CRC and then decodes a reply body holding one or more DIs. A DI whose numeric
        /// value plus table length equals its length byte gives a single sub-frame; any other DI is
        /// expanded across consecutive DIs. It fails on any unknown DI, oversized value or
        /// expansion error.
        /// </summary>
        private static bool ParsePackageData_Respond_ReadParameter(byte[] conpackData, byte[] CRC, BridaNo.DecimalParameter DecimalParam, ref List<string> DIList, ref List<string> DIVauleList, ref List<byte[]> DIPackData)
        {
            DIList = new List<string>();
            DIVauleList = new List<string>();
            DIPackData = new List<byte[]>();
            byte[] CRC16_C = CalculteCRC(conpackData, 0, conpackData.Length);
            if (!CommonCompute.BytesEqual(CRC16_C, CRC))
            {
                return false;
            }
            if (conpackData.Length < 5)
            {
                return false;
            }
            byte[] frame = new byte[conpackData.Length + CRC.Length];
            Array.Copy(conpackData, 0, frame, 0, conpackData.Length);
            Array.Copy(CRC, 0, frame, conpackData.Length, CRC.Length);
            // The byte at index 4 is tested for 0x04, 0x34, 0x35 and 0x06, and any of these values
            // rejects the body.
            byte control = conpackData[4];
            switch (control)
            {
                case 0x04://无此数据项
                case 0x34:
                case 0x35:
                case 0x06://超出范围操作被否定
                    return false;
            }
            List<string> DIList_temp       = new List<string>();
            List<int>   DILenList_temp    = new List<int>();
            List<byte[]> DIValueList_temp = new List<byte[]>();
            if (!ParseDIsInOnePack_Respond_ReadParameter(conpackData, ref DIList_temp, ref DILenList_temp, ref DIValueList_temp) || DIValueList_temp.Count < 1)
            {
                return false;
            }
            //因为一个包里可能存在多个DI
            for(int i=0;i<DIList_temp.Count;i++)
            {
                string currDi = DIList_temp[i];
                int    currDiLen = DILenList_temp[i];
                DIIndex diIndex = DIParameters.GetDIIndexByDI(currDi);
                if (diIndex == null)
                {
                    return false;
                }
                // A DI with zero table length is listed with an empty value.
                if (diIndex.DataLength == 0)
                {
                    DIList.Add(currDi);
                    DIVauleList.Add("");
                }
                int idi_temp = 0;
                int idiDataLen_temp = 0;
                DataFormatProcessor.HexStringToInt32(currDi, ref idi_temp, false);
                idiDataLen_temp = ParamDITransform_Tellador.GetDIDataLength(currDi);
                Byte[] diRealDataValue = DIValueList_temp[i];
                if (idi_temp + idiDataLen_temp == currDiLen)
                {
                    // A value longer than the DI's table length is rejected; a shorter one is
                    // copied and the rest of the sub-frame is left zero.
                    if (idiDataLen_temp < 0 || diRealDataValue.Length > idiDataLen_temp)
                    {
                        return false;
                    }
                    Byte[] diIndexByte = DataFormatProcessor.HexStringToBytes(currDi, false);
                    // The sub-frame has the same [01][DI][len][value][CRC] layout as in
                    // ParseDIDataForList, sized by the table length.
                    Byte[] tempbytedata = new byte[6 + idiDataLen_temp + 2];
                    tempbytedata[0] = 0x01;
                    Array.Copy(diIndexByte, 0, tempbytedata, 1, 4);
                    tempbytedata[5] = (byte)idiDataLen_temp;
                    Array.Copy(diRealDataValue, 0, tempbytedata, 6, diRealDataValue.Length);
                    byte[] tempCRC = CalculteCRC(tempbytedata, 0, tempbytedata.Length - 2);
                    Array.Copy(tempCRC, 0, tempbytedata, tempbytedata.Length - 2, tempCRC.Length);
                    DIPackData.Add(tempbytedata);
                    ParseData_LS645Data(tempbytedata, DecimalParam, ref DIList, ref DIVauleList);
                }
                else
                {
                    // The expansion adds entries for every DI it covers.
                    if (!ParseDIDataForList(currDi, currDiLen, diRealDataValue, DecimalParam, ref DIList, ref DIVauleList, ref DIPackData)) //解析DI等问题
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the DI header and then cuts each DI's value bytes, which follow the header in the
        /// same order. With 2 DIs, values start at offset 2 × 5 + 1 = 11. A value running past the
        /// body fails.
        /// </summary>
        private static bool ParseDIsInOnePack_Respond_ReadParameter(byte[] packdata, ref List<string> dilist, ref List<int> dilenlist, ref List<byte[]> divaluelist)
        {
            dilist         = new List<string>();
            dilenlist     = new List<int>();
            divaluelist    = new List<byte[]>();
            if (!ParseDIsInOnePack_Send_ReadParameter(packdata, ref dilist, ref dilenlist) || dilist.Count < 1)
            {
                return false;
            }
            int dicount_temp = packdata[0];
            int startposindex = dicount_temp * 5 + 1;
            if (dicount_temp > 1)
            {
                startposindex = dicount_temp * 5 + 1;
            }
            for (int i = 0; i < dicount_temp; i++)
            {
                int length = dilenlist[i];
                if (startposindex + length > packdata.Length)
                {
                    return false;
                }
                Byte[] onedidatabyte = new Byte[length];
                Array.Copy(packdata, startposindex, onedidatabyte, 0, length);
                divaluelist.Add(onedidatabyte);
                startposindex += length;
            }
            return true;
        }

        /// <summary>
        /// Reads the DI header: byte 0 is the count, then 5 bytes per DI, 4 DI bytes and a length
        /// byte. The header must fit in the body.
        /// </summary>
        private static bool ParseDIsInOnePack_Send_ReadParameter(byte[] packdata, ref List<string> dilist, ref List<int> dilenlist)
        {
            dilist         = new List<string>();
            dilenlist     = new List<int>();
            if (packdata == null || packdata.Length < 1)
            {
                return false;
            }
            int dicount_temp = packdata[0];
            for (int i = 0; i < dicount_temp; i++)
            {
                int    startpos    = 1 + i * 5;
                if (startpos + 5 > packdata.Length)
                {
                    return false;
                }
                string hexdistr_temp = DataFormatProcessor.BytesToHexString(packdata, startpos, 4, false);
                int    tempDiLen    = packdata[0 + 4 + startpos];
                dilist.Add(hexdistr_temp);
                dilenlist.Add(tempDiLen);
            }
            return true;
        }

        /// <summary>
        /// Checks the CRC of an outgoing read request and lists the DIs it asks for. The control
        /// values rejected for replies are rejected here too. A DI whose numeric value plus table
        /// length equals its length byte is listed as it is; any other DI is expanded by
        /// ParseDIForList.
        /// </summary>
        private static bool ParsePackageData_Send_ReadParameter(byte[] conpackData, byte[] CRC, ref List<string> DIList)
        {
            DIList = new List<string>();
            if (!CommonCompute.BytesEqual(CalculteCRC(conpackData, 0, conpackData.Length), CRC))
            {
                return false;
            }
            List<string> dilist = new List<string>();
            List<int> dilenlist = new List<int>();
            if (!ParseDIsInOnePack_Send_ReadParameter(conpackData, ref dilist, ref dilenlist) || dilist.Count < 1)
            {
                return false;
            }
            int controltemp = conpackData[4];
            switch (controltemp)
            {
                case 0x04://无此数据项
                case 0x34:
                case 0x35:
                case 0x06://超出范围操作被否定
                    return false;
            }
            //将数据包DI根据定义拆分为几个DI
            for (int i = 0; i < dilist.Count; i++)
            {
                string currDi = dilist[i];
                int    currLen = dilenlist[i];
                int    currIndex = 0;
                int    currDiLen = 0;
                DataFormatProcessor.HexStringToInt32(currDi, ref currIndex, false);
                currDiLen = ParamDITransform_Tellador.GetDIDataLength(currDi);
                if (currIndex + currDiLen == currLen)
                {
                    DIList.Add(currDi);
                }
                else
                {
                    if (!ParseDIForList(currDi, currLen, ref DIList)) //解析DI等问题
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Maps parsed packages onto the card structures. Set values come from the written
        /// packages, and read-back values and meter state come from the first meter in the
        /// read-back list only. The method fails when the written list is null or its set data
        /// cannot be mapped.
        /// </summary>
        public static bool GetCardReadBackData_UserCard(List<STSCardPackage> filetodatalist, List<STSCardFileFromData_OneMeterData> filefromdatalist, ref BridaNo.ClientID clientID, ref BridaNo.MeterID meterID, ref BridaNo.PriceSched priceSch, ref BridaNo.Deductions deduction, ref BridaNo.OffTimes offTimes, ref BridaNo.ThisCreditInfo thisCredit, ref double overDraftCredit, ref BridaNo.ReadingsQty meterqty, ref BridaNo.CreditBalance curcreditbalance, ref BridaNo.MeterState mstate)
        {
            //先进行包，DI格式解析
            if (filetodatalist == null)
            {
                return false;
            }
            Dictionary<string, string> dic_setdata = new Dictionary<string, string>();
            BridaNo.CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filetodatalist, ref dic_setdata);
            Dictionary<string, string> dic_readdata = new Dictionary<string, string>();
            if (filefromdatalist != null && filefromdatalist.Count > 0)
            {
                BridaNo.CommDIProtocolManager.GetDetailDIListFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref dic_readdata);
                BridaNo.CommDIProtocolManager.GetMeterStateDataFromSTSCardPackage(filefromdatalist[0].MeterPackDatalist, ref mstate);
            }
            //加载数据
            bool setdataok = BridaNo.CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_OnePriceScheme(dic_setdata, ref clientID, ref meterID, ref priceSch, ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
            BridaNo.CommDIProtocolManager.GetShownDataFromCardData_UserCardSetData_OnePriceScheme(dic_readdata, ref clientID, ref meterID, ref priceSch, ref deduction, ref offTimes, ref thisCredit, ref overDraftCredit);
            if (!setdataok)
            {
                return false;
            }
            // meterqty and curcreditbalance are rebuilt before filling, with appDate defaulting to
            // 1 January 2000 and 12 monthly usage slots.
            meterqty = new BridaNo.ReadingsQty();
            curcreditbalance = new BridaNo.CreditBalance();
            curcreditbalance.appDate = new DateTime(2000, 1, 1);
            curcreditbalance.usedMonthly = new double[12];
            BridaNo.CommDIProtocolManager.GetShownDataFromCardData_UserCardReadData(dic_readdata, ref meterqty, ref curcreditbalance);
            return true;
        }

        /// <summary>
        /// 获取写参数包数据到列表
        /// </summary>
        private static bool GetCardMakeData_SetMeterData(Dictionary<string, string> dic_setdata, ref List<string> setdilist, ref List<string> setdatalist)
        {
            //检验参数
            if (dic_setdata == null || dic_setdata.Count < 1)
            {
                return false;
            }
            // The dictionary is rebuilt in ascending numeric DI order, and the lists below follow
            // that order.
            dic_setdata = SoctListforDI_SetList(dic_setdata);
            setdilist = new List<string>();
            setdatalist = new List<string>();
            //写入数据字段顺序
            foreach (string key_inner in dic_setdata.Keys)
            {
                setdilist.Add(key_inner);
                // Null values become empty strings so both lists stay the same length.
                if (string.IsNullOrEmpty(dic_setdata[key_inner]))
                {
                    setdatalist.Add("");
                }
                else
                {
                    setdatalist.Add(dic_setdata[key_inner]);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a copy of the dictionary ordered by the numeric value of each DI key. Each
        /// sorted value takes the first key found with that value, so when two keys parse to the
        /// same number only one survives.
        /// </summary>
        private static Dictionary<string, string> SoctListforDI_SetList(Dictionary<string, string> sourse)
        {
            Dictionary<string, string>              dic   = new Dictionary<string, string>();
            Dictionary<string, int>                 dic2  = new   Dictionary<string, int>();
            List<int>                 list  = new List<int>();
            foreach (string key in sourse.Keys)
            {
                int di = BridaNo.DataFormatProcessor.HexStringToInt32(key, false);
                list.Add(di);
                dic2.Add(key, di);
            }
            list.Sort();
            for (int i = 0; i < list.Count; i++)
            {
                foreach (string key in   dic2.Keys)
                {
                    if (dic2[key] == list[i])
                    {
                        dic[key] = sourse[key];
                        break;
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Extracts the data field of a frame whose length byte sits 8 bytes after the frame head.
        /// The result is that length byte followed by the data bytes. Frames shorter than 15 bytes
        /// are refused.
        /// </summary>
        private static bool GetIndexPackageDataFromLS645Frame(byte[] frame, ref Byte[] data)
        {
            if (frame.Length < 15)
            {
                return false;
            }
            int    datalen                = frame[Laison645ProtocolBase.FrameHeadBytes.Length + 8];
            data      = new byte[datalen + 1];
            data[0] = (byte)datalen;
            Array.Copy(frame, Laison645ProtocolBase.FrameHeadBytes.Length + 8 + 1, data, 1, datalen);
            return true;
        }

        #region Const_defined
        public TelladorDLL()
        {
        }

        /// <summary>
        /// Fallback date for event-record dates that fail to parse.
        /// </summary>
        protected static DateTime Const_InvalidDate = new DateTime(2000, 1, 1);
        #endregion
    }
}
