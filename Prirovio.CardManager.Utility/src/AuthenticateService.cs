/*
 * Builds a machine signature from WMI hardware data: the first readable processor ID and the first
 * disk drive's serial number, joined as "processor,disk". If either part is empty, or anything
 * throws, the result is an empty string instead of an error.
 */
using System;
using System.Management;
using System.Linq;


namespace Prirovio.CardManager.Utility
{
    public class AuthenticateService
    {
        public static string GetPCSignature()
        {
            try
            {
                var processorSerial = GetProcessorSerial();
                if (string.IsNullOrEmpty(processorSerial))
                {
                    // This throw only jumps to the catch below, which turns it into an empty
                    // result.
                    throw new Exception("Can not get processor serial");
                }

                var hardDiskSerial = GetHardDiskSerial();
                if (string.IsNullOrEmpty(hardDiskSerial))
                {
                    throw new Exception("Can not get hard disk number");
                }
                // For processor ID "A" and disk serial "B" the result is "A,B".
                return string.Format("{0},{1}", processorSerial, hardDiskSerial);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string GetProcessorSerial()
        {
            try
            {
                ManagementObjectSearcher Mo = new ManagementObjectSearcher("Select * from Win32_processor");
                foreach (ManagementObject MyObject in Mo.Get())
                {
                    try
                    {
                        // A processor whose ProcessorID value is null throws here, and the empty
                        // catch moves on to the next processor.
                        return MyObject.Properties["ProcessorID"].Value.ToString();
                    }
                    catch { }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string GetHardDiskSerial()
        {
            try
            {
                ManagementObjectSearcher objMOS = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

                foreach (var dataObject in objMOS.Get())
                {
                    // Only the first disk is read; a null serial throws into the catch and yields
                    // an empty string.
                    return dataObject["SerialNumber"].ToString();
                }
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
