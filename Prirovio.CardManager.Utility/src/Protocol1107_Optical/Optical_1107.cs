using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Prirovio.CardManager.Core.Enums.Meter;
using Prirovio.CardManager.Infrastructure;
using System.Text;
using System.IO;

namespace Prirovio.CardManager.Utility.Protocol1107_Optical
{
    /// <summary>
    /// This provides us with the tools to communicate with a 1107 protocol 
    /// optical coupler a read/write data
    /// 
    /// </summary>
    public class Optical_1107
    {
        #region fields
        /// <summary>
        /// One port object is reused across calls; each public operation reconfigures it and closes
        /// it when done, so calls on one instance must not overlap.
        /// </summary>
        private SerialPort serialPort = new SerialPort();
        private string ComPort;
        public static bool IsSingle = false;
        #endregion

        /// <summary>
        /// Constructor that takes the com port number as an argument and initializes the library wrt that com port
        /// </summary>
        /// <param name="comport">com port number</param>
        public Optical_1107(string comport)
        {
            this.ComPort = comport;
        }//ctor

        #region public methods
        /// <summary>
        /// This method is just a test method used for initial development and testing of the serial library to cop
        /// with the protocol, it is not vital for the operation of the library
        /// </summary>
        public void Test()
        {
            //first initialize the serial port
            InitializeSerialPort();

            serialPort.Open();

            //first send the request packet
            byte[] data = { 47, 63, 33, 13, 10 };
            serialPort.Write(data, 0, 5);

            Thread.Sleep(800);          //wait before getting a response

            byte[] buffer = new byte[16];       //receive the identification pkt
            serialPort.Read(buffer, 0, 16);

            Thread.Sleep(200);

            //send the acknowledge packet            
            data = new byte[] { 6, 48, 53, 48, 13, 10 };        //to acknowledge that we need the new data list packet from the meter
            serialPort.Write(data, 0, 6);

            Thread.Sleep(200);

            serialPort.RtsEnable = false;
            serialPort.DtrEnable = false;
            serialPort.BaudRate = 9600;
            serialPort.RtsEnable = true;
            serialPort.DtrEnable = true;

            Thread.Sleep(1000);

            string s = serialPort.ReadExisting();
        }

        /// <summary>
        /// Used to return a data readout packet
        /// </summary>
        public DataReadoutPacket Readout()
        {
            // Even parity here means the port stays 7E1 after the baud switch, unlike the binary
            // exchanges that use 8N1.
            InitializeConnection(Modes.ReadOnly, Parity.Even);

            try
            {
                byte[] buffer = ReadDataPacket();

                if (DataReadoutPacket.CheckDataReadoutPacket(buffer) == false)
                    throw new Exception("Invalid readout packet format");

                DataReadoutPacket d = new DataReadoutPacket(buffer);

                return d;
            }
            finally
            {
                // The port is closed on success and on a bad or timed-out packet.
                serialPort.Close();
            }
        }

        public long GetMeterNo()
        {
            try
            {
                //first initialize the serial port
                InitializeSerialPort();

                if (serialPort.IsOpen == false)
                    serialPort.Open();

                RequestPacket pkt = new RequestPacket();

                byte[] buffer = pkt.ComposePacket();

                serialPort.Write(buffer, 0, buffer.Length);

                // The identification reply is read as exactly 16 bytes; a shorter reply blocks
                // until the 5000 ms read timeout throws.
                buffer = ReadBytesFromPort(16);

                // CheckIdentificationPacket returns -1 for a bad packet, and this method passes
                // that through as the meter number rather than throwing.
                long MeterID = (long)(IdentificationPacket.CheckIdentificationPacket(buffer));

                // The end packet releases the meter so that the next session can start again from
                // the 300 baud request.
                DataEndCommunicationPacket p = new DataEndCommunicationPacket();

                byte[] x = p.ComposePacket();

                serialPort.Write(x, 0, x.Length);

                return MeterID;
            }
            finally
            {
                serialPort.Close();
            }
        }
        /// <summary>
        /// This method reads data with the specified packet until it finishes
        /// </summary>
        /// <param name="UserRequestMeterReplyDataPacket"></param>
        /// <param name="NewDataListPkt"></param>
        /// <returns></returns>
        public byte[] ReadData(UserRequestMeterReplyDataPackets UserRequestMeterReplyDataPacket, out DataNewDataListPacket NewDataListPkt, out long MeterID)
        {


            List<byte> chrs = new List<byte>();
            NewDataListPkt = null;
            MeterID = 0;
            try
            {
                // InitializeConnection returns 0 on any failure, so 0 is treated as a failed
                // handshake and retried once after closing the port and waiting 200 ms.
                MeterID = InitializeConnection(Modes.ReadWrite, Parity.None);
                if (MeterID == 0)
                {
                    serialPort.Close();
                    Thread.Sleep(200);
                    MeterID = InitializeConnection(Modes.ReadWrite, Parity.None);
                }

                //buffer to store the new data list packet
                byte[] buffer = ReadBytesFromPort(53);


                if (DataNewDataListPacket.CheckDataNewDataListPacket(buffer) == false)
                    throw new Exception("Invalid New Data List Packet Format");


                NewDataListPkt = new DataNewDataListPacket(buffer);

                // Live data and the energy and power profiles arrive in one reply, so they take a
                // single request with no record range.
                if (UserRequestMeterReplyDataPacket == UserRequestMeterReplyDataPackets.ReadLivedata || UserRequestMeterReplyDataPacket == UserRequestMeterReplyDataPackets.ReadEnergyProfile || UserRequestMeterReplyDataPacket == UserRequestMeterReplyDataPackets.ReadPowerProfile)
                {
                    DataRequestDataPacket d = new DataRequestDataPacket(UserRequestMeterReplyDataPacket, NewDataListPkt.EndianType);
                    buffer = d.ComposePacket();
                    serialPort.Write(buffer, 0, buffer.Length);

                    Thread.Sleep(100);
                    buffer = ReadDataPacket();

                    if (DataReplyWithDataPacket.CheckDataReplyWithDataPacket(buffer, UserRequestMeterReplyDataPacket) == false)
                        throw new Exception("Invalid Reply With Data Packet Format");

                    DataReplyWithDataPacket replyPacket = new DataReplyWithDataPacket(buffer);
                    DataEndCommunicationPacket p = new DataEndCommunicationPacket();

                    byte[] x = p.ComposePacket();

                    serialPort.Write(x, 0, x.Length);


                    chrs.AddRange(replyPacket.GetPacketInnerData(buffer));
                }
                else
                {
                    // NoOfIterations holds a record count, not a loop count; the loop count is
                    // derived from it below.
                    int NoOfIterations = 0;
                    int RecordsPerIteration = 0;

                    switch (UserRequestMeterReplyDataPacket)
                    {
                        case UserRequestMeterReplyDataPackets.RequestStateRecordsProfile:
                            NoOfIterations = NewDataListPkt.BphRecords;
                            RecordsPerIteration = 31;
                            break;
                        case UserRequestMeterReplyDataPackets.RequestEventsProfile:
                            NoOfIterations = NewDataListPkt.EventRecords;
                            RecordsPerIteration = 24;
                            break;
                        case UserRequestMeterReplyDataPackets.RequestMoneyTransactionProfile:
                            NoOfIterations = NewDataListPkt.MoneyTransactionRecords;
                            RecordsPerIteration = 20;
                            break;
                        case UserRequestMeterReplyDataPackets.RequestLoadSurvayProfile:
                            NoOfIterations = NewDataListPkt.ProfileRecords;
                            // The load survey batch size comes from the meter, and a zero here
                            // would make the division below throw.
                            RecordsPerIteration = NewDataListPkt.MaxProfileRecordsPerPacket;
                            break;
                        case UserRequestMeterReplyDataPackets.RequestConfigurationRecordsProfile:
                            NoOfIterations = NewDataListPkt.ConfigureMeterRecords;
                            RecordsPerIteration = 34;
                            break;
                        default:
                            NoOfIterations = 1;
                            RecordsPerIteration = 1;
                            break;
                    }
                    // Number of batches is the ceiling of records over batch size; for example 70
                    // event records at 24 per batch gives 2 full batches plus 1 for the remainder,
                    // 3 in all.
                    for (int i = 0; i < (NoOfIterations / RecordsPerIteration) + ((NoOfIterations % RecordsPerIteration) > 0 ? 1 : 0); i++)
                    {
                        try
                        {

                            //generate request data packet
                            DataRequestDataPacket d = new DataRequestDataPacket(UserRequestMeterReplyDataPacket, NewDataListPkt.EndianType, i * RecordsPerIteration, ((i + 1) * RecordsPerIteration > NoOfIterations) ? NoOfIterations % RecordsPerIteration : RecordsPerIteration);

                            buffer = d.ComposePacket();

                            serialPort.Write(buffer, 0, buffer.Length);

                            //get reply with data packet
                            buffer = ReadDataPacket();

                            if (DataReplyWithDataPacket.CheckDataReplyWithDataPacket(buffer, UserRequestMeterReplyDataPacket) == false)
                                throw new Exception("Invalid Reply With Data Packet Format");

                            DataReplyWithDataPacket replyPacket = new DataReplyWithDataPacket(buffer);

                            chrs.AddRange(replyPacket.GetPacketInnerData(buffer));
                        }
                        catch (Exception)
                        {
                            // A failed batch stops the loop but keeps the data already collected,
                            // so the result can hold fewer records than the meter reported.
                            break;
                        }
                    }


                    // The end packet is sent even after a partial read so that the meter leaves
                    // the session.
                    DataEndCommunicationPacket p2 = new DataEndCommunicationPacket();

                    byte[] x2 = p2.ComposePacket();

                    serialPort.Write(x2, 0, x2.Length);
                }//else
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The port is closed on every path, including after a handshake failure or an
                // invalid packet.
                serialPort.Close();
            }
            return chrs.ToArray();
        }//ReadData()
        /// <summary>
        /// This method configures a meter with the required commands
        /// </summary>
        /// <param name="Commands"></param>
        /// <returns></returns>
        public bool ConfigureMeter(List<byte[]> Commands, byte[] ConfigurationBuffer, uint MeterId, ushort DepartmentId, ushort OperatorId, Int32 MeterType)
        {
            bool ret = true;
            try
            {
                // A failed write-restricted handshake is retried in read-write mode, not
                // write-restricted mode.
                long retMeterNo = InitializeConnection(Modes.WriteRestricted, Parity.None);

                if (retMeterNo == 0)
                {
                    serialPort.Close();
                    Thread.Sleep(200);
                    retMeterNo = InitializeConnection(Modes.ReadWrite, Parity.None);
                }

                //buffer to store the new data list packet
                byte[] buffer = ReadBytesFromPort(53);


                if (DataNewDataListPacket.CheckDataNewDataListPacket(buffer) == false)
                    throw new Exception("Invalid new data list packet format");


                DataNewDataListPacket pkt = new DataNewDataListPacket(buffer);

                // The meter date is checked through DateTime, so an invalid day or month from the
                // meter throws and the method returns false.
                DateTime t = new DateTime(pkt.Year + 2000, (int)pkt.Month, (int)pkt.Day);

                // Authentication uses the meter's own date from the data list packet, not the
                // local clock.
                DataAuthenticationPacket d = new DataAuthenticationPacket(pkt.EndianType, MeterId, DepartmentId, OperatorId, (byte)t.Day, (byte)t.Month, (byte)(t.Year - 2000));

                buffer = d.ComposePacket();

                serialPort.Write(buffer, 0, buffer.Length);

                buffer = ReadBytesFromPort(4);

                // Authentication must be acknowledged before any command is sent; a refusal ends
                // the session with false.
                if (ResponsePacket.CheckResponsePacket(buffer, true) == false) //check if the response is positive
                    throw new Exception("Invalid response packet format");

                ResponsePacket resp = new ResponsePacket(buffer);

                // The configuration buffer is appended to the caller's list, so the caller's list
                // grows by one entry on every call.
                Commands.Add(ConfigurationBuffer);  //not included with the enum commands
                // Endianness follows the MeterType argument: 0 gives little endian and anything
                // else big endian.
                for (int i = 0; i < Commands.Count; i++)
                {
                    DataCommandPacket pkt2 = new DataCommandPacket(Commands[i], OperatorId, MeterType == 0 ? EndianTypes.LittleEndian : EndianTypes.BigEndian);

                    buffer = pkt2.ComposePacket();
                    serialPort.Write(buffer, 0, buffer.Length);

                    buffer = ReadBytesFromPort(4);
                    // The first check with false validates the reply's format, and the second with
                    // true tells an acknowledgement from a refusal; a malformed reply throws,
                    // while a refusal stops the remaining commands.
                    if (ResponsePacket.CheckResponsePacket(buffer, false) == false) //check if the response is positive
                        throw new Exception("Invalid response packet format");

                    if (ResponsePacket.CheckResponsePacket(buffer, true) == false) //check if the response is positive
                    {
                        ret = false;    //failure
                        break;
                    }
                    ResponsePacket resp2 = new ResponsePacket(buffer);
                }//for each command


                DataEndCommunicationPacket p = new DataEndCommunicationPacket();

                byte[] x = p.ComposePacket();

                serialPort.Write(x, 0, x.Length);
            }//try
            catch (Exception )
            {
                // Every failure, including a timeout or a bad packet, is reported as false and not
                // rethrown.
                ret = false;
            }
            finally
            {
                serialPort.Close();
            }

            return ret;
        }//Configure
        /// <summary>
        /// This method configures a meter with the required commands
        /// </summary>
        /// <param name="Commands"></param>
        /// <returns></returns>
        public bool ConfigureMeter(List<byte[]> Commands, uint MeterNumber, ushort DepartmentId, ushort OperatorId, Int32 MeterType)
        {
            bool ret = true;
            try
            {
                // This overload does not retry the handshake, and its returned meter number is not
                // checked.
                long retMeterNo = InitializeConnection(Modes.WriteRestricted, Parity.None);

                //buffer to store the new data list packet
                byte[] buffer = ReadBytesFromPort(53);


                if (DataNewDataListPacket.CheckDataNewDataListPacket(buffer) == false)
                    throw new Exception("Invalid new data list packet format");


                DataNewDataListPacket pkt = new DataNewDataListPacket(buffer);

                DateTime t = new DateTime(pkt.Year + 2000, (int)pkt.Month, (int)pkt.Day);

                DataAuthenticationPacket d = new DataAuthenticationPacket(pkt.EndianType, MeterNumber, DepartmentId, OperatorId, (byte)t.Day, (byte)t.Month, (byte)(t.Year - 2000));

                buffer = d.ComposePacket();

                serialPort.Write(buffer, 0, buffer.Length);

                buffer = ReadBytesFromPort(4);

                if (ResponsePacket.CheckResponsePacket(buffer, true) == false) //check if the response is positive
                    throw new Exception("Invalid response packet format");

                ResponsePacket resp = new ResponsePacket(buffer);

                for (int i = 0; i < Commands.Count; i++)
                {
                    // Endianness follows the MeterType argument here: 0 gives little endian and
                    // anything else big endian.
                    DataCommandPacket pkt2 = new DataCommandPacket(Commands[i], OperatorId, MeterType == 0 ? EndianTypes.LittleEndian : EndianTypes.BigEndian);

                    buffer = pkt2.ComposePacket();
                    serialPort.Write(buffer, 0, buffer.Length);

                    buffer = ReadBytesFromPort(4);
                    if (ResponsePacket.CheckResponsePacket(buffer, false) == false) //check if the response is positive
                        throw new Exception("Invalid response packet format");

                    if (ResponsePacket.CheckResponsePacket(buffer, true) == false) //check if the response is positive
                    {
                        ret = false;    //failure
                        break;
                    }
                    ResponsePacket resp2 = new ResponsePacket(buffer);
                }//for each command


                DataEndCommunicationPacket p = new DataEndCommunicationPacket();

                byte[] x = p.ComposePacket();

                serialPort.Write(x, 0, x.Length);
            }//try
            catch (Exception )
            {
                ret = false;
            }
            finally
            {
                serialPort.Close();
            }

            return ret;
        }//Configure
        #endregion

        #region private methods
        /// <summary>
        /// Used to init connection for read and write
        /// </summary>
        /// <param name="Mode"></param>
        /// <param name="Parity"></param>
        /// <returns></returns>
        private long InitializeConnection(Modes Mode, Parity Parity)
        {
            try
            {
                //first initialize the serial port
                InitializeSerialPort();

                if (serialPort.IsOpen == false)
                    serialPort.Open();

                RequestPacket pkt = new RequestPacket();

                byte[] buffer = pkt.ComposePacket();

                serialPort.Write(buffer, 0, buffer.Length);

                buffer = ReadBytesFromPort(16);

                long MeterID = (long)(IdentificationPacket.CheckIdentificationPacket(buffer));

                // A malformed identification packet throws, and the catch below turns that into a
                // return of 0.
                if (MeterID == -1)
                    throw new Exception("Invalid identification packet format");

                IdentificationPacket idPkt = new IdentificationPacket(buffer);

                // The acknowledgement tells the meter which mode to enter and to switch to the
                // baud rate it announced in its identification reply.
                AcknowledgementPacket aPkt = new AcknowledgementPacket(idPkt.BaudRate, Mode);

                buffer = aPkt.ComposePacket();

                serialPort.Write(buffer, 0, buffer.Length);
                // delay required to communicate with optical coupler, limited time though
                // if the delay is insufficient, then the device may echo the response though it should answer a different baud rate

                int delayValue;
                // The delay before the baud switch is kept in a file in the working directory and
                // created with 200 ms if absent; a non-numeric first line makes int.Parse throw,
                // which makes the handshake return 0.
                if (!File.Exists("Delay.txt"))
                {

                    StreamWriter writeDelay = File.CreateText("Delay.txt");
                    writeDelay.Write("200");
                    writeDelay.Close();
                }

                // The reader is never closed here, so the file stays open until it is finalized.
                StreamReader readDelay = File.OpenText("Delay.txt");
                delayValue = int.Parse(readDelay.ReadLine());
                Thread.Sleep(delayValue);
                // The port switches only after the acknowledgement has gone out at 300 baud;
                // switching earlier would garble its tail.
                ChangeBaudRateAndParity(idPkt.BaudRate, Parity);


                return MeterID;
            }
            catch (Exception )
            {
                return 0;
            }
        }

        private void WriteComplete(IAsyncResult result)
        {
            ChangeBaudRateAndParity(BaudRates.br300, Parity.Even);
        }

        /// <summary>
        /// this method initializes the serial port to abide by the settings specified by the protocol
        /// </summary>
        private void InitializeSerialPort()
        {
            // Every session starts at 300 baud, 7 data bits and even parity, because the request
            // and identification exchange uses these settings.
            serialPort.BaudRate = 300;
            serialPort.DataBits = 7;
            serialPort.Parity = Parity.Even;
            // Mono implements neither setter (both throw NotImplementedException) and already does
            // what they ask: it keeps null bytes and replaces none that has a parity error.
            if (Type.GetType("Mono.Runtime") == null)
            {
                serialPort.DiscardNull = false;
                serialPort.ParityReplace = (byte)(0);
            }
            serialPort.ReadTimeout = 5000; //5000 milliseconds
            serialPort.RtsEnable = true;
            serialPort.PortName = ComPort;

            // Code page 28591 maps each byte 0 to 255 to the same char, which lets
            // ReadDataPacket's char-to-byte cast recover the raw bytes.
            serialPort.Encoding = Encoding.GetEncoding(28591);
        }//initialize

        /// <summary>
        /// This method reads a response from the pprt, wait until all the response is read
        /// </summary>
        /// <returns></returns>
        private byte[] ReadBytesFromPort(int PacketSize)
        {
            byte[] Buffer = new byte[PacketSize];
            // Read may return fewer bytes than asked for, so reading repeats at the current offset
            // until the buffer is full; a stalled meter ends with a TimeoutException after 5000
            // ms.
            int Ret = serialPort.Read(Buffer, 0, Buffer.Length);
            while (Ret != Buffer.Length)
            {
                Thread.Sleep(200);
                Ret = Ret + serialPort.Read(Buffer, Ret, Buffer.Length - Ret);
            }
            return Buffer;
        }

        //method to read a data packet
        private byte[] ReadDataPacket()
        {
            //read untill we receive a < ETX > character marking the end of a data packet
            string data = serialPort.ReadExisting();

            char[] chars = data.ToCharArray();

            int TimeOuts = 0;       //To prevent waiting forever

            // A data packet is complete when it starts with STX and ends with "!", CR, LF, ETX and
            // one more byte; after 20 polls of 100 ms, about 2 s, whatever has arrived is returned
            // unchecked.
            while ((chars.Length < 6 || chars[0] != (char)2/*STX*/ || chars[chars.Length - 5] != '!' || chars[chars.Length - 4] != '\r' || chars[chars.Length - 3] != '\n' || chars[chars.Length - 2] != (char)3 /*ETX*/) && TimeOuts < 20)
            {
                TimeOuts++;
                Thread.Sleep(100);
                data += serialPort.ReadExisting();

                chars = data.ToCharArray();
            }//do while

            byte[] ret = CharactersArrayToByteArray(chars);

            return ret;
        }//ReadDataPacket()

        private int Get_BaudRateValue(BaudRates baudRate)
        {
            // The baud rate is parsed from the enum name after its 2-character prefix "br", for example
            // "br9600" gives 9600, so every member must follow that naming.
            return int.Parse(baudRate.ToString().Substring(2, baudRate.ToString().Length - 2));
        }//Get_BaudRateValue

        /// <summary>
        /// Changes the serial port configuration to match the new baud rate and parity
        /// </summary>
        /// <param name="baudRate"></param>
        private void ChangeBaudRateAndParity(BaudRates baudRate, Parity parity)
        {
            //change the baud rate
            serialPort.RtsEnable = false;
            serialPort.DtrEnable = false;

            serialPort.BaudRate = Get_BaudRateValue(baudRate);

            serialPort.Parity = parity;

            // Even parity goes with 7 data bits and no parity with 8; the protocol uses these two
            // framings.
            serialPort.DataBits = (parity == Parity.Even) ? 7 : 8;

            serialPort.RtsEnable = true;
            serialPort.DtrEnable = true;
        }//ChangeBaudRateAndParity

        /// <summary>
        /// Converts an array of type character to an array of type byte
        /// </summary>
        /// <param name="chrs"></param>
        /// <returns></returns>
        private byte[] CharactersArrayToByteArray(char[] chrs)
        {
            byte[] bytes = new byte[chrs.Length];

            for (int i = 0; i < chrs.Length; i++)
                bytes[i] = (byte)(chrs[i]);

            return bytes;
        }//CharactersArrayToByteArray
        #endregion

    }//Optical_1107
}
