/*
 * Loads three comma-separated tables from embedded resources into static lookups that describe
 * data identifiers (DI). InitDI builds them in a fixed order: enum values, then encoding formats,
 * then DI rows, because each DI row resolves its encoding format ID and enum type ID against the
 * two earlier dictionaries, and a missing entry leaves that reference null. Each table's first
 * line is skipped, and rows that fail to parse are dropped. All state is static: each Init call
 * replaces its dictionary and list with new instances, and the eEncodingType and eRateType string
 * and enum lists are built once on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Templates.Properties;

namespace BridaNo
{
    #region Class: DataIdentification

    public class DIParameters
    {
        #region Prop and Constructor
        /// <summary>
        /// Keyed by the enum type ID from column 0 of the enum value table; m_list_DIEnum holds the
        /// same values, sorted.
        /// </summary>
        private static Dictionary<int, DIEnumValue> m_dic_DIEnum = new Dictionary<int, DIEnumValue>();//枚举值数据
        private static List<DIEnumValue> m_list_DIEnum = null;
        /// <summary>
        /// Keyed by encoding format ID; m_list_DIEncodingFormat mirrors its values, sorted.
        /// </summary>
        private static Dictionary<int, DIEncodingFormat> m_dic_DIEncodingFormat = new Dictionary<int, DIEncodingFormat>();//编码格式数据
        private static List<DIEncodingFormat> m_list_DIEncodingFormat = new List<DIEncodingFormat>();
        /// <summary>
        /// Cached lists filled on first call by the eEncodingType and eRateType helpers below;
        /// index i of a string list matches index i of the matching enum list.
        /// </summary>
        private static List<eEncodingType> m_encodingtypelist = null;//解析字符串为枚举
        private static List<string> m_encodingtypestrary = null;
        private static List<eRateType> m_ratetypelist = null;//解析字符串为枚举
        private static string[] m_ratetypestrary = null;
        /// <summary>
        /// Keyed by the DI string exactly as it appears in column 0 of the DI table; m_list_DI
        /// mirrors the values in dictionary enumeration order, unsorted.
        /// </summary>
        private static Dictionary<string, DIIndex> m_dic_DI = new Dictionary<string, DIIndex>();//数据标识及其信息
        private static List<DIIndex> m_list_DI = null;
        #endregion Prop and Constructor

        /// <summary>
        /// Returns false as soon as one table comes out empty, leaving the later tables from any
        /// previous call in place; returns true only when all three hold at least one entry.
        /// </summary>
        public static bool InitDI()
        {
            //用到的枚举类型
            InitItemEnumValue();
            if (m_dic_DIEnum == null || m_dic_DIEnum.Count < 1)
            {
                return false;
            }
            //编码格式字典
            InitDIEncodingFormat();
            if (m_dic_DIEncodingFormat == null || m_dic_DIEncodingFormat.Count < 1)
            {
                return false;
            }
            //数据标识信息
            InitDIDataList();
            if (m_dic_DI == null || m_dic_DI.Count < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null or empty DI, or a DI that was not loaded, yields null; the key match is the
        /// default ordinal, case-sensitive string comparison.
        /// </summary>
        public static DIIndex GetDIIndexByDI(string di)
        {
            if (String.IsNullOrEmpty(di))
            {
                return null;
            }
            if (m_dic_DI == null)
            {
                return null;
            }
            if (!m_dic_DI.ContainsKey(di))
            {
                return null;
            }
            return m_dic_DI[di];
        }

        /// <summary>
        /// Builds the DI table lazily, only if it has never been built; it loads only that table,
        /// so its encoding format and enum lookups see whatever the other two dictionaries hold at
        /// that moment.
        /// </summary>
        public static List<DIIndex> GetDataIdentificationList()
        {
            if (m_list_DI == null)
            {
                InitDIDataList();
            }
            return m_list_DI;
        }

        #region 枚举值数据
        private static void InitItemEnumValue()
        {
            // Both collections are recreated, so a failed or partial load leaves them empty rather
            // than holding old entries.
            m_dic_DIEnum = new Dictionary<int, DIEnumValue>();
            m_list_DIEnum = new List<DIEnumValue>();
            List<string> valuestrlist = new List<string>();
            // The resource text is split on CRLF; if splitting fails or yields nothing, the
            // dictionary stays empty, which InitDI reports as false.
            if (!DataFormatProcessor.StringToList(
                Resources.DIEnumValueFile, "\r\n", ref valuestrlist, 
                true, true))
            {
                return;
            }
            if (valuestrlist == null || valuestrlist.Count < 1)
            {
                return;
            }
            DIEnumValue oEnumValue = null;
            string valuestr = null;
            // Starts at 1 to skip the header row; blank lines are skipped and a row whose parse
            // fails is dropped silently.
            for (int i = 1; i < valuestrlist.Count; i++)
            {
                valuestr = valuestrlist[i];
                if (String.IsNullOrEmpty(valuestr))
                {
                    continue;
                }
                oEnumValue = new DIEnumValue();
                if (StringToObject(valuestr, ref oEnumValue))
                {
                    // Dictionary.Add throws on a repeated ID, so each enum type ID may appear on
                    // only one row.
                    m_dic_DIEnum.Add(oEnumValue.ID, oEnumValue);
                }
            }
            RefreshListByDic_DIEnumValue();
        }

        private static void RefreshListByDic_DIEnumValue()
        {
            // Rebuilds the list from the dictionary under a lock on the dictionary, then sorts it
            // with DIEnumValue's own comparison.
            m_list_DIEnum.Clear();
            lock (m_dic_DIEnum)
            {
                m_list_DIEnum.AddRange(m_dic_DIEnum.Values);
            }
            m_list_DIEnum.Sort();
        }

        /// <summary>
        /// Parses "ID,Name[,Value]", which needs at least two fields with an integer first.
        /// Example: "5,Name,Val" gives ID 5, Name "Name", Value "Val"; "5,Name" gives an empty
        /// Value; "x,Name" returns false.
        /// </summary>
        private static bool StringToObject(string valuestr, ref DIEnumValue enumobj)
        {
            if (String.IsNullOrEmpty(valuestr))
            {
                return false;
            }

            List<string> valuestrlist = null;
            if (!DataFormatProcessor.StringToList(valuestr, ",", ref valuestrlist,true,true))
            {
                return false;
            }
            if (valuestrlist == null || valuestrlist.Count < 2)
            {
                return false;
            }
            // Replaces the caller's object, so the instance created in the loop is discarded.
            enumobj = new DIEnumValue();
            if (!Int32.TryParse(valuestrlist[0], out enumobj.ID))
            {
                return false;
            }
            enumobj.Name = valuestrlist[1];
            if (valuestrlist.Count > 2)
            {
                enumobj.Value = valuestrlist[2];
            }
            else
            {
                enumobj.Value = string.Empty;
            }
            return true;
        }

        /// <summary>
        /// Negative IDs are rejected here, so the -1 marker set by StringToDIItem never matches an
        /// entry.
        /// </summary>
        private static DIEnumValue GetEnumValueTypeByID(int typeid)
        {
            if (typeid < 0)
            {
                return null;
            }
            if (m_dic_DIEnum == null)
            {
                return null;
            }
            if (!m_dic_DIEnum.ContainsKey(typeid))
            {
                return null;
            }
            return m_dic_DIEnum[typeid];
        }
        #endregion 枚举值数据

        #region Init编码格式数据
        /// <summary>
        /// Follows the same pattern as the enum load: fresh collections, header row skipped, blank
        /// or unparsable rows dropped.
        /// </summary>
        private static void InitDIEncodingFormat()
        {
            m_dic_DIEncodingFormat = new Dictionary<int, DIEncodingFormat>();
            m_list_DIEncodingFormat = new List<DIEncodingFormat>();
            List<string> valuestrlist = new List<string>();
            if (!DataFormatProcessor.StringToList(
                Resources.DIEncodingFormatFile, "\r\n", ref valuestrlist, 
                true, true))
            {
                return;
            }
            if (valuestrlist == null || valuestrlist.Count < 1)
            {
                return;
            }
            DIEncodingFormat encodingformatitem = null;
            string valuestr = null;
            for (int i = 1; i < valuestrlist.Count; i++)
            {
                valuestr = valuestrlist[i];
                if (String.IsNullOrEmpty(valuestr))
                {
                    continue;
                }
                if (StringToObject(valuestr, ref encodingformatitem))
                {
                    // A repeated format ID makes Add throw.
                    m_dic_DIEncodingFormat.Add(encodingformatitem.ID, encodingformatitem);
                }
            }
            RefreshListByDic_DIEncodingFormat();
        }

        private static void RefreshListByDic_DIEncodingFormat()
        {
            m_list_DIEncodingFormat.Clear();
            lock (m_dic_DIEncodingFormat)
            {
                m_list_DIEncodingFormat.AddRange(m_dic_DIEncodingFormat.Values);
            }
            m_list_DIEncodingFormat.Sort();
        }

        /// <summary>
        /// Reads column 0 (ID), column 2 (eEncodingType name), column 3 (rate string) and column 4
        /// (length); column 1 is not read. Any failing conversion returns false, though earlier
        /// fields may already be set on the new object.
        /// </summary>
        private static bool StringToObject(string valuestr, ref DIEncodingFormat type)
        {
            if (String.IsNullOrEmpty(valuestr))
            {
                return false;
            }

            List<string> valuestrlist = null;
            if (!DataFormatProcessor.StringToList(
                valuestr, ",", ref valuestrlist, true, true))
            {
                return false;
            }
            if (valuestrlist == null || valuestrlist.Count < 2)
            {
                return false;
            }
            type = new DIEncodingFormat();
            if (!Int32.TryParse(valuestrlist[0], out type.ID))
            {
                return false;
            }
            // The name must match an eEncodingType member exactly, case included.
            if (!GetEnum_eEncodingType(valuestrlist[2], ref type.EncodingFormatType))
            {
                return false;
            }
            // The rate text is matched against the fixed strings of GetStringArray_eRateType, for
            // example "0.1" or "1000".
            if (!GetEnum_eRateType(valuestrlist[3], ref type.RateType))
            {
                return false;
            }
            if (!Int32.TryParse(valuestrlist[4], out type.Length))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for an unknown ID, and callers store that null as the item's
        /// EncodingFormatItem.
        /// </summary>
        private static DIEncodingFormat GetEncodingFormatByID(int encodingid)
        {
            if (m_dic_DIEncodingFormat == null)
            {
                return null;
            }
            if (!m_dic_DIEncodingFormat.ContainsKey(encodingid))
            {
                return null;
            }
            return m_dic_DIEncodingFormat[encodingid];
        }
        #endregion Init编码格式数据

        #region eEncodingType
        /// <summary>
        /// 为方便对eEncodingType操作，先将这些值放入List 
        /// </summary>
        /// <returns></returns>
        public static List<string> GetStringList_eEncodingType()
        {
            // Cached after the first call, so every caller shares the same list instance.
            if (m_encodingtypestrary != null)
            {
                return m_encodingtypestrary;
            }
            // Enum.GetNames and Enum.GetValues both order members by underlying value, so position
            // i here matches position i in GetAllEncodingTypeList.
            string[] encodingtypeary = Enum.GetNames(typeof(eEncodingType));
            m_encodingtypestrary = new List<string>();
            m_encodingtypestrary.AddRange(encodingtypeary);
            return m_encodingtypestrary;
        }

        /// <summary>
        ///为方便对编码格式操作，先将这些值放入List 
        /// </summary>
        /// <returns></returns>
        public static List<eEncodingType> GetAllEncodingTypeList()
        {
            if (m_encodingtypelist != null)
            {
                return m_encodingtypelist;
            }
            m_encodingtypelist = new List<eEncodingType>();
            foreach (eEncodingType item in Enum.GetValues(typeof(eEncodingType)))
            {
                m_encodingtypelist.Add(item);
            }
            return m_encodingtypelist;
        }

        /// <summary>
        /// Looks the name up by list position with a case-sensitive match. An unknown or empty name
        /// returns false and leaves encodingtype unchanged; for example, the name at index 2
        /// returns the enum value at index 2.
        /// </summary>
        public static bool GetEnum_eEncodingType(string encodingtypestr, ref eEncodingType encodingtype)
        {
            if (String.IsNullOrEmpty(encodingtypestr))
            {
                return false;
            }
            List<string> encodingtypestrlist = GetStringList_eEncodingType();
            List<eEncodingType> encodingtypelist = GetAllEncodingTypeList();
            int index = encodingtypestrlist.IndexOf(encodingtypestr);
            if (index > -1)
            {
                encodingtype = encodingtypelist[index];
                return true;
            }
            return false;
        }
        #endregion eEncodingType

        #region eRateType
        /// <summary>
        /// 为方便对字符串操作，先将这些值放入Array 
        /// </summary>
        /// <returns></returns>
        public static string[] GetStringArray_eRateType()
        {
            if (m_ratetypestrary != null)
            {
                return m_ratetypestrary;
            }
            // Seven power-of-ten factors. Position i maps to the i-th eRateType value in ascending
            // underlying-value order, so the enum members must stay in the same order as these
            // strings.
            m_ratetypestrary = new string[] { "0.001", "0.01", "0.1", "1", "10", "100", "1000" };
            return m_ratetypestrary;
        }

        /// <summary>
        ///为方便对枚举值操作，先将这些值放入List 
        /// </summary>
        /// <returns></returns>
        public static List<eRateType> GetAllRateTypeList()
        {
            if (m_ratetypelist != null)
            {
                return m_ratetypelist;
            }
            m_ratetypelist = new List<eRateType>();
            foreach (eRateType item in Enum.GetValues(typeof(eRateType)))
            {
                m_ratetypelist.Add(item);
            }
            return m_ratetypelist;
        }

        /// <summary>
        /// Compares ordinally, ignoring case, against each string: "10" matches index 4 and returns
        /// GetAllRateTypeList()[4], while text such as "0.10" or "1e1" matches nothing and returns
        /// false.
        /// </summary>
        public static bool GetEnum_eRateType(string ratetypestr, ref eRateType ratetype)
        {
            if (String.IsNullOrEmpty(ratetypestr))
            {
                return false;
            }
            string[] strary = GetStringArray_eRateType();
            List<eRateType> ratetypelist = GetAllRateTypeList();
            for (int i = 0; i < strary.Length; i++)
            {
                if (ratetypestr.Equals(strary[i], StringComparison.OrdinalIgnoreCase))
                {
                    ratetype = ratetypelist[i];
                    return true;
                }
            }
            return false;
        }
        #endregion eRateType

        #region Init数据标识
        /// <summary>
        /// 初始化数据标识信息
        /// </summary>
        private static void InitDIDataList()
        {
            // Fresh dictionary and list each run, so a second call rebuilds everything from the
            // resource.
            m_dic_DI = new Dictionary<string, DIIndex>();
            m_list_DI = new List<DIIndex>();
            List<string> valuestrlist = new List<string>();
            if (!DataFormatProcessor.StringToList(
                Resources.DISchemeFile, "\r\n", ref valuestrlist,
                true, true))
            {
                return;
            }
            if (valuestrlist == null || valuestrlist.Count < 1)
            {
                return;
            }
            // Row 0 is the header.
            int rowindex = 1;
            List<string> rowvaluelist = null;
            DIIndex oDataIdentification = null;
            string prevDI = "";
            string currDI = "";
            // Rows sharing a DI are grouped. The first row whose DI differs from the previous row
            // creates a DIIndex from columns 0 to 3, and every accepted row, that first one
            // included, adds one data item to it. Example: three consecutive rows with the same DI
            // give one DIIndex with three items.
            for (int i = rowindex; i < valuestrlist.Count; i++)
            {
                if (String.IsNullOrEmpty(valuestrlist[i]))
                {
                    continue;
                }
                if (!RowToStringList(valuestrlist[i], ref rowvaluelist))
                {
                    continue;
                }
                currDI = rowvaluelist[0];
                //如果当前DI与prevDI不相等。可能由于excel文本类型导致，如020100FF与20100XF，用int转换后为相等
                if (!currDI.Equals(prevDI))
                {
                    oDataIdentification = new DIIndex();
                    oDataIdentification.DI = currDI;
                    oDataIdentification.Name = rowvaluelist[1];
                    oDataIdentification.ReadWriteMode = (eReadWriteMode)DataFormatProcessor.StringToInt(rowvaluelist[2], 0);
                    // Int32.Parse throws on a non-numeric length, unlike the TryParse calls used
                    // elsewhere.
                    oDataIdentification.DataLength = Int32.Parse(rowvaluelist[3]);
                    // If a DI reappears after a different DI, Add throws because the key already
                    // exists.
                    m_dic_DI.Add(currDI, oDataIdentification);
                    prevDI = currDI;
                }
                //加入DI
                if (StringToDIItem(rowvaluelist, ref oDataIdentification))
                {
                    prevDI = currDI;
                }
            }
            RefreshListByDic_DIScheme();
        }

        /// <summary>
        /// Copies the values in dictionary enumeration order; unlike the other two lists, this one
        /// is not sorted.
        /// </summary>
        private static void RefreshListByDic_DIScheme()
        {
            m_list_DI.Clear();
            lock (m_dic_DI)
            {
                m_list_DI.AddRange(m_dic_DI.Values);
            }
        }

        /// <summary>
        /// 将一行字符串转为列表
        /// </summary>
        /// <param name="rowstr"></param>
        /// <param name="rowvaluelist"></param>
        /// <returns></returns>
        private static bool RowToStringList(string rowstr, ref List<string> rowvaluelist)
        {
            if (String.IsNullOrEmpty(rowstr))
            {
                return false;
            }
            rowvaluelist = new List<string>();
            if (!DataFormatProcessor.StringToList(
               rowstr, ",", ref rowvaluelist,
               true, true))
            {
                return false;
            }
            if (rowvaluelist == null || rowvaluelist.Count < 4)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads item columns 4 (index), 5 (name), 6 (encoding format ID), 7 (enum type ID), 8
        /// (start byte) and 9 (start bit). Index and format ID must be integers. A non-numeric enum
        /// ID becomes -1 with no enum lookup, and a non-numeric start byte or bit becomes 0.
        /// Example: fields 4 to 9 "2,Item,7,x,3,4" give ItemIndex 2, EncodingFormatID 7, EnumTypeID
        /// -1, StartIndex_Byte 3 and StartIndex_Bit 4.
        /// </summary>
        private static bool StringToDIItem(List<string> valuestrlist, ref DIIndex discheme)
        {
            if (valuestrlist == null || valuestrlist.Count < 8)
            {
                return false;
            }
            if (discheme == null)
            {
                return false;
            }
            DIItemBase diitem = new DIItemBase();
            diitem.DI = discheme.DI;
            //数据项序号
            if (!Int32.TryParse(valuestrlist[4], out diitem.ItemIndex))
            {
                return false;
            }
            //数据项名称
            diitem.ItemName = valuestrlist[5];
            //数据项编码格式
            if (!Int32.TryParse(valuestrlist[6], out diitem.EncodingFormatID))
            {
                return false;
            }
            // An unknown format ID leaves EncodingFormatItem null, but the item is still added.
            diitem.EncodingFormatItem = GetEncodingFormatByID(diitem.EncodingFormatID);
            //数据项枚举值
            if (!Int32.TryParse(valuestrlist[7], out diitem.EnumTypeID))
            {
                diitem.EnumTypeID = -1;
            }
            else
            {
                diitem.EnumValueItem = GetEnumValueTypeByID(diitem.EnumTypeID);
            }

            if (!Int32.TryParse(valuestrlist[8], out diitem.StartIndex_Byte))
            {
                diitem.StartIndex_Byte = 0;
            }
            if (!Int32.TryParse(valuestrlist[9], out diitem.StartIndex_Bit))
            {
                diitem.StartIndex_Bit = 0;
            }
            // Items are appended in row order, not sorted by ItemIndex.
            discheme.ItemList.Add(diitem);
            return true;
        }
        #endregion Init数据标识
    }
    #endregion Class:DataIdentification
}
