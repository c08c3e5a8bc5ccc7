/*
 * Builds the command frames sent to a meter or written to a card, each as a new List<byte> with no
 * shared state between calls. Every public builder except GetSetUniqueIdBuffer starts its frame
 * with a fixed one-byte command code. Arguments follow that code. Multi-byte numbers go through
 * Converter.GetBytes with its flag set to true, and dates are sent as day, month and year minus
 * 2000. Most builders catch every exception and return null, so callers must check for null.
 * ResetMeter, GetDeductionsBuffer, GetCreditInfoBuffer and GetSetUniqueIdBuffer let exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template1.Models;
using Template1.Water;
using DateTime = System.DateTime;

namespace Template1.Common
{
    public static class CommandBuilder
    {
        /// <summary>
        /// Produces {33, second, minute, hour}, using only the time of day; for example 14:05:30
        /// gives {33, 30, 5, 14}.
        /// </summary>
        public static List<byte> SetMeterTimeBuffer(DateTime datetime)
        {
            try
            {

                List<byte> returnedBytes = new List<byte>();

                returnedBytes.Add(33);

                // DateTime.MinValue is taken as a failed server read; the throw lands in the catch
                // below, so the caller receives null rather than an exception.
                if (datetime == DateTime.MinValue)
                    throw new Exception("Failed to get Time from server");


                returnedBytes.Add((byte)datetime.Second);
                returnedBytes.Add((byte)datetime.Minute);
                returnedBytes.Add((byte)datetime.Hour);

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Produces {34, day, month, year - 2000, day of week}, where .NET numbers Sunday as 0 and
        /// Saturday as 6. Only years 2000 to 2255 fit the year byte.
        /// </summary>
        public static List<byte> SetMeterDateBuffer(DateTime datetime)
        {
            try
            {
                List<byte> returnedBytes = new List<byte>();

                returnedBytes.Add(34);

                if (datetime == DateTime.MinValue)
                    throw new Exception("Failed to get Date from server");


                returnedBytes.Add((byte)datetime.Day);
                returnedBytes.Add((byte)datetime.Month);
                returnedBytes.Add((byte)(datetime.Year - 2000));
                returnedBytes.Add((byte)((int)datetime.DayOfWeek));

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// A single fixed byte with no try block, since building it cannot fail.
        /// </summary>
        public static List<byte> ResetMeter()
        {
            var returnedBytes = new List<byte>() { 56 };
            return returnedBytes;
        }

        /// <summary>
        /// The command byte 102 is followed by the converter's encoding of meterId; any exception
        /// from the converter yields null.
        /// </summary>
        public static List<byte> GetCardSetMeterIdCommandBuffer(uint meterId)
        {
            try
            {
                var returnedBytes = new List<byte>() { 102 };
                returnedBytes.AddRange(Template1.Models.Converter.GetBytes(meterId, true));

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// The order is clientActivity, clientCat, sewdgeSrv and then the noOfUnits bytes; the
        /// tariff frames further down append the same two client bytes in the opposite order.
        /// </summary>
        public static List<byte> GetCardClientDataCommandBuffer(ClientID client)
        {
            try
            {

                List<byte> returnedBytes = new List<byte>() { 47, client.clientActivity, client.clientCat, client.sewdgeSrv };
                returnedBytes.AddRange(Template1.Models.Converter.GetBytes(client.noOfUnits, true));

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Layout: 48, meterDim, meterOrigin bytes, one byte per meterMan element and then
        /// chargeMode. Each element is cast to byte, keeping its low 8 bits. A null meterMan makes
        /// Enumerable.Select throw, so the method returns null.
        /// </summary>
        public static List<byte> GetCardMeterDataCommandBuffer(MeterID meter)
        {
            try
            {
                var returnedBytes = new List<byte>() { 48 };
                returnedBytes.Add(meter.meterDim);
                returnedBytes.AddRange(Template1.Models.Converter.GetBytes(meter.meterOrigin, true));
                returnedBytes.AddRange(Enumerable.Select(meter.meterMan, s => (byte)s).ToArray());
                returnedBytes.Add(meter.chargeMode);

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Same shape as the meter-id frame but with command byte 49 and the client id.
        /// </summary>
        public static List<byte> GetCardSetClientIdCommandBuffer(uint clientId)
        {

            try
            {
                var returnedBytes = new List<byte>() { 49 };
                returnedBytes.AddRange(Template1.Models.Converter.GetBytes(clientId, true));

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Command byte 50 followed by the converter's bytes for the short department id.
        /// </summary>
        public static List<byte> GetCardSetDepartmentIdCommandBuffer(short departmentId)
        {
            try
            {
                var returnedBytes = new List<byte>() { 50 };
                returnedBytes.AddRange(Template1.Models.Converter.GetBytes(departmentId, true));

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// The overdraft goes to the converter as a double and is not scaled, unlike the fees in
        /// the tariff frames, which are multiplied by 100.
        /// </summary>
        public static List<byte> GetCardResetOverDraftCommandBuffer(double overDraft)
        {
            try
            {
                var returnedBytes = new List<byte>() { 51 };

                returnedBytes.AddRange(Template1.Models.Converter.GetBytes(overDraft, true));

                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A two-byte frame; the grace period byte is passed through unchecked.
        /// </summary>
        public static List<byte> GetCardResetGracePeriodHourCommandBuffer(byte gracePeriod)
        {
            try
            {

                List<byte> returnedBytes = new List<byte>() { 52, gracePeriod };
                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A two-byte frame; warningLimit is sent as given, with no range check.
        /// </summary>
        public static List<byte> GetCardSetLowCreditPercentageCommandBuffer(byte warningLimit)
        {
            try
            {
                List<byte> returnedBytes = new List<byte>() { 53, warningLimit };
                return returnedBytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Layout: 9, each monthStepFees entry ×100, each monthFees entry ×100, perMeterFees ×100,
        /// swgPrice ×100, swgPercent, noOfUnitsIncludedInCalc, bit-mirrored monthFeesOptions, and
        /// then the client pair. Any failure returns null.
        /// </summary>
        public static List<byte> GetTariffPaymentTaxConfigurationBuffer(PriceSched priceSched, ClientID? clientID)
        {
            try
            {
                List<byte> frame = new List<byte> { 9 };

                // Each ushort is widened to uint before it is multiplied, so a fee of 700 becomes
                // 70000 rather than overflowing 16 bits.
                foreach (ushort i in priceSched.monthStepFees)
                {
                    frame.AddRange(Template1.Models.Converter.GetBytes((uint)i * 100, true));
                }

                foreach (ushort i in priceSched.monthFees)
                {
                    frame.AddRange(Template1.Models.Converter.GetBytes((uint)i * 100, true));
                }

                // The type of each product decides how many bytes the converter writes for these
                // two values.
                frame.AddRange(Template1.Models.Converter.GetBytes(priceSched.perMeterFees * 100, true));

                frame.AddRange(Template1.Models.Converter.GetBytes(priceSched.swgPrice * 100, true));

                frame.Add(priceSched.swgPercent);
                frame.Add(priceSched.noOfUnitsIncludedInCalc);

                // Mirrors the option bits so that bit 0 becomes bit 7. For example, 3 ("00000011")
                // becomes "11000000", which is 192. An options value wider than 8 bits yields a
                // longer string, Convert.ToByte then overflows and the method returns null.
                string monthFeesOptions = Convert.ToString(priceSched.monthFeesOptions, 2).PadLeft(8, '0');

                string monthFeesOptionsFormatted = "";

                for (var i = monthFeesOptions.Length - 1; i >= 0; i--)
                {
                    monthFeesOptionsFormatted = monthFeesOptionsFormatted + monthFeesOptions[i];
                }

                frame.Add(Convert.ToByte(monthFeesOptionsFormatted, 2));

                // Appends sewdgeSrv and then clientCat, or 255 and 255 when no client is given.
                if (clientID != null)
                {
                    frame.Add(clientID.Value.sewdgeSrv);
                    frame.Add(clientID.Value.clientCat);
                }
                else
                {
                    frame.Add(255);
                    frame.Add(255);
                }
                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Layout: 178, 0, a flag (0 when skipDeduction is true, otherwise 1), the monthFees bytes,
        /// month and three date bytes. There is no try block, so exceptions reach the caller.
        /// </summary>
        public static List<byte> GetDeductionsBuffer(Deductions deduction, bool skipDeduction = false)
        {
            var returnedBytes = new List<byte>() { 178, 0, (skipDeduction ? (byte)0 : (byte)1) };
            returnedBytes.AddRange(Template1.Models.Converter.GetBytes(deduction.monthFees, true));
            returnedBytes.Add(deduction.month);
            // A month of 0 in appDate means no application date, so three zero bytes are sent and
            // GetSystemDate is not called.
            if (deduction.appDate.mon != 0)
            {
                DateTime tempdatetime = Template1.Models.DateTime.GetSystemDate(deduction.appDate);
                returnedBytes.Add((byte)tempdatetime.Day);
                returnedBytes.Add((byte)tempdatetime.Month);
                returnedBytes.Add((byte)(tempdatetime.Year - 2000));
            }
            else
            {
                returnedBytes.Add((byte)0);
                returnedBytes.Add((byte)0);
                returnedBytes.Add((byte)0);
            }
            return returnedBytes;
        }

        /// <summary>
        /// Layout: 2, the chargeNo bytes, a literal 2 and the chargeAmount bytes. There is no try
        /// block here.
        /// </summary>
        public static List<byte> GetCreditInfoBuffer(ThisCreditInfo creditInfo)
        {
            var returnedBytes = new List<byte>() { 2 };
            returnedBytes.AddRange(Template1.Models.Converter.GetBytes(creditInfo.chargeNo, true));
            returnedBytes.Add(2);
            returnedBytes.AddRange(Template1.Models.Converter.GetBytes(creditInfo.chargeAmount, true));
            return returnedBytes;
        }

        /// <summary>
        /// Layout: 8, three zero bytes, the application date (three bytes), the mirrored 16-bit
        /// pricing value, each aStepMax, each aPrice ×100, an XOR checksum and the client pair. Any
        /// failure returns null.
        /// </summary>
        public static List<byte> GetTariffPaymentTariffConfigurationBuffer(PriceSched priceSched, ClientID? clientID)
        {
            try
            {
                List<byte> frame = new List<byte> { 8, 0, 0, 0 };

                if (priceSched.appDate.mon != 0)
                {
                    DateTime tempdatetime = Template1.Models.DateTime.GetSystemDate(priceSched.appDate);
                    frame.Add((byte)tempdatetime.Day);
                    frame.Add((byte)tempdatetime.Month);
                    frame.Add((byte)(tempdatetime.Year - 2000));
                }
                else
                {
                    frame.Add(0);
                    frame.Add(0);
                    frame.Add(0);
                }

                // Mirrors 16 bits, so pricing 1 becomes "1000000000000000", which is 32768. A
                // value above 65535 gives a longer string, Convert.ToUInt16 then overflows and the
                // method returns null.
                string pricing = Convert.ToString((int)priceSched.pricing, 2).PadLeft(16, '0');

                string pricingFormatted = "";

                for (var i = pricing.Length - 1; i >= 0; i--)
                {
                    pricingFormatted = pricingFormatted + pricing[i];
                }

                frame.AddRange(Template1.Models.Converter.GetBytes(Convert.ToUInt16(pricingFormatted, 2), true));

                // Step limits are sent unscaled, while prices are multiplied by 100 below.
                foreach (uint i in priceSched.aStepMax)
                {
                    frame.AddRange(Template1.Models.Converter.GetBytes(i, true));
                }

                foreach (ushort i in priceSched.aPrice)
                {
                    frame.AddRange(Template1.Models.Converter.GetBytes((uint)i * 100, true));
                }

                // XORs every byte from index 1 through the last price byte, skipping the command
                // byte 8. The client pair is appended afterwards and is not covered. For example,
                // if the bytes after the code are {0, 0, 0, 5, 3}, the checksum is 5 ^ 3 = 6.
                byte checksum = 0;
                for (int i = 1; i < frame.Count; i++)
                {
                    checksum ^= frame[i];
                }
                frame.Add(checksum);

                if (clientID != null)
                {
                    frame.Add(clientID.Value.sewdgeSrv);
                    frame.Add(clientID.Value.clientCat);
                }
                else
                {
                    frame.Add(255);
                    frame.Add(255);
                }
                return frame;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Layout: 5, a 47-byte holiday bitmap and the working-days byte. The bitmap stays all zero
        /// when HolidayDay is null or has no nonzero entry. Any failure returns null.
        /// </summary>
        public static List<byte> GetOfftimesCommandBuffer(OffTimes offTimes)
        {
            try
            {
                List<byte> frame = new List<byte> { 5 };

                var publicHolidaysBuffer = new byte[47];

                if (offTimes.HolidayDay != null && offTimes.HolidayDay.Where(s => s != 0).Count() > 0)
                {
                    List<HolidayModel> holidayData = new List<HolidayModel>();
                    // The loop runs once per nonzero day but reads indexes 0 to n-1 of both arrays
                    // as pairs, so nonzero days are expected at the front. HolidayMonth must be at
                    // least that long; otherwise an exception is thrown and the method returns
                    // null.
                    for (int i = 0; i < offTimes.HolidayDay.Where(s => s != 0).Count(); i++)
                    {
                        holidayData.Add(new HolidayModel()
                        {
                            Month = offTimes.HolidayMonth[i],
                            Day = offTimes.HolidayDay[i]
                        });
                    }

                    var groupedHolidays = holidayData.GroupBy(fvc => fvc.Month).Select(fvd => new { Month = fvd.Key, FriendlyDays = fvd.Select(vd => vd.Day).ToList() }).ToList();

                    // Four zeros plus 12 × 31 day flags make 376 characters, which is exactly 47
                    // bytes.
                    string holidaysBits = "0000";

                    for (var i = 11; i >= 0; i--)
                    {
                        var filterdHolidays = groupedHolidays.Where(f => f.Month == i + 1).FirstOrDefault();

                        for (var j = 30; j >= 0; j--)
                        {
                            if (filterdHolidays != null && filterdHolidays.FriendlyDays.Contains((byte)(j + 1)))
                            {
                                holidaysBits += "1";
                            }
                            else
                            {
                                holidaysBits += "0";
                            }
                        }

                    }
                    // After the reversal, character k stands for month m and day d, with k =
                    // (m-1)*31 + (d-1). Each 8-character chunk is reversed again, so that flag
                    // becomes bit k%8 of byte k/8. For example, month 3 day 2 gives k = 63, which
                    // sets byte 7 to 0x80. Every month gets 31 slots whatever its real length.
                    char[] charArray = holidaysBits.ToCharArray();
                    Array.Reverse(charArray);
                    holidaysBits = new string(charArray);
                    for (int i = 0; i < publicHolidaysBuffer.Length; i++)
                    {
                        string stringBits = new string(holidaysBits.Skip(i * 8).Take(8).Reverse().ToArray()).PadRight(8, '0');
                        publicHolidaysBuffer[i] = Convert.ToByte(Convert.ToInt64(stringBits, 2));
                    }
                }
                frame.AddRange(publicHolidaysBuffer);

                frame.Add(GetWorkingDaysMeter(offTimes.WrkDays));
                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Layout: 6, WStartHr, WEndHr and a fixed 1.
        /// </summary>
        public static List<byte> GetFriendlyTimesCommandBuffer(OffTimes offtimes)
        {
            try
            {
                List<byte> frame = new List<byte> { 6, offtimes.WStartHr, offtimes.WEndHr };
                frame.Add(1);

                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Both bytes are fixed; nothing in this frame depends on input.
        /// </summary>
        public static List<byte> GetEnableMeterBuffer()
        {
            try
            {

                List<byte> frame = new List<byte> { 16, 27 };
                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A single fixed byte; the try cannot fail but keeps the same null-on-failure contract as
        /// the other builders.
        /// </summary>
        public static List<byte> GetCloseValveBuffer()
        {
            try
            {

                List<byte> frame = new List<byte> { 42 };
                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static List<byte> GetOpenValveFrame()
        {
            try
            {

                List<byte> frame = new List<byte> { 43 };
                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static List<byte> GetCheckValveBuffer()
        {
            try
            {

                List<byte> frame = new List<byte> { 54 };
                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The category byte is appended unchanged after 55.
        /// </summary>
        public static List<byte> GetSetCatagoryTypeBuffer(byte catagory)
        {
            try
            {

                List<byte> frame = new List<byte> { 55, catagory };
                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception from GetSetUniqueIdBuffer, such as one from a null id or an id shorter
        /// than 16 characters, is caught here and returns null.
        /// </summary>
        public static List<byte> GetSetUniqueIdCommandBuffer(string uniqueId)
        {
            try
            {
                List<byte> frame = new List<byte> { 37 };
                frame.AddRange(GetSetUniqueIdBuffer(uniqueId));

                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Only the first 16 characters go to Emg1107Utility.StringToByteArray, and two zero bytes
        /// follow. With fewer than 16 characters, Substring throws ArgumentOutOfRangeException, and
        /// nothing here catches it.
        /// </summary>
        public static List<byte> GetSetUniqueIdBuffer(string uniqueId)
        {
            List<byte> frame = new List<byte> { };
            var bytes = Emg1107Utility.StringToByteArray(uniqueId.Substring(0, 16));
            frame.AddRange(bytes);
            frame.Add(0);
            frame.Add(0);

            return frame;
        }


        /// <summary>
        /// Layout: 11, 36 screen slots, a count byte and then 2, 5, 0. A null screens array returns
        /// null.
        /// </summary>
        public static List<byte> GetDisplayScreensBuffer(byte[] screens)
        {
            try
            {

                List<byte> frame = new List<byte> { 11 };
                var displayscreens = new byte[36];
                int count = 0;
                foreach (byte aByte in screens)
                {
                    // Copies values in order until the first one outside 1 to 36 (including 0) or
                    // until all 36 slots are filled; the remaining slots stay 0.
                    if (count <= 35 && aByte >= 1 && aByte <= 36)
                        displayscreens[count] = aByte;
                    else
                        break;
                    count++;
                }

                frame.AddRange(displayscreens);
                // Counts every nonzero input value, including values past the point where copying
                // stopped. For example, {3, 7, 0, 9} fills two slots but sends a count of 3.
                frame.Add((byte)screens.Where(s => s != 0).Count());
                frame.Add(2);
                frame.Add(5);
                frame.Add(0);

                return frame;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Both argument bytes after 10 are fixed at 1.
        /// </summary>
        public static List<byte> GetSetBillingPeriodConfiguration()
        {
            try
            {

                List<byte> bytes = new List<byte> { 10 };
                bytes.Add(0x01);
                bytes.Add(0x01);

                return bytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A fixed argument of 2 after command byte 57.
        /// </summary>
        public static List<byte> GetSetMaxNumberOfMonths()
        {
            try
            {

                List<byte> bytes = new List<byte> { 57 };
                bytes.Add(Convert.ToByte(2));

                return bytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The fixed arguments 15 and 0 follow command byte 58.
        /// </summary>
        public static List<byte> GetSetMonthlyDateToCheckValve()
        {
            try
            {

                List<byte> bytes = new List<byte> { 58 };
                bytes.Add(Convert.ToByte(15));
                bytes.Add(Convert.ToByte(0));

                return bytes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the meter's working-days byte. Output bit 7 is 0 and output bit 6 is the inverse
        /// of input bit 7. Output bits 5 down to 0 are the inverses of input bits 1 up to 6, and
        /// input bit 0 is dropped. For example, 0 gives 127, 255 gives 0, and 2 gives 95.
        /// </summary>
        private static byte GetWorkingDaysMeter(byte wrkdays)
        {
            string workingDays = Convert.ToString(wrkdays, 2).PadLeft(8, '0');
            string newWorkingDays = "0";

            // workingDays[0] is input bit 7, and string index i maps to bit 7 - i, so the loop
            // from 6 down to 1 reads bits 1 to 6.
            newWorkingDays += workingDays[0] == '1' ? '0' : '1';
            for (var i = 6; i >= 1; i--)
            {
                newWorkingDays += workingDays[i] == '1' ? '0' : '1';
            }
            return Convert.ToByte(newWorkingDays, 2);
        }
    }
}
