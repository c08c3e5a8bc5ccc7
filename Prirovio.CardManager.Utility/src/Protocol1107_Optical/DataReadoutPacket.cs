using Prirovio.CardManager.Core.Models.PacketModels;

using System;
using System.Data;
using System.Text;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This packet is sent from the smart meter as a response to any user query like user ID, meter Id,time, receipt sequence number and current balance.
    /// It prints text denoted in this format (someText(TextValue*TextValueunit)) n times
    /// </summary>
    public class DataReadoutPacket : MeterDataPacket
    {
        private DataTable values;
        public DataTable Values { get { return values; } }

        public DataReadoutPacket(byte[] PacketContent) : base(PacketContent)
            {
            values = new DataTable();
            values.Columns.Add("ObisCode");
            values.Columns.Add("Value");
            values.Columns.Add("Unit");


            // Each CRLF-separated line is expected to look like code(value*unit).
            byte[] DataBlock = MeterDataPacket.GetMeterDataPacketDataBlock(PacketContent);
            string StrDataBlock = Encoding.ASCII.GetString(DataBlock, 0, DataBlock.Length);

            string[] dataSplitted = StrDataBlock.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string block in dataSplitted)
            {
                // For "code(value*unit)" the split gives code, value, unit and a trailing empty
                // string. A line with no '(' gives only one piece and is skipped, as is any
                // line that gives fewer than three pieces.
                string[] blockSplitted = block.Split(new char[] { '(', '*', ')' });
                if (blockSplitted.Length < 3)
                    continue;

                string obisCode = blockSplitted[0];
                string valueStr = blockSplitted[1];
                string unitStr = blockSplitted[2];
                values.Rows.Add(obisCode, valueStr, unitStr);
            }
        }

        public static bool CheckDataReadoutPacket(byte[] PacketContent)
        {
            if (!MeterDataPacket.IsValidMeterDataPacket(PacketContent))
                return false;

            return true;
        }

        /// <summary>
        /// True when Portion is StartWith, then a double, then EndWith. For example,
        /// ("1.8.0(12.5*kWh)", "1.8.0(", "*kWh)") returns true.
        /// </summary>
        private static bool TestPortion(string Portion, string StartWith, string EndWith)
        {
            if (!Portion.StartsWith(StartWith))
                return false;

            string valueAndUnitStr = Portion.Substring(StartWith.Length);

            if (!valueAndUnitStr.EndsWith(EndWith))
                return false;

            string valueStr = valueAndUnitStr.Substring(0, valueAndUnitStr.Length - EndWith.Length);
            double value;
            if (!double.TryParse(valueStr, out value))
                return false;

            return true;
        }
    }
}
