/*
 * Talks to a serial-port data logger using framed, checksummed commands, and turns its downloaded
 * log memory into table rows. Each command is a 4-byte header plus payload. processCommand sends
 * it with a 16-bit additive checksum appended, waits up to five seconds for a reply, checks the
 * reply's header and checksum, and returns the payload followed by the two checksum bytes.
 * GetSensorData, GetSensorDataH and GetSensorDataMMS3 each read the log pointer and pull memory in
 * chunks into Totalresponselist. They then cut that stream into fixed-size records, which the
 * matching add method decodes into rows for the list set through SetDatalist, SetDatalistH or
 * SetDatalistMMS3. A background thread finds the port by reading the Windows registry and reports
 * connection changes to MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using System.Windows;
using NorlaDor.Properties;
using System.Timers;

namespace NorlaDor
{
    /// <summary>
    /// Holds one SerialPort plus parsing state shared by the download methods: sensorDataIndex,
    /// sensorDataBytesToRead and Totalresponselist. Two downloads running at once on one instance
    /// would interleave that state.
    /// </summary>
    internal class QuamerixDevice : IDisposable
    {
        #region : Constant and private Members :

        /// <summary>
        /// Binary readings are stored as signed hundredths; dividing by this turns a raw 2330 into
        /// 23.30.
        /// </summary>
        private const int decimalConversionFactor = 100;
        /// <summary>
        /// Size of the receive buffer in processCommand and of the probe frame in findDevicePort.
        /// The largest reply, 4 header bytes + 255 payload bytes + 2 checksum bytes = 261, fits in
        /// it.
        /// </summary>
        private const int maxDataByteLength = 300;
        /// <summary>
        /// Chunk size for MMS3 memory reads, and the length above which processDataMMS3
        /// re-synchronises a candidate record on its header bytes.
        /// </summary>
        private const int maxDataByteLengthMMS3 = 80;
        private const byte defaultDataLength = 0x00;
        /// <summary>
        /// Header size of every frame: start marker, command code, payload length, and a byte that
        /// must be zero in a good reply. For commands without payload it is also the index where
        /// the checksum is written.
        /// </summary>
        private const int serialCommandLength = 4;
        /// <summary>
        /// processCommand returns the payload followed by these two checksum bytes, so every caller
        /// stops copying at Count - 2.
        /// </summary>
        private const int checkSumBytesCount = 2;
        private const int maxByteLengthForSensorValue = 64;           //used in existing QuamerixMms device
        private const int maxByteLengthForSensorValueMMS3 = 80;       //used in new QuamerixMMS3 device
        private const int maxSensorModes = 16;                        //maximum sensor cycles used in QuamerixMMS3
        private const string byteFormat = "X2";

        /// <summary>
        /// Collects the payload of every memory read made during one download. Each GetSensorData*
        /// method clears it first and its matching process method consumes it afterwards.
        /// </summary>
        private System.Collections.Generic.List<byte> Totalresponselist = new System.Collections.Generic.List<byte>();
        /// <summary>
        /// Receives DeviceConnected and DeviceDisConnected calls, including calls from the
        /// background watcher thread.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Row targets for the three decoders. While a target is null, rows decoded for it are
        /// dropped.
        /// </summary>
        private DataGridBindingList<QuamerixData> dataList;
        private DataGridBindingList<QuamerixData> dataListMMS3;
        private DataGridBindingList<QuamerixDataH> dataListH;

        /// <summary>
        /// Background watcher started by checkDevicePort. A new one starts only when this one is
        /// null or not in the Running state.
        /// </summary>
        private System.Threading.Thread thread;

        /// <summary>
        /// COM port name read from the registry by chkIfDeviceConnected and used by ConnectPort.
        /// The initial value applies only until a registry lookup succeeds.
        /// </summary>
        internal string PortName = "com1";

        /*upon connection of device this value will be changed to actual port*/
        internal string connectedPort = "";
        /// <summary>
        /// Set from the fourth header byte when a reply's header does not match the sent command;
        /// otherwise left as it was.
        /// </summary>
        internal HWErrorCodes HwErrorCodeValue = HWErrorCodes.NO_ERROR;
        /// <summary>
        /// Outcome of the last processCommand call. It is NoCommunication until a reply arrives,
        /// Success or Error after the checksum test, and ResponseError for a bad header.
        /// </summary>
        internal SerialData SerialCommunicationStatus = SerialData.NoCommunication;
        /// <summary>
        /// Hex text of every byte read in the last exchange, including bytes drained after the
        /// frame.
        /// </summary>
        internal string RecievedDataString = string.Empty;
        /// <summary>
        /// Hex text of the last frame sent, checksum included.
        /// </summary>
        internal string SentCommand = string.Empty;
        /// <summary>
        /// Five-second timer whose Elapsed handler sets ReadTimeOutFlag; processCommand polls that
        /// flag while it waits for reply bytes.
        /// </summary>
        private System.Timers.Timer ReadTimeOutTimer;
        private string strBefore;
        private string strAfter;
        /// <summary>
        /// Runs on a thread-pool thread when the five seconds pass. Setting the flag ends the
        /// waiting loop in processCommand.
        /// </summary>
        internal void ReadTimeOutFlagStatus(object sender, ElapsedEventArgs e)
        {
            ReadTimeOutFlag = true;
        }
        /// <summary>
        /// Assembly buffer for one binary record (7 to 21 bytes) or one 64-byte text record.
        /// processData and processDataH both use it, so its contents belong to whichever method ran
        /// last.
        /// </summary>
        private byte[] sensorData = new byte[maxByteLengthForSensorValue];
        /// <summary>
        /// Assembly buffer for one 80-byte MMS3 record in processDataMMS3.
        /// </summary>
        private byte[] sensorDataMMS3 = new byte[maxByteLengthForSensorValueMMS3];
        /// <summary>
        /// Write position inside the current record. It persists across memory chunks, so a record
        /// split over two reads is joined. It resets to 0 at each download start and after each
        /// finished record.
        /// </summary>
        private int sensorDataIndex = 0;
        /// <summary>
        /// Length of the current record once its mode is known. It is 0 before that, and 0 never
        /// matches the index because the index is at least 1 when compared.
        /// </summary>
        private int sensorDataBytesToRead = 0;
        /// <summary>
        /// Record length for each binary mode, indexed by the Mode value from getMode. For example,
        /// Aquant (4) and Wme (5) records are 7 bytes and Tlog (11) is 21 bytes. The 16 entries
        /// cover every index getMode can return, 0 to 12.
        /// </summary>
        private readonly int[] sensorModeBytes = 
        {
            15, 15, 15, 15, 7, 7, 15, 15, 15, 14, 15, 21, 15, 15, 15, 15
        };
        /// <summary>
        /// Every text-format record is 64 bytes whatever its mode, which equals the size of
        /// sensorData.
        /// </summary>
        private readonly int[] sensorModeBytesH =
        {
            64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64
        };

        /// <summary>
        /// Every MMS3 record is 80 bytes whatever its mode, which equals the size of
        /// sensorDataMMS3.
        /// </summary>
        private readonly int[] sensorModeBytesMMS3 =
        {
            80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80
        };

        /// <summary>
        /// Shared by probing, the registry watcher, ConnectPort and every command.
        /// chkIfDeviceConnected sets it to null on disconnect, and processCommand reports a null
        /// port as disconnected.
        /// </summary>
        private SerialPort serialPort = new SerialPort();

        /// <summary>
        /// Parsed with the invariant culture each time a port is configured.
        /// </summary>
        internal string BaudRate = "19200";

        #endregion


        #region : Public Members :

        /// <summary>
        /// Static scratch value written by getModeH and getModeMMS3, so it is shared by every
        /// instance and thread.
        /// </summary>
        public static int intMode;
        /// <summary>
        /// Static copy of the last timestamp produced by getDateTimeH.
        /// </summary>
        public static DateTime oDate;
        /// <summary>
        /// Reset to false before each wait in processCommand and set to true by the timer.
        /// </summary>
        public bool ReadTimeOutFlag = false;
        #endregion


        #region : Constructor :

        /// <summary>
        /// Creates the 5000 ms read timer and tells the window the device starts disconnected. No
        /// port is opened here; that happens in chkIfDeviceConnected or ConnectPort.
        /// </summary>
        internal QuamerixDevice(MainWindow mainwindow)
        {
            mainWindow = mainwindow;
            ReadTimeOutTimer = new System.Timers.Timer(5000);
            ReadTimeOutTimer.Elapsed += ReadTimeOutFlagStatus;
            mainWindow.DeviceDisConnected();
        }

        #endregion


        #region : Main Application Service Methods :

        #region LOG

        /// <summary>
        /// Sends SET_LOG_PARAMETERS_CMD with an 8-byte payload (length byte 8, high byte 0) and
        /// returns up to the first 8 payload bytes of the reply. LogParambytes must hold at least 8
        /// bytes. The result stays all zeros when no valid reply came.
        /// </summary>
        internal byte[] setLogParameters(byte[] LogParambytes)
        {
            // Fifteen bytes leave room for the 12 frame bytes and the checksum that processCommand
            // writes at indexes 12 and 13.
            byte[] commandBytes = new byte[15];

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.SET_LOG_PARAMETERS_CMD;
            commandBytes[2] = 0x08; //8
            commandBytes[3] = 0x00; //0

            for (int i = 0; i < 8; i++)
            {
                commandBytes[i + 4] = LogParambytes[i];
            }
            var response = processCommand(commandBytes, 12, false); //4 + 8
            var LogParamResponse = new byte[8];

            if (response.Count > 0)
            {
                // Stops at the payload end so the checksum pair is never copied, and at 8 so a
                // longer payload cannot overrun the array.
                for (int j = 0; j < response.Count - checkSumBytesCount && j < LogParamResponse.Length; j++)
                {
                    LogParamResponse[j] = response[j];
                }
            }
            return LogParamResponse;
        }

        /// <summary>
        /// Sends USB_GET_LOGGING_STATUS without payload and stores the first reply byte in
        /// Logstatus[0]. On failure the array is left untouched and false is returned.
        /// </summary>
        internal Boolean GetLoggingStatus(byte[] Logstatus)
        {
            byte[] commandBytes = new byte[10]; //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.USB_GET_LOGGING_STATUS;
            commandBytes[2] = 0x00; //0
            commandBytes[3] = 0x00; //0

            var response = processCommand(commandBytes, serialCommandLength, false);
            if (response.Count > 0)
            {
                Logstatus[0] = response[0];
            }
            // A non-empty list means the header matched and the checksum passed: processCommand
            // only fills the list after a good header and clears it on a checksum mismatch.
            return response.Count > 0;
        }

        /// <summary>
        /// Sends STOP_LOGGING_CMD without payload. It returns true only for a reply whose header
        /// and checksum were valid.
        /// </summary>
        internal Boolean StopLogging()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.STOP_LOGGING_CMD;
            commandBytes[2] = 0x00; //0
            commandBytes[3] = 0x00; //0
            var response = processCommand(commandBytes, serialCommandLength, false);

            return response.Count > 0;
        }

        /// <summary>
        /// Sends GET_ADC_COUNT_COMMAND with a one-byte channel payload and copies the first two
        /// reply bytes into AdcCountsBytes, which must hold at least two. A non-empty reply always
        /// contains at least the two checksum bytes, so both indexes exist.
        /// </summary>
        internal Boolean GetADCCounts(byte AdcChannel, byte[] AdcCountsBytes)
        {
            byte[] commandBytes = new byte[10]; //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.GET_ADC_COUNT_COMMAND;
            commandBytes[2] = 0x01; //1
            commandBytes[3] = 0x00; //0
            commandBytes[4] = AdcChannel;

            // Frame length 5 is the header plus the channel byte, so the checksum lands at indexes
            // 5 and 6 of the 10-byte buffer.
            var response = processCommand(commandBytes, serialCommandLength + 1, false); ;

            if (response.Count > 0)
            {
                AdcCountsBytes[0] = response[0];
                AdcCountsBytes[1] = response[1];
            }
            return response.Count > 0;
        }

        #endregion


        #region : Device Specific Methods :

        /// <summary>
        /// Marks the device disconnected and starts chkIfDeviceConnected on a new thread unless a
        /// watcher is already running. Called after serial exceptions, when the port is found
        /// closed, and after a shutdown command.
        /// </summary>
        private void checkDevicePort()
        {
            if ((thread == null) || (thread.ThreadState != System.Threading.ThreadState.Running))
            {
                connectedPort = "";
                mainWindow.DeviceDisConnected();
                thread = new Thread(new ThreadStart(chkIfDeviceConnected));
                thread.Start();
                thread.Name = "ThreadCheckingDevicePort";
            }
        }

        /// <summary>
        /// Probes every serial port with GET_SERIALNUM_CMD until one answers with a payload, then
        /// reports it connected. The outer loop ends only on success. It sleeps 10 s after each
        /// full pass, including the successful one, so it returns about 10 s after finding the
        /// device.
        /// </summary>
        private void findDevicePort()
        {
            bool notFound = true;
            serialPort.BaudRate = int.Parse(BaudRate, CultureInfo.InvariantCulture);
            serialPort.DataBits = 8;
            serialPort.StopBits = System.IO.Ports.StopBits.One;
            serialPort.Parity = System.IO.Ports.Parity.None;
            // One 300-byte frame buffer is reused for every probe; processCommand writes the
            // checksum at indexes 4 and 5 each time.
            byte[] commandBytes = new byte[maxDataByteLength];
            while (notFound)
            {
                // The port list is re-read on every pass, so ports that appear later are tried
                // too.
                string[] ports = SerialPort.GetPortNames();
                commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
                commandBytes[1] = (byte)HardwareCommands.GET_SERIALNUM_CMD;
                commandBytes[2] = 0x00; //0
                commandBytes[3] = 0x00; //0
                foreach (string port in ports)
                {
                    try
                    {
                        // The same SerialPort object is reused, and it must be closed before
                        // PortName can change.
                        if (serialPort.IsOpen)
                        {
                            serialPort.Close();
                        }
                        serialPort.PortName = port;
                        serialPort.Open();
                        var response = processCommand(commandBytes, serialCommandLength, false);
                        // More than the two checksum bytes means the device answered with a real
                        // payload, not just an empty frame.
                        if (response.Count > checkSumBytesCount)
                        {
                            notFound = false;
                            mainWindow.DeviceConnected();
                            connectedPort = port;
                            break;
                        }
                        else
                        {
                            serialPort.Close();
                        }
                    }
                    catch (System.SystemException ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
                Thread.Sleep(10000);   //try again in 10s
            }
        }
        /// <summary>
        /// Decides connection state from the registry instead of by talking to the device. It reads
        /// the first device listed under the usbser service. Only when that entry's second path
        /// segment equals the fixed ID string does it look up the assigned COM port and open it.
        /// Any other ID, an absent key or any exception leaves connectedPort empty and serialPort
        /// null.
        /// </summary>
        internal void chkIfDeviceConnected()
        {
            // Three null slots: if the registry value is absent, PortNumbers[1] stays null,
            // string.Equals returns false, and the else branch reports disconnected.
            string[] PortNumbers = new string[3];

            try
            {
                // USB Connection Monitoring. This will be executed for 2nd to nth time connection.
                RegistryKey rkEnum = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\usbser\Enum");
                if (rkEnum != null)
                {
                    var keyName = rkEnum.GetValue("0");
                    // The value is a backslash-separated instance path. For a value A\B\C, index 1
                    // is B and index 2 is C. A value with only one segment makes the index below
                    // throw, and the outer catch handles it.
                    if (keyName != null) PortNumbers = keyName.ToString().Split('\\');
                    rkEnum.Close();
                }

                if (string.Equals(PortNumbers[1], @"VID_14F0&PID_0009", StringComparison.OrdinalIgnoreCase))
                {
                    // Builds the Device Parameters key for that device instance under the USB
                    // enumeration tree, where the assigned port name is stored.
                    string FullPortName = @"SYSTEM\CurrentControlSet\Enum\USB\" + PortNumbers[1] + "\\" + PortNumbers[2] + "\\Device Parameters";
                    rkEnum = Registry.LocalMachine.OpenSubKey(FullPortName);
                    if (rkEnum != null)
                    {
                        // If the PortName value is absent, ToString throws and the outer catch
                        // marks the device disconnected.
                        PortName = rkEnum.GetValue("PortName").ToString();
                        rkEnum.Close();
                    }

                    // Reopens only when the registry port differs from the connected one, so
                    // repeated watcher runs leave an already open port alone.
                    if (!PortName.Equals(connectedPort))
                    {
                        // serialPort is null after an earlier disconnect in this method, so a
                        // fresh instance is created.
                        if (serialPort == null)
                        {
                            serialPort = new SerialPort();
                        }
                        else if (serialPort.IsOpen)
                        {
                            serialPort.Close();
                        }
                        serialPort.PortName = PortName;
                        serialPort.BaudRate = int.Parse(BaudRate, CultureInfo.InvariantCulture);
                        serialPort.DataBits = 8;
                        serialPort.StopBits = System.IO.Ports.StopBits.One;
                        serialPort.Parity = System.IO.Ports.Parity.None;
                        // Open throws if the port is busy or gone. connectedPort then stays
                        // unchanged, and the outer catch resets state.
                        serialPort.Open();
                        mainWindow.DeviceConnected();
                        connectedPort = PortName;
                    }
                }
                else
                {
                    // A different or absent device: clear the port, notify the window, and drop
                    // the SerialPort so later commands see null and report disconnected.
                    connectedPort = "";
                    mainWindow.DeviceDisConnected();
                    try
                    {
                        if (serialPort != null && serialPort.IsOpen)
                        {
                            serialPort.Close();
                        }
                    }
                    catch (Exception) { }
                    serialPort = null;
                }
            }
            catch (Exception)
            {
                connectedPort = "";
                mainWindow.DeviceDisConnected();
                try
                {
                    if (serialPort != null && serialPort.IsOpen)
                    {
                        serialPort.Close();
                    }
                }
                catch (Exception) { }
                serialPort = null;
            }
        }

        /// <summary>
        /// Sends one frame and reads one reply. The command array must be at least commandLength +
        /// 2 long, because the checksum is written at commandLength and commandLength + 1. With
        /// receiveOnly set, nothing is sent and only the reply wait happens. Returns the reply
        /// payload followed by its two checksum bytes. It returns an empty list on timeout, bad
        /// header, checksum mismatch, null or closed port, or I/O error; SerialCommunicationStatus
        /// distinguishes these cases.
        /// </summary>
        private List<byte> processCommand(byte[] command, int commandLength, bool receiveOnly)
        {
            byte[] checkSumBytes = new byte[2];
            // For the frame 02 42 00 00 the byte sum is 0x44, so 44 00 is appended, low byte
            // first.
            checkSumBytes = checkSum(commandLength, command);

            command[commandLength] = checkSumBytes[0];
            command[commandLength + 1] = checkSumBytes[1];

            List<byte> responseDataList = new List<byte>();

            byte[] responseData = new byte[maxDataByteLength];
            SerialCommunicationStatus = SerialData.NoCommunication;
            
            if (Settings.Default.TemperatureInCelsius)
            {
                strBefore = DateTime.Now.ToString(Resources.DateTimeCustomFormatWithSeconds_metric);
            }
            else
            {
                strBefore = DateTime.Now.ToString(Resources.DateTimeCustomFormatWithSeconds);
            }

            // A null port only comes from chkIfDeviceConnected's disconnect path. This branch just
            // reports it and does not start a watcher.
            if (serialPort == null)
            {
                connectedPort = "";
                mainWindow.DeviceDisConnected();
                return responseDataList;
            }

            if (serialPort.IsOpen)
            {
                var oStringBuilder = new StringBuilder();
                try
                {
                    if (!receiveOnly)
                    {
                        // Discards stale input so a late reply to an earlier command is not
                        // mistaken for this one's.
                        serialPort.DiscardInBuffer();
                        serialPort.RtsEnable = false;
                        SentCommand = byteArrayToString(command, commandLength + checkSumBytesCount);
                        oStringBuilder.Append("-->").Append(DateTime.Now.ToShortDateString()).Append(' ').Append(DateTime.Now.ToShortTimeString()).Append(" : ");
                        // The password frame is logged as a placeholder instead of its bytes.
                        oStringBuilder.AppendLine(command[1] == (byte)HardwareCommands.ACCEPT_PASSWORD_CMD ? "[password command]" : SentCommand);


                        // These 200 ms limits apply to each Write and ReadByte call; the
                        // five-second timer only bounds the wait for the first bytes.
                        serialPort.WriteTimeout = 200;
                        serialPort.ReadTimeout = 200;
                        serialPort.Write(command, 0, commandLength + checkSumBytesCount);
                    }
                    int count = 0;
                    ReadTimeOutFlag = false;
                    ReadTimeOutTimer.Enabled = true;
                    ReadTimeOutTimer.Start();
                    // Loops until more than 5 bytes are buffered or the timer fires. Six bytes is
                    // the smallest complete reply: 4 header bytes plus 2 checksum bytes.
                    while (!ReadTimeOutFlag)
                    {
                        if (serialPort.BytesToRead > 5)
                        {
                            break;
                        }

                        count = count + 1;
                    }
                    ReadTimeOutTimer.Stop();
                    ReadTimeOutTimer.Enabled = false;
                    int dataCounter = 0;
                    // Tested again because the loop also exits on timeout. With 5 or fewer bytes
                    // buffered nothing is read, an empty list is returned, and the status stays
                    // NoCommunication.
                    if (serialPort.BytesToRead > 5)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            responseData[i] = (byte)serialPort.ReadByte();
                            dataCounter++;
                        }
                        // A good reply starts with START_OF_MSG, echoes the sent command code and
                        // has zero in the fourth byte. In receiveOnly mode the echo is still
                        // compared with command[1].
                        if (responseData[0] == (byte)HardwareCommands.START_OF_MSG && responseData[1] == command[1] && responseData[3] == 0x00)
                        {
                            // Reads responseData[2] payload bytes plus 2 checksum bytes and adds
                            // each to the result. A length of 4, for example, reads 6 bytes into
                            // indexes 4 to 9. A ReadByte that exceeds 200 ms throws into the catch
                            // below.
                            for (int i = 0; i < (responseData[2] + checkSumBytesCount); i++)
                            {
                                responseData[i + 4] = (byte)serialPort.ReadByte();
                                dataCounter++;
                                responseDataList.Add(responseData[i + 4]);
                            }
                            // The checksum covers the header and payload, 4 + length bytes, the
                            // same rule used when sending.
                            checkSumBytes = checkSum(4 + responseData[2], responseData);
                            if ((responseData[4 + responseData[2]] != checkSumBytes[0]) || (responseData[5 + responseData[2]] != checkSumBytes[1]))
                            {
                                // Clearing on mismatch gives callers the same empty result as no
                                // reply at all.
                                responseDataList.Clear();
                                SerialCommunicationStatus = SerialData.Error;
                            }
                            else
                            {
                                SerialCommunicationStatus = SerialData.Success;
                            }
                        }
                        else
                        {
                            SerialCommunicationStatus = SerialData.ResponseError;
                            // The fourth header byte is stored as the device's error code.
                            HwErrorCodeValue = (HWErrorCodes)responseData[3];
                        }


                        if (Settings.Default.TemperatureInCelsius)
                        {
                            strAfter = DateTime.Now.ToString(Resources.DateTimeCustomFormatWithSeconds_metric);
                        }
                        else
                        {
                            strAfter = DateTime.Now.ToString(Resources.DateTimeCustomFormatWithSeconds);
                        }
                        // Copies trailing bytes into the log buffer, up to 300 bytes in all, then
                        // discards the rest so nothing is left to prefix the next reply.
                        while (serialPort.BytesToRead > 0 && dataCounter < responseData.Length)
                        {
                            responseData[dataCounter] = (byte)serialPort.ReadByte();
                            dataCounter++;
                        }
                        serialPort.DiscardInBuffer();
                        RecievedDataString = byteArrayToString(responseData, dataCounter);
                        oStringBuilder.Append("<--").Append(DateTime.Now.ToShortDateString()).Append(' ').Append(DateTime.Now.ToShortTimeString()).Append(" : ");
                        oStringBuilder.AppendLine(RecievedDataString);
                    }
                }
                catch (SystemException ex)
                {
                    Trace.WriteLine(ex.Message);
                    // Read and write timeouts or port errors restart the background port watcher.
                    checkDevicePort();
                }
                finally
                {
					// Appends the exchange to LogData.txt in the entry assembly's folder on every
					// call with an open port, even after an exception.
					File.AppendAllText(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\LogData.txt", oStringBuilder.ToString());
                }
            }
            else
            {
               Trace.WriteLine("Port not open!");
                // Reached when the port was closed underneath; the watcher reopens it if the
                // registry still lists the device.
                checkDevicePort();
            }

            return responseDataList;
        }

        /// <summary>
        /// 16-bit additive checksum over the first dataLen bytes, returned low byte first. Only the
        /// low 16 bits are kept, so a sum of 0x1234 gives 34 12. If data is shorter than dataLen,
        /// FF FF is returned instead of reading past the end.
        /// </summary>
        private static byte[] checkSum(int dataLen, byte[] data)
        {
            byte[] checkSumBytes = new byte[2];
            if (data.Length < dataLen)
            {
                checkSumBytes[0] = 0xFF;
                checkSumBytes[1] = 0xFF;
                return checkSumBytes;
            }
            int checkSum = 0x0000;
            for (int i = 0; i < dataLen; i++)
            {
                checkSum += data[i];
            }
            checkSumBytes[0] = (byte)(checkSum & 0x00ff);
            checkSumBytes[1] = (byte)((checkSum & 0xff00) >> 8);
            return checkSumBytes;
        }

        /// <summary>
        /// Formats the first length bytes as two-digit upper-case hex, each followed by a space; 02
        /// 4A becomes "02 4A ".
        /// </summary>
        private static string byteArrayToString(byte[] array, int length)
        {
            var strBuilder = new StringBuilder(length * 2);
            for (int i = 0; i < length; i++)
            {
                strBuilder.Append(array[i].ToString(byteFormat, CultureInfo.InvariantCulture)).Append(' ');
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Reads the 4-byte log pointer and reports whether it is beyond 1024. Example: bytes 00 05
        /// 00 00 build 0x0500 = 1280, so the result is true. A failed read leaves all four bytes
        /// zero, which gives 0 and false.
        /// </summary>
        internal bool IsDataAvailableToDownLoad()
        {
            byte[] currentLogPointer = getLogPointer();

            int noOfBytesStored = 0;
            // Shifting in bytes [3] down to [0] assembles a little-endian 32-bit value.
            noOfBytesStored = (noOfBytesStored << 8) + currentLogPointer[3];
            noOfBytesStored = (noOfBytesStored << 8) + currentLogPointer[2];
            noOfBytesStored = (noOfBytesStored << 8) + currentLogPointer[1];
            noOfBytesStored = (noOfBytesStored << 8) + currentLogPointer[0];
            int StartAddrr = 1024;
            if (noOfBytesStored <= StartAddrr)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits Totalresponselist into binary records. After four bytes, the mode in byte 2 picks
        /// the record length from sensorModeBytes; once that many bytes are in, addSensorData
        /// decodes the record and the index resets. Example: byte 2 = 0x14 gives mode 4, a 7-byte
        /// record. An incomplete last record stays in sensorData until the next download resets the
        /// index.
        /// </summary>
        private void processData()
        {
            if (Totalresponselist.Count > 0)
            {
                for (int i = 0; i < Totalresponselist.Count; i++)
                {
                    sensorData[sensorDataIndex] = Totalresponselist[i];
                    sensorDataIndex++;

                    if (sensorDataIndex == 4)
                    {
                        // Byte 2 carries the mode in bits 0 to 3. getDateTime only uses bits 5 and
                        // up of bytes 2 and 3, so these low bits are free for the mode and the
                        // unit flag.
                        sensorDataBytesToRead = sensorModeBytes[(int)getMode(sensorData[2])];
                    }

                    if (sensorDataIndex == sensorDataBytesToRead)
                    {
                        addSensorData(sensorData);
                        sensorDataIndex = 0;
                        sensorDataBytesToRead = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same splitting for 64-byte text records. The mode is read once 58 bytes are in, from the
        /// letters at 55 to 57, and every mode gives 64 bytes. In effect the stream is cut into
        /// consecutive 64-byte slices.
        /// </summary>
        private void processDataH()
        {
            if (Totalresponselist.Count > 0)
            {
                for (int i = 0; i < Totalresponselist.Count; i++)
                {
                    sensorData[sensorDataIndex] = Totalresponselist[i];
                    sensorDataIndex++;

                    if (sensorDataIndex == 58)
                    {
                        sensorDataBytesToRead = sensorModeBytesH[(int)getModeH(sensorData[55], sensorData[56], sensorData[57])];
                    }

                    if (sensorDataIndex == sensorDataBytesToRead)
                    {
                        addSensorDataH(sensorData);
                        sensorDataIndex = 0;
                        sensorDataBytesToRead = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds 80-byte text records from a raw MMS3 memory dump that contains filler bytes and
        /// separators. It takes the first three dump bytes as the header every record begins with,
        /// removes all 0xFF bytes, and removes runs of five or more zeros. It then collects
        /// candidates ending in 0x0A whose counted length is 79 or 80, and slices the accepted
        /// bytes into 80-byte records for addSensorDataMMS3.
        /// </summary>
        private void processDataMMS3()
        {
            List<byte> TempEepromList = new List<byte>();
            List<byte> TempEepromList2 = new List<byte>();
            List<byte> ListMMS3 = new List<byte>();
            List<byte> temp = new List<byte>();
            int header1 = 0;
            int header2 = 0;
            int header3 = 0;

            // With three or fewer bytes the header values stay 0, and the re-sync search below
            // looks for three zero bytes.
            if (Totalresponselist.Count > 3)
            {
                header1 = Totalresponselist[0];
                header2 = Totalresponselist[1];
                header3 = Totalresponselist[2];
            }

            if (Totalresponselist.Count > 0)
            {
                //processing and removing additional 0xFF bytes from serial number starting
                for (int i = 0; i < Totalresponselist.Count; i++)
                {
                    if(Totalresponselist[i] != 0xFF)
                    TempEepromList.Add(Totalresponselist[i]);
                }

                //removing runs of five or more 0x00 bytes
                for (int i = 0; i < TempEepromList.Count; i++)
                {
                    if (TempEepromList[i] != 0x00)
                    {
                        TempEepromList2.Add(TempEepromList[i]);
                    }
                    else
                    {
                        int zeroCount = 0;
                        int scanIndex = i;
                        bool repeat = true;
                        while (repeat)
                        {
                            if (scanIndex < TempEepromList.Count && TempEepromList[scanIndex] == 0x00)
                            {
                                zeroCount++;
                                scanIndex++;
                            }
                            else
                            {
                                repeat = false;
                            }
                        }
                        if (zeroCount < 5)
                        {
                            TempEepromList2.Add(TempEepromList[i]);
                        }
                        else if (zeroCount > 4)
                        {
                            i = i + zeroCount - 1;
                        }
                    }
                }

                int recordByteCount = 0;
                temp.Clear();

                //logic to filter and add 80 bytes from all data captured including
                //header 4 zero bytes between two 20 bytes sets and 0xB0 separator
                for (int i = 0; i < TempEepromList2.Count; i++)
                {
                    // 0xB0 followed by 0x43 or 0x46 is kept as data. 0xB0 followed by anything
                    // else discards the partial record and the 0xB0 itself. A 0xB0 in the last
                    // position is kept.
                    if (TempEepromList2[i] == 0xB0)
                    {
                        if (i < TempEepromList2.Count - 1)
                        {
                            if (TempEepromList2[i + 1] == 0x43 || TempEepromList2[i + 1] == 0x46)
                            {
                            }
                            else
                            {
                                recordByteCount = 0;
                                temp.Clear();
                                continue;
                            }
                        }
                    }
                    temp.Add(TempEepromList2[i]);
                    if (TempEepromList2[i] == 0x0A)
                    {
                        // An over-long candidate is copied and the copy is scanned for the header
                        // triple. Each occurrence restarts collection, so only bytes from the last
                        // header onward remain. This time the count includes 0x0A bytes. With no
                        // header found, temp ends up empty.
                        if (recordByteCount > maxDataByteLengthMMS3)
                        {
                            List<byte> tempClone = new List<byte>();
                            foreach (byte b in temp)
                            {
                                tempClone.Add(b);
                            }
                            recordByteCount = 0;
                            temp.Clear();
                            bool flag = false;
                            for (int j = 0; j < tempClone.Count; j++)
                            {
                                if (j + 2 < tempClone.Count && tempClone[j] == header1 && tempClone[j + 1] == header2 && tempClone[j + 2] == header3)
                                {
                                    flag = true;
                                    recordByteCount = 0;
                                    temp.Clear();
                                }
                                if (flag)
                                {
                                    temp.Add(tempClone[j]);
                                    recordByteCount++;
                                }
                            }
                        }
                        // Only a candidate with 79 or 80 counted bytes is accepted. A shorter one
                        // keeps growing past this 0x0A; a longer one was trimmed above.
                        if (recordByteCount == 79 || recordByteCount == 80)
                        {
                            ListMMS3.AddRange(temp);
                            temp.Clear();
                            recordByteCount = 0;
                        }
                    }
                    else
                        recordByteCount++;
                }

                // Slices the accepted bytes into records. The mode at 71 to 73 is read once 74
                // bytes are in, and every mode yields 80 bytes.
                for (int i = 0; i < ListMMS3.Count; i++)
                {
                    sensorDataMMS3[sensorDataIndex] = ListMMS3[i];
                    sensorDataIndex++;

                    if (sensorDataIndex == 74)
                    {
                        sensorDataBytesToRead = sensorModeBytesMMS3[(int)getModeMMS3(sensorDataMMS3[71], sensorDataMMS3[72], sensorDataMMS3[73])];
                    }

                    if (sensorDataIndex == sensorDataBytesToRead)
                    {
                        addSensorDataMMS3(sensorDataMMS3);
                        sensorDataIndex = 0;
                        sensorDataBytesToRead = 0;
                    }
                }
            }

        }
        /// <summary>
        /// Downloads the binary log. It reads the log pointer; if the pointer is at least 1024, it
        /// reads memory from 1024 up to the pointer in chunks of at most 255 bytes, the most one
        /// length byte can request, and then parses everything. Example: a pointer of 1600 leaves
        /// 576 bytes, read as 255 at 1024, 255 at 1279 and 66 at 1534.
        /// </summary>
        internal void GetSensorData()
        {

            byte[] logPointer = getLogPointer();

            int noOfBytesStored = 0;
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[3];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[2];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[1];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[0];
            int StartAddrr = 1024;

            // A pointer of exactly 1024 passes this test but produces a zero-length chunk, so
            // nothing is read and nothing is parsed.
            if (noOfBytesStored < StartAddrr) return;
            Totalresponselist.Clear();
            // Resetting the parser here keeps a partial record from a previous download from being
            // joined onto this one.
            sensorDataIndex = 0;
            sensorDataBytesToRead = 0;
            noOfBytesStored -= StartAddrr;
            int tempLength = 0;
            bool loop = true;
            byte[] addr = new byte[4];
            while (loop)
            {
                if (noOfBytesStored < 255)
                {
                    loop = false;
                    tempLength = noOfBytesStored;
                }
                else
                {
                    noOfBytesStored -= 255;
                    tempLength = 255;
                }

                // The address goes out as the four bytes BitConverter.GetBytes produces, in the
                // machine's byte order.
                addr = BitConverter.GetBytes(StartAddrr);
                // A remainder of 0, which occurs when the size is an exact multiple of 255, is
                // skipped instead of being sent as an empty read.
                if (tempLength != 0)
                {
                    listMainEEProm(addr, tempLength);
                    StartAddrr += tempLength;
                }
            }

            processData();
        }
        /// <summary>
        /// Same download for the 64-byte text format, starting at 4160 with chunks of 0xC0 (192)
        /// bytes. Example: a pointer of 4560 leaves 400 bytes, read as 192, 192 and 16.
        /// </summary>
        internal void GetSensorDataH()
        {

            byte[] logPointer = getLogPointer();

            int noOfBytesStored = 0;
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[3];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[2];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[1];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[0];
            int StartAddrr = 4160;

            if (noOfBytesStored < StartAddrr) return;
            Totalresponselist.Clear();
            sensorDataIndex = 0;
            sensorDataBytesToRead = 0;
            noOfBytesStored -= StartAddrr;
            int tempLength = 0;
            bool loop = true;
            byte[] addr = new byte[4];
            while (loop)
            {
                if (noOfBytesStored < 0xC0)
                {
                    loop = false;
                    tempLength = noOfBytesStored;
                }
                else
                {
                    noOfBytesStored -= 0xC0;
                    tempLength = 0xC0;
                }

                addr = BitConverter.GetBytes(StartAddrr);
                if (tempLength != 0)
                {
                    listMainEEProm(addr, tempLength);
                    StartAddrr += tempLength;
                }
            }

            processDataH();
        }

        /// <summary>
        /// Downloads the MMS3 log from 4176 in 80-byte chunks, with an extra step at regular
        /// intervals driven by counter. Only the counted chunks are subtracted from
        /// noOfBytesStored; the three extra reads in each step are not. processDataMMS3 then
        /// filters the whole dump.
        /// </summary>
        internal void GetSensorDataMMS3()
        {
            // counter starts at 1, so the first extra step comes with the 48th chunk. Afterwards
            // it restarts at 0, so later steps come with every 49th chunk.
            int counter = 1;
            int maxCounter = 0x30;
            byte[] logPointer = getLogPointer();
            int noOfBytesStored = 0;
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[3];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[2];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[1];
            noOfBytesStored = (noOfBytesStored << 8) + logPointer[0];
            int StartAddrr = 4176;
           
            if (noOfBytesStored < StartAddrr) return;
            Totalresponselist.Clear();
            sensorDataIndex = 0;
            sensorDataBytesToRead = 0;
            noOfBytesStored -= StartAddrr;
            int tempLength = 0;
            bool loop = true;
            byte[] addr = new byte[4];
            
            while (loop)
            {
                if (noOfBytesStored < maxDataByteLengthMMS3)
                {
                    loop = false;
                    tempLength = noOfBytesStored;
                }
                else
                {
                    noOfBytesStored -= maxDataByteLengthMMS3;
                    tempLength = maxDataByteLengthMMS3;
                }

                addr = BitConverter.GetBytes(StartAddrr);
                if (tempLength != 0)
                {
                    listMainEEPromMMS3(addr, tempLength);
                    
                    // Trace: the first block is 48 chunks plus 3 extra reads of 80 bytes and a
                    // 16-byte skip, which moves the address by 4096. Each later block is 49 + 3
                    // reads plus 16, which moves it by 4176.
                    if (counter < maxCounter)
                    {
                        StartAddrr += tempLength;
                        counter++;
                    }
                    else
                    {
                        // The extra reads use the current tempLength, which is 80 unless this is
                        // the final, shorter chunk.
                        StartAddrr += tempLength;

                        addr = BitConverter.GetBytes(StartAddrr);
                        listMainEEPromMMS3(addr, tempLength);

                        StartAddrr += tempLength;

                        addr = BitConverter.GetBytes(StartAddrr);
                        listMainEEPromMMS3(addr, tempLength);

                        StartAddrr += tempLength;

                        addr = BitConverter.GetBytes(StartAddrr);
                        listMainEEPromMMS3(addr, tempLength);

                        // These 16 bytes are skipped without being read before counting starts
                        // again.
                        StartAddrr += 16;
                        counter = 0;
                    }
                }
            }

            processDataMMS3();
        }

        /// <summary>
        /// Saturation vapour pressure by the Magnus form 6.11 * 10^(7.5T / (237.7 + T)) in hPa. It
        /// is scaled by RH/100, divided by 10 to give kPa, and multiplied by 0.2953 for inHg when
        /// the user setting is Fahrenheit. The temperature is taken in the user's unit and
        /// converted to Celsius first in that case. Example at 20 °C and 50 %: 23.35 hPa, then
        /// 11.67, then 1.17 kPa.
        /// </summary>
        private double CalculateVapourPressure(double? rh, double? tair, int deviceTemperatureUnit)
        {
            double vapourPressure;
            double jE;
            double jF;
            const double jc = 7.5;
            const double jd = 237.7;
            int userUnit = Settings.Default.TemperatureInCelsius ? 1 : 0;
            
            // Readings at or below the CALC_ERR_CHK sentinel return RH_FAULT, which callers catch
            // with the same comparison.
            if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK || tair <= (int)ERROR_VALUES.CALC_ERR_CHK)
            {
                return (int)ERROR_VALUES.RH_FAULT;
            }
            
            // Convert to Celsius if needed
            if (userUnit != 1)
            {
                tair = (tair - 32) * (5.0 / 9);
            }

            jE = 10;
            jF = (jc * tair.Value) / (jd + tair.Value);
            vapourPressure = Math.Pow(jE, jF);
            vapourPressure = 6.11 * vapourPressure;

            vapourPressure = (rh.Value * vapourPressure) / 100;


            vapourPressure = vapourPressure / 10;

            // Convert to inHg
            if (userUnit != 1)
            {
                vapourPressure *= 0.2953;
            }

            return Math.Round(vapourPressure, 2);
        }
        /// <summary>
        /// Decodes one binary record into a QuamerixData row. Bytes 0 to 3 hold the timestamp, and
        /// byte 2 also holds the mode and the unit flag. Most modes then have two 16-bit readings
        /// at 4 to 7, a 6-byte serial at 8 to 13 and a job number at 14. Each reading at or below
        /// CALC_ERR_CHK is shown as the invalid marker text. The row is added to dataList unless
        /// the mode has no case, which applies to Twb and Error.
        /// </summary>
        private void addSensorData(byte[] data)
        {
            var resistanceTemp = new byte[2];
            var serialNoBytes = new byte[4];
            double temp = 0;
            double rh = 0;
            double rel;
            double? dewPoint = 0;
            double? dewPointTemp = 0;
            var rowData = new QuamerixData();
            // .Value cannot throw here, since getDateTime returns a DateTime on both of its paths.
            var dateTime = getDateTime(new[] { data[0], data[1], data[2], data[3] }).Value;
            if (Settings.Default.TemperatureInCelsius)
            {
                rowData.DATETIMEInStringFormat = dateTime.ToString(Resources.DateTimeCustomFormatWithoutSeconds_Metric);
            }
            else
            {
                rowData.DATETIMEInStringFormat = dateTime.ToString(Resources.DateTimeCustomFormatWithoutSeconds);
            }

            bool isJobNumberInvalid = false;
            int deviceTemperatureUnit = (Settings.Default.TemperatureInCelsius ? 1 : 0);
            // Bit 4 of byte 2 is the device unit flag: 1 means Celsius. It tells the temperature
            // helpers whether to convert.
            int isModeC = ((data[2] >> 4) & 0x01);
            rowData.SerialNo = string.Empty;
            switch (getMode(data[2]))
            {
                case Mode.RhTAir:
                    // Relative humidity is at bytes 4 to 5 and air temperature at 6 to 7, both
                    // little-endian hundredths. For example, 1A 09 at 6 to 7 is 2330, meaning
                    // 23.30 in the device unit.
                    temp = getTemperatureValue(data[6], data[7], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }

                    rh = getSensorValue(data[4], data[5]);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[8], data[9], data[10], data[11], data[12], data[13]);
                    rowData.JobNumber = data[14];
                    break;
                case Mode.Tdew:
                    rh = getSensorValue(data[4], data[5]);
                    temp = getTemperatureValue(data[6], data[7], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    // Selector 0 is passed to App.CalculateHumidity and its result is shown as
                    // Tdew, subject to the same sentinel test.
                    dewPoint = App.CalculateHumidity(rh, temp, 0);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = dewPoint.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[8], data[9], data[10], data[11], data[12], data[13]);
                    rowData.JobNumber = data[14];
                    break;
                case Mode.Enthalpy:
                    rh = getSensorValue(data[4], data[5]);
                    temp = getTemperatureValue(data[6], data[7], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    // Passes the raw temperature in the device's unit (getSensorValue does no unit
                    // conversion) together with the device unit flag. calculateEnthalpy can then
                    // convert to Celsius from the correct starting unit. dewPoint is only a
                    // scratch variable here.
                    dewPoint =
                        calculateEnthalpy(getSensorValue(data[6], data[7]), getSensorValue(data[4], data[5]), isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Enthalpy = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Enthalpy = dewPoint.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[8], data[9], data[10], data[11], data[12], data[13]);
                    rowData.JobNumber = data[14];
                    break;
                case Mode.Aquant:
                    resistanceTemp[0] = data[4];
                    resistanceTemp[1] = data[5];
                    // A signed 16-bit reading in tenths, rounded to a whole number and capped at
                    // 999. Raw 1234 gives 123.4, shown as 123; raw 12000 gives 1200, shown as 999.
                    // This 7-byte record has its job number at byte 6 and sets no serial.
                    Int16 resistanceValue = BitConverter.ToInt16(resistanceTemp, 0);
                    if (resistanceValue > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rel = resistanceValue / 10.0;
                        rel = Math.Round(rel, 0);
                        if (rel >= 999)
                        {
                            rel = 999.0;
                        }
                        rowData.Rel = rel.ToString();
                    }
                    else
                    {
                        rowData.Rel = Resources.InvalidRelDataRepresentation.Trim();
                    }
                    rowData.JobNumber = data[6];
                    break;
                case Mode.Wme:
                    // Also a 7-byte record: one reading in hundredths at 4 to 5 and the job number
                    // at byte 6.
                    rel = getSensorValue(data[4], data[5]);
                    if (rel <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Wme = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Wme = rel.ToString();
                    }

                    rowData.JobNumber = data[6];
                    break;
                // Both values are temperatures. The one at 4 to 5 is shown as TsIR and the one at
                // 6 to 7 as Tdew. Tdiff is the first minus the second when both are valid. The
                // variable rh is only reused here.
                case Mode.Tir:
                    temp = getTemperatureValue(data[4], data[5], isModeC);
                    rh = getTemperatureValue(data[6], data[7], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.TsIR = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.TsIR = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = rh.ToString();
                    }
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && rh > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPoint = temp - rh;
                        dewPoint = Math.Round((double)dewPoint, 2);
                        rowData.Tdiff = dewPoint.ToString();
                    }
                    else
                    {
                        rowData.Tdiff = Resources.InvalidDataRepresentation.Trim();
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[8], data[9], data[10], data[11], data[12], data[13]);
                    rowData.JobNumber = data[14];
                    break;
                // Same layout as Tir, but the first temperature is shown as Ts.
                case Mode.Tsur:
                    temp = getTemperatureValue(data[4], data[5], isModeC);
                    rh = getTemperatureValue(data[6], data[7], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Ts = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Ts = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = rh.ToString();
                    }
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && rh > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPoint = temp - rh;
                        dewPoint = Math.Round((double)dewPoint, 2);
                        rowData.Tdiff = dewPoint.ToString();
                    }
                    else
                    {
                        rowData.Tdiff = Resources.InvalidDataRepresentation.Trim();
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[8], data[9], data[10], data[11], data[12], data[13]);
                    rowData.JobNumber = data[14];
                    break;
                case Mode.AbsHum:
                    // Same RH and air temperature layout as RhTAir.
                    rh = getSensorValue(data[4], data[5]);
                    temp = getTemperatureValue(data[6], data[7], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    /* dewpoint mode value 3 for Metric and 2 for Imperial*/

                    if (Settings.Default.TemperatureInCelsius)
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 3);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    else
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 2);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[8], data[9], data[10], data[11], data[12], data[13]);
                    rowData.JobNumber = data[14];
                    break;
                // Shows a message box naming the mode. isJobNumberInvalid stays false, so a row
                // with only the timestamp and an empty serial is still added.
                case Mode.Tdiff:
                    MessageBox.Show("Mode.Tdiff");
                    break;
                // Vapour pressure comes from the already converted temperature in the user's unit,
                // which is what CalculateVapourPressure expects.
                case Mode.TVapour:
                    rh = getSensorValue(data[4], data[5]);
                    temp = getTemperatureValue(data[6], data[7], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    dewPoint = CalculateVapourPressure(rh, temp, isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.VapourPressure = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.VapourPressure = dewPoint.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[8], data[9], data[10], data[11], data[12], data[13]);
                    rowData.JobNumber = data[14];
                    break;
                // The 21-byte Tlog record holds every reading: RH at 4 to 5, air temperature at 6
                // to 7, resistance in tenths at 8 to 9 (rounded, no 999 cap here), Wme at 10 to 11
                // and surface temperature at 12 to 13. Then come the serial at 14 to 19 and the
                // job number at 20.
                case Mode.Tlog:
                    rh = getSensorValue(data[4], data[5]);
                    temp = getTemperatureValue(data[6], data[7], isModeC);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    resistanceTemp[0] = data[8];
                    resistanceTemp[1] = data[9];
                    resistanceValue = BitConverter.ToInt16(resistanceTemp, 0);
                    if (resistanceValue > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rel = resistanceValue / 10.0;
                        rel = Math.Round(rel, 0);
                        rowData.Rel = rel.ToString();
                    }
                    else
                    {
                        rowData.Rel = Resources.InvalidRelDataRepresentation.Trim();
                    }
                    rel = getSensorValue(data[10], data[11]);
                    if (rel <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Wme = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Wme = rel.ToString();
                    }
                    dewPoint =
                       calculateEnthalpy(getSensorValue(data[6], data[7]), getSensorValue(data[4], data[5]), isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Enthalpy = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Enthalpy = dewPoint.ToString();
                    }
                    /* dewpoint mode value 3 for Metric and 2 for Imperial*/
                    if (Settings.Default.TemperatureInCelsius)
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 3);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    else
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 2);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    dewPoint = CalculateVapourPressure(rh, temp, isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.VapourPressure = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.VapourPressure = dewPoint.ToString();
                    }

                    // Order matters here: dewPoint ends up holding this Tdew result, which the
                    // surface difference below uses.
                    dewPoint = App.CalculateHumidity(rh, temp, 0);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = dewPoint.ToString();
                    }
                    // temp is reused for the surface temperature, so the air temperature above is
                    // no longer available after this line.
                    temp = getTemperatureValue(data[12], data[13], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Ts = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Ts = temp.ToString();
                    }
                    // Tdiff is surface temperature minus dew point. If either is invalid, Tdiff is
                    // left unset instead of receiving the invalid marker.
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && dewPoint > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPointTemp = temp - dewPoint;
                        dewPointTemp = Math.Round((double)dewPointTemp, 2);
                        if (dewPointTemp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.Tdiff = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.Tdiff = dewPointTemp.ToString();
                        }
                    }
                    rowData.SerialNo = getSensorSerialNumber(data[14], data[15], data[16], data[17], data[18], data[19]);
                    rowData.JobNumber = data[20];
                    break;

                // Twb (3) and Error (12) have no case, so such records produce no row.
                default:
                    isJobNumberInvalid = true;
                    break;
            }
            if (!isJobNumberInvalid)
            {
				// A null target drops the row; SetDatalist has to be called before downloading for
				// rows to appear.
				if (dataList != null)
                dataList.Add(rowData);
            }
        }

        /// <summary>
        /// Decodes one 64-byte text record into a QuamerixDataH row for dataListH. Characters 0 to
        /// 13 hold date and time, and character 16 the unit. Readings are 7-character fields at 18
        /// to 24, 26 to 32 and 34 to 40. The serial is at 42 to 53, the mode letters at 55 to 57
        /// and the job number at 59 to 61. The per-mode handling follows addSensorData, except that
        /// Aquant, Wme and Tdiff cannot occur because getModeH never returns them.
        /// </summary>
        private void addSensorDataH(byte[] data)
        {
            var resistanceTemp = new byte[2];
            var serialNoBytes = new byte[4];
            double temp = 0;
            double rh = 0;
            double? dewPoint = 0;
            double? dewPointTemp = 0;
            var rowData = new QuamerixData();
            var rowDataH = new QuamerixDataH();
            var dateTime = getDateTimeH(new[] { data[0], data[1], data[2], data[3], data[4], data[5], data[6], data[7], data[8], data[9], data[10], data[11], data[12], data[13] }).Value;
            if (Settings.Default.TemperatureInCelsius)
            {
                rowDataH.DATETIMEInStringFormat = dateTime.ToString(Resources.DateTimeCustomFormatWithoutSeconds_Metric);
            }
            else
            {
                rowDataH.DATETIMEInStringFormat = dateTime.ToString(Resources.DateTimeCustomFormatWithoutSeconds);
            }

            bool isJobNumberInvalid = false;
            int deviceTemperatureUnit = (Settings.Default.TemperatureInCelsius ? 1 : 0);
            char unitChar = (char)data[16];
            int isModeC;
            // Any character other than 'C' is taken as Fahrenheit.
            if (unitChar == 'C') {
                isModeC = 1;
            } else { 
                isModeC = 0;
            }
            rowDataH.SerialNo = string.Empty;
            switch (getModeH(data[55],data[56],data[57]))
            {
                case Mode.RhTAir:
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tair = temp.ToString();
                    }

                    // Humidity text is parsed without a unit step, because only temperatures are
                    // converted.
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Rh = rh.ToString();
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;
                case Mode.Tdew:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Rh = rh.ToString();
                    }
                    dewPoint = App.CalculateHumidity(rh, temp, 0);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tdew = dewPoint.ToString();
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;
                case Mode.Enthalpy:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Rh = rh.ToString();
                    }
                    // As in the binary path, the unconverted temperature field is parsed by
                    // getSensorValueH and passed with the device unit, so calculateEnthalpy
                    // performs the Celsius conversion.
                    dewPoint =
                        calculateEnthalpy(getSensorValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32]), getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]), isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Enthalpy = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Enthalpy = dewPoint.ToString();
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;
                case Mode.Tir:
                    // Both fields are temperatures here, converted to the user's unit before the
                    // difference is taken.
                    temp = getTemperatureValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24], isModeC);
                    rh = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.TsIR = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.TsIR = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tdew = rh.ToString();
                    }
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && rh > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPoint = temp - rh;
                        dewPoint = Math.Round((double)dewPoint, 2);
                        rowDataH.Tdiff = dewPoint.ToString();
                    }
                    else
                    {
                        rowDataH.Tdiff = Resources.InvalidDataRepresentation.Trim();
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;
                case Mode.Tsur:
                    temp = getTemperatureValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24], isModeC);
                    rh = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Ts = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Ts = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tdew = rh.ToString();
                    }
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && rh > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPoint = temp - rh;
                        dewPoint = Math.Round((double)dewPoint, 2);
                        rowDataH.Tdiff = dewPoint.ToString();
                    }
                    else
                    {
                        rowDataH.Tdiff = Resources.InvalidDataRepresentation.Trim();
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;
                case Mode.AbsHum:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Rh = rh.ToString();
                    }
                    /* dewpoint mode value 3 for Metric and 2 for Imperial*/

                    if (Settings.Default.TemperatureInCelsius)
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 3);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowDataH.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowDataH.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    else
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 2);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowDataH.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowDataH.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;
                case Mode.TVapour:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Rh = rh.ToString();
                    }
                    dewPoint = CalculateVapourPressure(rh, temp, isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.VapourPressure = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.VapourPressure = dewPoint.ToString();
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;
                // The text Tlog record carries RH, air temperature and a surface temperature at 34
                // to 40, but no resistance or Wme fields.
                case Mode.Tlog:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Rh = rh.ToString();
                    }
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tair = temp.ToString();
                    }
                    
                    dewPoint =
                        calculateEnthalpy(getSensorValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32]), getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]), isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Enthalpy = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Enthalpy = dewPoint.ToString();
                    }
                    /* dewpoint mode value 3 for Metric and 2 for Imperial*/
                    if (Settings.Default.TemperatureInCelsius)
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 3);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowDataH.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowDataH.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    else
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 2);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowDataH.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowDataH.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    dewPoint = CalculateVapourPressure(rh, temp, isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.VapourPressure = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.VapourPressure = dewPoint.ToString();
                    }

                    dewPoint = App.CalculateHumidity(rh, temp, 0);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Tdew = dewPoint.ToString();
                    }
                    temp = getTemperatureValueH(data[34], data[35], data[36], data[37], data[38], data[39], data[40], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowDataH.Ts = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowDataH.Ts = temp.ToString();
                    }
                    // Uses dewPoint from the Tdew step just above. Tdiff stays unset if either
                    // value is invalid.
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && dewPoint > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPointTemp = temp - dewPoint;
                        dewPointTemp = Math.Round((double)dewPointTemp, 2);
                        if (dewPointTemp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowDataH.Tdiff = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowDataH.Tdiff = dewPointTemp.ToString();
                        }
                    }
                    rowDataH.SerialNo = getSensorSerialNumberH(data[42], data[43], data[44], data[45], data[46], data[47], data[48], data[49], data[50], data[51], data[52], data[53]);
                    rowDataH.JobNumber = JobNoH(data[59], data[60], data[61]);
                    break;

                default:
                    isJobNumberInvalid = true;
                    break;
            }
            // getModeH maps unknown letters to RhTAir, so the default branch is never reached and
            // every record yields a row while dataListH is set.
            if (!isJobNumberInvalid)
            {
				if (dataListH != null)
                dataListH.Add(rowDataH);
            }
        }

        /// <summary>
        /// Decodes one 80-byte MMS3 text record into a QuamerixData row for dataListMMS3. The
        /// layout extends the 64-byte format: date and time at 0 to 13, and the unit character at
        /// 16. Seven-character readings sit at 18 to 24, 26 to 32, 34 to 40, 42 to 48 and 50 to 56.
        /// The serial is at 58 to 69, the mode letters at 71 to 73 and the job number at 75 to 77.
        /// Aquant and Wme have cases here because getModeMMS3 recognises their letters.
        /// </summary>
        private void addSensorDataMMS3(byte[] data)
        {
            var resistanceTemp = new byte[2];
            var serialNoBytes = new byte[4];
            double temp = 0;
            double rh = 0;
            double? dewPoint = 0;
            double? dewPointTemp = 0;
            var rowData = new QuamerixData();
            
            var dateTime = getDateTimeH(new[] { data[0], data[1], data[2], data[3], data[4], data[5], data[6], data[7], data[8], data[9], data[10], data[11], data[12], data[13] }).Value;
            
            if (Settings.Default.TemperatureInCelsius)
            {
                rowData.DATETIMEInStringFormat = dateTime.ToString(Resources.DateTimeCustomFormatWithoutSeconds_Metric);
            }
            else
            {
                rowData.DATETIMEInStringFormat = dateTime.ToString(Resources.DateTimeCustomFormatWithoutSeconds);
            }

            bool isJobNumberInvalid = false;
            int deviceTemperatureUnit = (Settings.Default.TemperatureInCelsius ? 1 : 0);
            
            char unitChar = (char)data[16];
            int isModeC;
            if (unitChar == 'C')
            {
                isModeC = 1;
            }
            else
            {
                isModeC = 0;
            }
            rowData.SerialNo = string.Empty;
            // Unknown mode letters become RhTAir in getModeMMS3, so the default branch below is
            // not reached.
            switch (getModeMMS3(data[71], data[72], data[73]))
            {
                case Mode.RhTAir:
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.Tdew:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    dewPoint = App.CalculateHumidity(rh, temp, 0);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = dewPoint.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.Enthalpy:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    dewPoint =
                        calculateEnthalpy(getSensorValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32]), getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]), isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Enthalpy = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Enthalpy = dewPoint.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                // The Aquant value is parsed from text as it stands, without the tenths scaling or
                // 999 cap of the binary path.
                case Mode.Aquant:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rel = Resources.InvalidRelDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rel = rh.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.Wme:
                    // Wme text is parsed as a plain number with no unit conversion.
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Wme = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Wme = rh.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.Tir:
                    temp = getTemperatureValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24], isModeC);
                    rh = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.TsIR = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.TsIR = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = rh.ToString();
                    }
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && rh > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPoint = temp - rh;
                        dewPoint = Math.Round((double)dewPoint, 2);
                        rowData.Tdiff = dewPoint.ToString();
                    }
                    else
                    {
                        rowData.Tdiff = Resources.InvalidDataRepresentation.Trim();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.Tsur:
                    temp = getTemperatureValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24], isModeC);
                    rh = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Ts = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Ts = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = rh.ToString();
                    }
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && rh > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPoint = temp - rh;
                        dewPoint = Math.Round((double)dewPoint, 2);
                        rowData.Tdiff = dewPoint.ToString();
                    }
                    else
                    {
                        rowData.Tdiff = Resources.InvalidDataRepresentation.Trim();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.AbsHum:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    
                    if (Settings.Default.TemperatureInCelsius)
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 3);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    else
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 2);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.TVapour:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    dewPoint = CalculateVapourPressure(rh, temp, isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.VapourPressure = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.VapourPressure = dewPoint.ToString();
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;
                case Mode.Tlog:
                    rh = getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]);
                    temp = getTemperatureValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32], isModeC);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rh = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rh = rh.ToString();
                    }
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tair = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tair = temp.ToString();
                    }
                    dewPoint =
                        calculateEnthalpy(getSensorValueH(data[26], data[27], data[28], data[29], data[30], data[31], data[32]), getSensorValueH(data[18], data[19], data[20], data[21], data[22], data[23], data[24]), isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Enthalpy = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Enthalpy = dewPoint.ToString();
                    }
                    /* dewpoint mode value 3 for Metric and 2 for Imperial*/
                    if (Settings.Default.TemperatureInCelsius)
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 3);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    else
                    {
                        dewPoint = App.CalculateHumidity(rh, temp, 2);
                        if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.AbsHumidity = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.AbsHumidity = dewPoint.ToString();
                        }
                    }
                    dewPoint = CalculateVapourPressure(rh, temp, isModeC);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.VapourPressure = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.VapourPressure = dewPoint.ToString();
                    }

                    dewPoint = App.CalculateHumidity(rh, temp, 0);
                    if (dewPoint <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Tdew = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Tdew = dewPoint.ToString();
                    }
                    // Resistance sits at 34 to 40. A zero is also shown as invalid, because
                    // getSensorValueH returns 0 when the field cannot be parsed.
                    rh = getSensorValueH(data[34], data[35], data[36], data[37], data[38], data[39], data[40]);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Rel = Resources.InvalidRelDataRepresentation.Trim();
                    }
                    else if (rh == 0.0)
                    {
                        rowData.Rel = Resources.InvalidRelDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Rel = rh.ToString();
                    }

                    // Wme sits at 42 to 48 in the Tlog record.
                    rh = getSensorValueH(data[42], data[43], data[44], data[45], data[46], data[47], data[48]);
                    if (rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Wme = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Wme = rh.ToString();
                    }
                    // Surface temperature sits at 50 to 56 and replaces the air temperature held
                    // in temp.
                    temp = getTemperatureValueH(data[50], data[51], data[52], data[53], data[54], data[55], data[56], isModeC);
                    if (temp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        rowData.Ts = Resources.InvalidDataRepresentation.Trim();
                    }
                    else
                    {
                        rowData.Ts = temp.ToString();
                    }
                    // Uses dewPoint from the Tdew step above; Tdiff stays unset if either value is
                    // invalid.
                    if (temp > (int)ERROR_VALUES.CALC_ERR_CHK && dewPoint > (int)ERROR_VALUES.CALC_ERR_CHK)
                    {
                        dewPointTemp = temp - dewPoint;
                        dewPointTemp = Math.Round((double)dewPointTemp, 2);
                        if (dewPointTemp <= (int)ERROR_VALUES.CALC_ERR_CHK)
                        {
                            rowData.Tdiff = Resources.InvalidDataRepresentation.Trim();
                        }
                        else
                        {
                            rowData.Tdiff = dewPointTemp.ToString();
                        }
                    }
                    rowData.SerialNo = getSensorSerialNumberH(data[58], data[59], data[60], data[61], data[62], data[63], data[64], data[65], data[66], data[67], data[68], data[69]);
                    rowData.JobNumber = JobNoH(data[75], data[76], data[77]);
                    break;

                default:
                    isJobNumberInvalid = true;
                    break;
            }
            if (!isJobNumberInvalid)
            {
                if (dataListMMS3 != null)
                {
                    dataListMMS3.Add(rowData);
                }
            }
        }

        /// <summary>
        /// Unpacks a binary timestamp from two little-endian 16-bit words. In the first word, bits
        /// 0 to 6 are the year offset from 2000, bits 7 to 10 the month and bits 11 to 15 the day;
        /// 0x3218, for example, gives offset 0x18, month 4 and day 6. The second word supplies
        /// fields from bits 5 to 9 and bits 10 to 15. An impossible combination such as month 0
        /// makes the constructor throw, and the current time is returned instead.
        /// </summary>
        private static DateTime? getDateTime(byte[] bytesArray)
        {
            int temp = bytesArray[0] + (bytesArray[1] << 8);
            int year = (temp & 0x7F) + 2000;
            int month = (temp >> 7) & 0x0F;
            int date = temp >> 11;

            int temp2 = bytesArray[2] + (bytesArray[3] << 8);
            int min = (temp2 >> 5) & 0x1F;
            int hour = temp2 >> 10;
            try
            {
                return new DateTime(year, month, date, min, hour, 0);
            }
            catch (ArgumentException ex)
            {
                Trace.WriteLine(ex.Message);
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Reads 14 ASCII bytes as text and joins characters 0 to 7 and 9 to 13 with a space, so
        /// character 8 is replaced. It then strips non-ASCII characters and parses the result
        /// exactly as dd-MM-yy HH:mm with the invariant culture. If parsing fails, the current
        /// local time is used. The result is also kept in the static oDate.
        /// </summary>
        private static DateTime? getDateTimeH(byte[] bytesArray)
        {
            string concatedStr = string.Empty;
            foreach (byte ch in bytesArray)
            {
                char c = (char)ch;
                concatedStr += c.ToString();
            }
            string dateTimeStr = concatedStr.Substring(0, 8) + " " + concatedStr.Substring(9, 5);
            string date = dateTimeStr;
            date = Regex.Replace(date, @"[^\u0000-\u007F]", string.Empty);
            string dateTimeFormat = "dd-MM-yy HH:mm";
            try
            {
                DateTime oParsed;
                if (DateTime.TryParseExact(date, dateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out oParsed))
                {
                    oDate = DateTime.ParseExact(date, dateTimeFormat, CultureInfo.InvariantCulture);
                }
                else
                {
                    oDate = DateTime.Now;
                }

                return oDate;
            }
            catch (ArgumentException ex)
            {
                Trace.WriteLine(ex.Message);
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Reads a signed little-endian 16-bit value. Values above CALC_ERR_CHK are hundredths and
        /// are divided by 100; E8 03 = 1000 gives 10.00. Sentinels at or below it are returned
        /// unscaled so callers can still detect them.
        /// </summary>
        private static double getSensorValue(byte b1, byte b2)
        {
            var temp = new byte[2];
            temp[0] = b1;
            temp[1] = b2;
            Int16 value = BitConverter.ToInt16(temp, 0);
            double val = value;
            if (value > (int)ERROR_VALUES.CALC_ERR_CHK)
            {
                val = val / decimalConversionFactor;
            }
            return val;
        }

        /// <summary>
        /// Parses a 7-character ASCII number with the invariant culture. double.Parse's default
        /// style allows leading blanks, so " 012.34" gives 12.34. The dash pattern returns the
        /// SURF_TEMP_UNDERRANGE sentinel. Any other unparsable text returns 0, which callers show
        /// as a normal value unless they test for zero.
        /// </summary>
        private static double getSensorValueH(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7)
        {
            try
            {
                string concatedStr = string.Empty;
                var temp = new byte[7];
                temp[0] = b1;
                temp[1] = b2;
                temp[2] = b3;
                temp[3] = b4;
                temp[4] = b5;
                temp[5] = b6;
                temp[6] = b7;
                foreach (byte ch in temp)
                {
                    char c = (char)ch;
                    concatedStr += c.ToString();
                }
                if (concatedStr == " ---.--")
                {
                    return (int)ERROR_VALUES.SURF_TEMP_UNDERRANGE;
                }
                 double value = double.Parse(concatedStr, CultureInfo.InvariantCulture); 

                return value;
            }
            catch (Exception)
            {
                return Math.Round(0.00, 2);
            }
        }

        /// <summary>
        /// Converts a binary temperature in hundredths from the device's unit to the user's unit,
        /// rounded to two decimals. Values below CALC_ERR_CHK are returned unchanged as sentinels.
        /// Example: 1A 09 = 2330 is 23.30; from a Celsius device to a Fahrenheit user it becomes
        /// 23.3 * 9 / 5 + 32 = 73.94.
        /// </summary>
        private static double getTemperatureValue(byte b1, byte b2, int deviceTemperatureUnit)
        {
            try
            {
                short value = b1;
                byte[] temp = { b1, b2 };
                value = BitConverter.ToInt16(temp, 0);

                if (value < (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return value;
                }

                double val = value / (double)decimalConversionFactor;

                int userTemperatureUnit = (Settings.Default.TemperatureInCelsius ? 1 : 0);
                
                if (userTemperatureUnit != deviceTemperatureUnit)
                {
                    if (userTemperatureUnit == 1)
                    {
                        val = (val - 32) * (5.0 / 9);
                    }
                    else
                    {
                        val = (val * 9 / 5) + 32;
                        
                    }
                }

                return Math.Round(val, 2);
            }
            catch (Exception)
            {
                return Math.Round(0.00, 2);
            }
        }

        /// <summary>
        /// Text counterpart of getTemperatureValue. Spaces are removed before parsing, then the
        /// same unit conversion and two-decimal rounding apply. The dash pattern returns the
        /// SURF_TEMP_UNDERRANGE sentinel unconverted, and a parse failure returns 0.
        /// </summary>
        private static double getTemperatureValueH(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7, int deviceTemperatureUnit)
        {
            try
            {
                short value = b1;
                var temp = new byte[7];
                string concatedStr1 = string.Empty;
                temp[0] = b1;
                temp[1] = b2;
                temp[2] = b3;
                temp[3] = b4;
                temp[4] = b5;
                temp[5] = b6;
                temp[6] = b7;
                foreach (byte ch in temp)
                {
                    char c = (char)ch;
                    concatedStr1 += c.ToString();
                }
                if (concatedStr1 == " ---.--")
                {
                    return (int)ERROR_VALUES.SURF_TEMP_UNDERRANGE;
                }
                 string Newstr1 = concatedStr1.Replace(" ", "");
                double val = double.Parse(Newstr1, CultureInfo.InvariantCulture);

                int userTemperatureUnit = (Settings.Default.TemperatureInCelsius ? 1 : 0);

                if (userTemperatureUnit != deviceTemperatureUnit)
                {
                    if (userTemperatureUnit == 1)
                    {
                        val = (val - 32) * (5.0 / 9);
                    }
                    else
                    {
                        val = (val * 9 / 5) + 32;

                    }
                }

                return Math.Round(val, 2);
            }
            catch (Exception)
            {
                return Math.Round(0.00, 2);
            }
        }

        /// <summary>
        /// Formats six bytes as 12 upper-case hex digits with no separators; 01 02 0A 0B 0C 0D
        /// gives 01020A0B0C0D.
        /// </summary>
        private static string getSensorSerialNumber(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6)
        {
            var temp = new byte[] { b1, b2, b3, b4, b5, b6 };
            return BitConverter.ToString(temp).Replace("-", string.Empty);
        }

        /// <summary>
        /// Twelve ASCII characters with every '-' removed, so the result can be shorter than 12.
        /// </summary>
        private static string getSensorSerialNumberH(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7, byte b8, byte b9, byte b10, byte b11, byte b12)
        {
            string concatedStr = string.Empty;
            var temp = new byte[12];
            temp[0] = b1;
            temp[1] = b2;
            temp[2] = b3;
            temp[3] = b4;
            temp[4] = b5;
            temp[5] = b6;
            temp[6] = b7;
            temp[7] = b8;
            temp[8] = b9;
            temp[9] = b10;
            temp[10] = b11;
            temp[11] = b12;
            foreach (byte ch in temp)
            {
                char c = (char)ch;
                concatedStr += c.ToString();
            }
            return concatedStr.Replace("-", string.Empty);
        }

        /// <summary>
        /// Parses three ASCII characters as an integer with the current culture; "007" gives 7, and
        /// anything unparsable gives 0.
        /// </summary>
        private static int JobNoH(byte b1, byte b2, byte b3)
        {
            try
            {
                string concatedStr = string.Empty;
                var temp = new byte[3];
                temp[0] = b1;
                temp[1] = b2;
                temp[2] = b3;
                foreach (byte ch in temp)
                {
                    char c = (char)ch;
                    concatedStr += c.ToString();
                }
                int value = int.Parse(concatedStr);
                return value;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// Derives a value from the dew point by table interpolation. The temperature is converted
        /// to Celsius unless the flag is 1, and the dew point is computed in Celsius; Mode.Tdew's
        /// value 1 serves as the Celsius flag. The dew point is held in hundredths. Below -60.00
        /// the result is 0 and at 60.00 or above it is -32764; otherwise the value is interpolated
        /// from the table.
        /// </summary>
        private static double calculateAbsHumidity(double temperature, double rh, int deviceTemperatureUnit)
        {
            if (temperature <= (int)ERROR_VALUES.CALC_ERR_CHK || rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
            {
                return (int)ERROR_VALUES.ABS_HUMID_ERROR;
            }
            int userUnit = deviceTemperatureUnit;

            // Convert to Celsius if needed
            if (userUnit != 1)
            {
                temperature = (temperature - 32) * (5.0 / 9);
            }

            int dewPoint = (int)(calculateDewPoint(rh, temperature, (int)Mode.Tdew) * 100);

            double absHum;
            int lookupValue;
            if (dewPoint < -6000)
            {
                absHum = 0;
            }
            else if (dewPoint >= 6000)
            {
                // -32764 equals ERROR_VALUES.ABS_HUMID_ERROR, so the usual sentinel test
                // recognises it.
                absHum = -32764;
            }
            else
            {
                dewPoint = dewPoint + 6000;

                // Splits the offset dew point into a 5-degree step (500 hundredths) and an 8-bit
                // fraction, rounded to nearest. Example: dew point 12.50 is 1250 + 6000 = 7250, so
                // ucWhole is 14. The remainder 0 * 256 plus 250 over 500 gives fraction 0. For
                // 12.50 plus 2.50, the remainder 250 * 256 = 64000, plus 250, over 500 gives 128,
                // halfway along.
                int ucWhole = dewPoint / 500;
                dewPoint = (dewPoint - (500 * ucWhole)) * 256;
                dewPoint = (dewPoint + (500 >> 1)) / 500;
                int ucFract = dewPoint;

                // Dew points from -60.00 to 59.99 give ucWhole 0 to 23, so ucWhole + 1 stays
                // inside the 25-entry table.
                lookupValue = calculateInterpolator16i(ucWhole, ucFract);

                absHum = (double)lookupValue / decimalConversionFactor;
            }

            return Math.Round(absHum, 2);
        }

        /// <summary>
        /// Linear interpolation between table[ucWhole] and table[ucWhole + 1], with the fraction in
        /// 1/256 steps. Example with neighbours 10 and 20 and fraction 128: (20 - 10) * 128 = 1280,
        /// plus 128 is 1408, divided by 256 is 5, giving 15.
        /// </summary>
        private static int calculateInterpolator16i(int ucWhole, int ucFract)
        {
            int[] table = {1, 2, 4, 7, 12, 19, 31, 50, 78, 118, 177, 261, 379, 542, 766, 1069, 1476, 2018,
	2734, 3677, 4916, 6544, 8689, 11536, 15359};

            int a0 = table[ucWhole];
            int b0 = table[ucWhole + 1];
            // multiply my ucFract
            int c0 = b0;
            c0 = c0 - a0;

            c0 = c0 * ucFract;

            // Adding 128 to positive products and subtracting it from negative ones makes the
            // integer division round to nearest instead of truncating toward zero.
            if (c0 > 0)
            {
                c0 = c0 + (1 << 7);
            }
            else
            {
                c0 = c0 - (1 << 7);
            }

            c0 = c0 / (1 << 8);
            b0 = c0;

            a0 = a0 + b0;
            return a0;
        }

        /// <summary>
        /// Magnus dew point with constants 17.62 and 243.12, in the unit given by the flag.
        /// Fahrenheit input is converted to Celsius and the result converted back. Example at 20 °C
        /// and 50 % RH: 17.62 * 20 / 263.12 = 1.3393, plus ln 0.5 = -0.6931, gives 0.6462; then
        /// 243.12 * 0.6462 / (17.62 - 0.6462) = 9.26. An RH of 0 yields NaN, because the logarithm
        /// is negative infinity.
        /// </summary>
        private static double calculateDewPoint(double rh, double temperature, int userTemperatureUnit)
        {
            if (temperature <= (int)ERROR_VALUES.CALC_ERR_CHK || rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
            {
                return (int)ERROR_VALUES.DEWPOINT_FAULT;
            }
            // Convert to Celsius if needed
            if (userTemperatureUnit != 1)
            {
                temperature = (temperature - 32) * (5.0 / 9);
            }
            // rh is cast to float before dividing, so the logarithm works on a single-precision
            // humidity value.
            double _ln = Math.Log((float)rh / (double)decimalConversionFactor);
            double sub = temperature * 17.62 / (temperature + 243.12) + _ln;
            double primary = 243.12 * sub / (17.62 - sub);
            if (userTemperatureUnit != 1)
            {
                primary = (primary * 1.8) + 32;
            }

            return Math.Round(primary, 2);
        }

        /// <summary>
        /// Moist-air enthalpy from temperature and RH. The temperature is converted to Celsius
        /// unless the flag is 1. Outside -30 to 70 °C the result is TEMP_FAULT, and RH outside 0 to
        /// 99 gives RH_FAULT. Saturation pressure in hPa times RH gives the vapour pressure, and rs
        /// is the mixing ratio at 1013.25 hPa. The result uses the Celsius or Fahrenheit enthalpy
        /// form according to the user setting.
        /// </summary>
        private static double calculateEnthalpy(double temperature, double rh, int deviceTemperatureUnit)
        {
            if (temperature <= (int)ERROR_VALUES.CALC_ERR_CHK || rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
            {
                return (int)ERROR_VALUES.RH_FAULT;
            }

            int userUnit = deviceTemperatureUnit;

            // Convert to Celsius if needed
            if (userUnit != 1)
            {
                temperature = (temperature - 32) * (5.0 / 9);
            }

            if (temperature < -30 || temperature > 70)
            {
                return (int)ERROR_VALUES.TEMP_FAULT;
            }

            if (rh < 0 || rh > 99)
            {
                return (int)ERROR_VALUES.RH_FAULT;
            }

            // Example at 20 °C and 50 %: exp(1.3393) = 3.816, so pwvs = 6.112 * 50 * 3.816 / 100 =
            // 11.66. Then rs = 0.622 * 11.66 / 1001.59 = 0.00724, and the Celsius form gives 20.11
            // + 2538.0 * 0.00724 = 38.49.
            double pwvs = 6.112 * rh * Math.Exp(17.62 * temperature / (243.12 + temperature)) / 100.0;
            double rs = .622 * pwvs / (1013.25 - pwvs);
            double ia;
            double it;
            int userTemperatureUnit = Settings.Default.TemperatureInCelsius ? 1 : 0;
            if (userTemperatureUnit == 1)
            {
                ia = 1.00545 * temperature + (2500.827 + 1.85894 * temperature) * rs;
            }
            else
            {
                // The Fahrenheit form is fed a °F value recomputed from Celsius, so the chosen
                // form depends only on the user setting, not on the device unit.
                it = (temperature * 9 / 5) + 32;
                ia = 0.240148 * it + (1061 + 0.444 * it) * rs;
            }

            return Math.Round(ia, 2);
        }

        /// <summary>
        /// Returns the dew point minus the given surface temperature, rounded to two decimals, both
        /// in the unit named by the flag.
        /// </summary>
        private static double calculateSurfaceTemperature(double temperature, double rh, double surfaceTemperature, int deviceTemperatureUnit)
        {
            return Math.Round(calculateDewPoint(rh, temperature, deviceTemperatureUnit) - surfaceTemperature, 2);
        }

        /// <summary>
        /// Finds the wet-bulb temperature by bisection between the dew point and the air
        /// temperature. For each trial value it compares the vapour pressure at the dew point with
        /// the psychrometric estimate built from Buck's saturation pressure, then halves the
        /// interval toward the match. It works in Celsius and converts back to Fahrenheit when the
        /// flag is not 1.
        /// </summary>
        private static double calculateWetbulb(double tair, double rh, int userTemperatureUnit)
        {

            if (userTemperatureUnit != 1)
            {
                tair = (tair - 32) * (5.0 / 9);
            }

            double tempC = tair;
            double tDp = calculateDewPoint(rh, tair, 1);

            double fe = Buck(tDp);
            double ufp = tempC;
            double uft = tDp;
            double ufm = 0.0;
            // ufm starts at 0 and moves to the midpoint only when 0 lies outside the dew point to
            // air temperature interval. With 20 °C air and a 9.26 °C dew point it becomes 20 -
            // 10.74 / 2 = 14.63.
            if (ufm > ufp || ufm < uft)
            {
                ufm = ufp - (ufp - uft) / 2;
            }

            if (tDp <= tempC)
            {
                // At most 20 halvings; the loop stops early once the two pressures agree within
                // 0.00075.
                for (int ul = 0; ul < 20; ul++)
                {
                    double pressure = Buck(ufm);
                    double temp1 = pressure - 0.00066 * (1 + 0.00015 * ufm) * (tempC - ufm) * 101.125;
                    double temp2 = fe - temp1;
                    if (Math.Abs(temp2) < 0.00075)
                    {
                        ul++;
                        break;
                    }
                    // A negative difference means the estimate at the trial value is too high, so
                    // the trial becomes the new upper bound; otherwise it becomes the lower bound.
                    if (temp2 < 0)
                    {
                        ufp = ufm;
                    }
                    else
                    {
                        uft = ufm;
                    }

                    ufm = ufp - (ufp - uft) / 2;
                }
            }
            else
            {
                // When the dew point is above the air temperature, the air temperature itself is
                // returned.
                ufm = tempC;
            }

            if (userTemperatureUnit != 1)
            {
                ufm = (ufm * 1.8) + 32;
            }

            return Math.Round(ufm, 2);
        }

        /// <summary>
        /// Buck's saturation vapour pressure over water in kPa for a Celsius temperature; at 0 °C
        /// it returns 0.61121.
        /// </summary>
        private static double Buck(double temperature)
        {
            return 0.61121 * Math.Exp(17.502 * temperature / (240.97 + temperature));
        }


        #endregion


        #region : Internal Methods called by Main form _ HardWare Control Layer interface methods :
        /// <summary>
        /// Sends a frame of length bytes built by the caller and returns the reply payload as hex
        /// without separators; payload 01 A0 gives "01A0". The frame is copied into a buffer two
        /// bytes longer so the checksum fits without changing the caller's array. Input shorter
        /// than length returns an empty string without sending. SentCommand and RecievedDataString
        /// are cleared first so stale text does not remain.
        /// </summary>
        internal string ExecuteCommand(byte[] commandBytes, int length)
        {
            SentCommand = string.Empty;
            RecievedDataString = string.Empty;
            if (commandBytes.Length < length)
            {
                return string.Empty;
            }
            var commandData = new byte[length + checkSumBytesCount];
            Array.Copy(commandBytes, commandData, length);
            var responseDataList = processCommand(commandData, length, false);
            var response = new StringBuilder(length);
            if (responseDataList.Count > 0)
            {
                for (int i = 0; i < responseDataList.Count - checkSumBytesCount; i++)
                {
                    response.Append(responseDataList[i].ToString(byteFormat, CultureInfo.InvariantCulture));
                }
            }
            return response.ToString();
        }
        /// <summary>
        /// Parses hexadecimal text without a prefix; "1F" gives 31. Null or empty text gives null,
        /// and non-hex text throws.
        /// </summary>
        private static int? convertToint(string value)
        {
            if (!String.IsNullOrEmpty(value))
                return int.Parse(value, System.Globalization.NumberStyles.AllowHexSpecifier);
            else
                return null;
        }

        /// <summary>
        /// Sentinel values at the bottom of the 16-bit range. All of them are at or below
        /// CALC_ERR_CHK (-32758), so the repeated test value &lt;= CALC_ERR_CHK recognises each
        /// one, as well as any raw reading in that band.
        /// </summary>
        private enum ERROR_VALUES
        {
            RH_FAULT = -32768,
            RH_OVERRANGE = -32767,
            TEMP_FAULT = -32766,
            WME_FAULT = -32765,
            ABS_HUMID_ERROR = -32764,
            CCAP_DATA_ERROR = -32763,
            RH_UNDERRANGE = -32762,
            TEMP_UNDERRANGE = -32761,
            DEWPOINT_FAULT = -32760,
            SURF_TEMP_UNDERRANGE = -32759,
            CALC_ERR_CHK = -32758
        }

        /// <summary>
        /// Values for the first two frame bytes: START_OF_MSG at index 0 and one command code at
        /// index 1, which the reply has to echo.
        /// </summary>
        private enum HardwareCommands : byte
        {
            RRESPONCE_CODE = 0x00,
            START_OF_MSG = 0x02,
            SHUT_DOWN_CMD = 0x41,
            GET_SERIALNUM_CMD = 0x42,
            ACCEPT_PASSWORD_CMD = 0x43,
            UPDATE_FIRMWARE_CMD = 0x44,
            GET_VERNUM_CMD = 0x45,
            WRITE_TO_PROBE_EEPROM_CMD = 0x46,
            WRITE_TO_MAIN_EEPROM_CMD = 0x47,
            INITIALIZE_EEPROM_CMD = 0x48,
            LIST_MAIN_EEPROM_CMD = 0x49,
            LIST_PROBE_EEPROM_CMD = 0x4a,
            GET_RTC_DATE_AND_TIME_CMD = 0x4b,
            SET_RTC_DATE_AND_TIME_CMD = 0x4c,
            SET_SERIALNUM_CMD = 0x4d,
            GET_PROBE_SERNUM_CMD = 0x4e,
            RESET_LOG_POINTER_CMD = 0x4f,
            GET_LOG_POINTER_CMD = 0x50,
            DUMP_CAL_VALUES_CMD = 0x55,
            SET_UNITS_CMD = 0x56,
            CAL_IR_CMD = 0x57,
            AQUANT_TEST_JIG_PWM_USING_REG = 0x58, //88
            SET_IR_LOOKUP_TABLE = 0x59, //89
            GET_IR_LOOKUP_TABLE = 0x5A, //90
            GET_LOG_START_ADDRESS = 0x5B,//91
            SET_LOG_PARAMETERS_CMD = 0x5C, //92
            STOP_LOGGING_CMD = 0x5D, //93
            GET_ADC_COUNT_COMMAND = 0x5E, //94,
            USB_GET_LOGGING_STATUS = 0x5F //95

        }

        /// <summary>
        /// The numeric values equal the indexes of the record-length tables, so a Mode can be cast
        /// straight to an index.
        /// </summary>
        private enum Mode
        {
            RhTAir = 0x00,
            Tdew = 0x01,
            Enthalpy = 0x02,
            Twb = 0x03,
            Aquant = 0x04,
            Wme = 0x05,
            Tir = 0x06,
            Tsur = 0x07,
            AbsHum = 0x08,
            Tdiff = 0x09,
            TVapour = 0x0A,
            Tlog = 0x0B,
            Error = 0x0C
        }

        /// <summary>
        /// Takes the low nibble of the byte; values 12 to 15 become Error. For example, 0x1B gives
        /// 11 (Tlog), with the unit bit in the high nibble ignored.
        /// </summary>
        private static Mode getMode(byte value)
        {
            int mode = value & 0x0f;
            return mode <= 0x0b ? (Mode)mode : Mode.Error;
        }

        //FOR Mode
        private static Mode getModeH(byte val1, byte val2, byte val3)
        {
            // Maps three ASCII mode letters to a Mode. Unrecognised text leaves intMode at 0 and
            // so becomes RhTAir, which means Error is never returned. Only the eight spellings
            // tested below are recognised.
            string concatedStr = string.Empty;
            char c1 = (char)val1;
            char c2 = (char)val2;
            char c3 = (char)val3;

            intMode = 0;
            concatedStr = c1.ToString() + c2.ToString() + c3.ToString();
            if(concatedStr == "RHT")
            {
                 intMode = 0;
            }
            if (concatedStr == "TDE")
            {
                 intMode = 1;
            }
            if(concatedStr == "ENT")
            {
                 intMode = 2;
            }
            if (concatedStr == "TIR")
            {
                 intMode = 6;
            }
            if (concatedStr == "TS ")
            {
                 intMode = 7;
            }
            if(concatedStr == "ABS")
            {
                 intMode = 8;
            }
            if (concatedStr == "VP ")
            {
                 intMode = 10;
            }
            if(concatedStr == "AUT")
            {
                 intMode = 11;
            }

            int mode = intMode;
            return mode <= 0x0b ? (Mode)mode : Mode.Error;
        }

        /// <summary>
        /// Same mapping with more spellings, including "RH ", "AQ ", "WME" or "WMT", and "TS"
        /// followed by a space or a NUL. Unknown letters also yield RhTAir.
        /// </summary>
        private static Mode getModeMMS3(byte val1, byte val2, byte val3)
        {
            string concatedStr = string.Empty;
            char c1 = (char)val1;
            char c2 = (char)val2;
            char c3 = (char)val3;
            intMode = 0;
            concatedStr = c1.ToString() + c2.ToString() + c3.ToString();
            if ((concatedStr == "RHT")  || (concatedStr == "RH "))
            {
                intMode = 0;
            }
            if (concatedStr == "TDE")
            {
                intMode = 1;
            }
            if (concatedStr == "ENT")
            {
                intMode = 2;
            }
            if((concatedStr == "AQ "))
            {
                intMode = 4;
            }
            if (concatedStr == "WME" || concatedStr == "WMT")
            {
                intMode = 5;
            }
            if (concatedStr == "TIR")
            {
                intMode = 6;
            }
            if (concatedStr == "TS " || concatedStr == "TS\0")
            {
                intMode = 7;
            }
            if (concatedStr == "ABS")
            {
                intMode = 8;
            }
            if (concatedStr == "VP ")
            {
                intMode = 10;
            }
            if (concatedStr == "AUT")
            {
                intMode = 11;
            }
            int mode = intMode;
            return mode <= 0x0b ? (Mode)mode : Mode.Error;
        }
        
        /// <summary>
        /// Reopens serialPort on PortName at BaudRate, keeping the data bits, stop bits and parity
        /// already set. If opening throws a SystemException, it returns false. A null serialPort
        /// raises NullReferenceException, which is a SystemException, so that also returns false.
        /// </summary>
        internal bool ConnectPort()
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                serialPort.PortName = PortName;
                serialPort.BaudRate = int.Parse(BaudRate, CultureInfo.InvariantCulture);
                serialPort.Open();
            }
            catch (SystemException ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the port if it exists and is open. Returns false only when Close throws.
        /// </summary>
        internal bool ClosePort()
        {
            try
            {
                if (serialPort != null)
                {
                    if (serialPort.PortName != null)
                    {
                        if (serialPort.IsOpen)
                        {
                            serialPort.Close();
                        }
                    }
                }
            }
            catch (SystemException ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the serial port and suppresses finalization; the finally block repeats the
        /// Dispose call on the port.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (serialPort != null)
                {
                    serialPort.Dispose();
                }
                GC.SuppressFinalize(this);
            }
            finally
            {
                if (serialPort != null)
                {
                    serialPort.Dispose();
                }
            }
        }

        #endregion

        #endregion

        #endregion

        #region : Normal wrapper methods called by UI methods. :

        /// <summary>
        /// Sets the binary-format row target; the two setters below do the same for the text and
        /// MMS3 decoders.
        /// </summary>
        internal void SetDatalist(DataGridBindingList<QuamerixData> dataListInput)
        {
            dataList = dataListInput;
        }
        internal void SetDatalistH(DataGridBindingList<QuamerixDataH> dataListInputH)
        {
            dataListH = dataListInputH;
        }
        internal void SetDatalistMMS3(DataGridBindingList<QuamerixData> dataListInputMMS3)
        {
            dataListMMS3 = dataListInputMMS3;
        }
        /// <summary>
        /// Sends SHUT_DOWN_CMD without payload. After a valid reply it starts the port watcher so
        /// the resulting connection state is picked up.
        /// </summary>
        internal bool ShutdownDevice()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.SHUT_DOWN_CMD;
            commandBytes[2] = 0x00; //0
            commandBytes[3] = 0x00; //0
            var response = processCommand(commandBytes, serialCommandLength, false);
            if (response.Count > 0)
            {
                checkDevicePort(); //To search for Device
            }
            return response.Count > 0;
        }

        /// <summary>
        /// Sends UPDATE_FIRMWARE_CMD without payload and returns true only for a valid reply; no
        /// other state changes here.
        /// </summary>
        internal bool UpgradeDeviceFirmware()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.UPDATE_FIRMWARE_CMD;
            commandBytes[2] = 0x00;//0
            commandBytes[3] = 0x00; //0

            var response = processCommand(commandBytes, serialCommandLength, false);
            if (response.Count > 0)
            {
            }

            return response.Count > 0;
        }

        /// <summary>
        /// Returns up to 7 payload bytes of the GET_SERIALNUM_CMD reply, zero-padded. The result is
        /// all zeros when the device did not answer.
        /// </summary>
        internal byte[] GetSerialNumber()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.GET_SERIALNUM_CMD;
            commandBytes[2] = 0x00;
            commandBytes[3] = 0x00;
            var response = processCommand(commandBytes, serialCommandLength, false);
            var serialNoBytes = new byte[7];

            if (response.Count > 0)
            {
                for (int i = 0; i < response.Count - checkSumBytesCount && i < serialNoBytes.Length; i++)
                {
                    serialNoBytes[i] = response[i];
                }
            }
            return serialNoBytes;
        }

        /// <summary>
        /// Sends a 10-byte password as payload, length byte 0x0a. At least 10 bytes are required
        /// and extra bytes are ignored. The 18-byte buffer covers 14 frame bytes plus 2 checksum
        /// bytes, and processCommand logs this frame only as a placeholder.
        /// </summary>
        internal bool AcceptPassword(byte[] password)
        {
            byte[] commandBytes = new byte[18];

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.ACCEPT_PASSWORD_CMD;
            commandBytes[2] = 0x0a;
            commandBytes[3] = 0x00;

            if (password.Length < 0x0a)
                return false;
            for (int i = 0; i < 0x0a; i++)
            {
                commandBytes[i + 4] = password[i];
            }
            var response = processCommand(commandBytes, serialCommandLength + 0x0a, false);

            return response.Count > 0;
        }

        /// <summary>
        /// Returns the whole reply payload without the checksum pair, or an empty list on failure.
        /// </summary>
        internal List<byte> GetVersion()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.GET_VERNUM_CMD;
            commandBytes[2] = 0x00;
            commandBytes[3] = 0x00;
            var response = processCommand(commandBytes, serialCommandLength, false);

            var responseData = new List<byte>();

            if (response.Count > 0)
            {
                for (int i = 0; i < response.Count - checkSumBytesCount; i++)
                {
                    responseData.Add(response[i]);
                }
            }
            return responseData;
        }

        /// <summary>
        /// Sends INITIALIZE_EEPROM_CMD without payload and reports whether a valid reply came back.
        /// </summary>
        private bool initializeEEProm()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.INITIALIZE_EEPROM_CMD;
            commandBytes[2] = 0x00;
            commandBytes[3] = 0x00;
            var response = processCommand(commandBytes, serialCommandLength, false);

            return response.Count > 0;
        }

        /// <summary>
        /// Empties the download buffer without touching the parser index.
        /// </summary>
        private void ClearTotalResponseList()
        {
            Totalresponselist.Clear();
        }

        /// <summary>
        /// Requests bytesToRead bytes of main memory from a 4-byte start address (a 5-byte payload)
        /// and appends the reply payload to Totalresponselist. bytesToRead is cut to one byte,
        /// which is why callers keep chunks at 255 or less. A failed read appends nothing, so the
        /// next chunk is joined directly onto the previous one.
        /// </summary>
        private void listMainEEProm(byte[] startingAddress, int bytesToRead)
        {
            var commandBytes = new byte[15];     //4 bytes command length + 4 bytes checksum length + 1 bytes sensor data length + 6 extra required by processCommand methods

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.LIST_MAIN_EEPROM_CMD;
            commandBytes[2] = 0x05;
            commandBytes[3] = 0x00;

            commandBytes[4] = startingAddress[0];
            commandBytes[5] = startingAddress[1];
            commandBytes[6] = startingAddress[2];
            commandBytes[7] = startingAddress[3];
            commandBytes[8] = (byte)bytesToRead;

            var response = new List<byte>();
            response.Clear();
            response = processCommand(commandBytes, serialCommandLength + 5, false);
            if (response.Count > 0)
            {
                for (int i = 0; i < response.Count - checkSumBytesCount; i++)
                {
                    Totalresponselist.Add(response[i]);
                }
            }
        }

        /// <summary>
        /// Same request and append as listMainEEProm, used by the MMS3 download.
        /// </summary>
        private void listMainEEPromMMS3(byte[] startingAddress, int bytesToRead)
        {
            var commandBytes = new byte[15];     //4 bytes command length + 4 bytes checksum length + 1 bytes sensor data length + 6 extra required by processCommand methods

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.LIST_MAIN_EEPROM_CMD;
            commandBytes[2] = 0x05;
            commandBytes[3] = 0x00;

            commandBytes[4] = startingAddress[0];
            commandBytes[5] = startingAddress[1];
            commandBytes[6] = startingAddress[2];
            commandBytes[7] = startingAddress[3];
            commandBytes[8] = (byte)bytesToRead;

            var response = new List<byte>();
            response.Clear();
            response = processCommand(commandBytes, serialCommandLength + 5, false);
            if (response.Count > 0)
            {
                for (int i = 0; i < response.Count - checkSumBytesCount; i++)
                {
                    Totalresponselist.Add(response[i]);
                }
            }
        }

        /// <summary>
        /// Sends a two-byte address with LIST_PROBE_EEPROM_CMD and returns the reply payload. Fewer
        /// than two address bytes returns an empty list without sending.
        /// </summary>
        private List<byte> listProbeEEProm(byte[] addressBytes)
        {
            var responceBytes = new List<byte>();
            if (addressBytes.Length < 0x02)  //0x02 is 2
            {
                return responceBytes;
            }
            var commandBytes = new byte[10];
            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.LIST_PROBE_EEPROM_CMD;
            commandBytes[2] = 0x03;
            commandBytes[3] = 0x00;
            commandBytes[4] = addressBytes[0];
            commandBytes[5] = addressBytes[1];
            var response = processCommand(commandBytes, serialCommandLength + 2, false); //0x02 is 2
            if (response.Count > 0)
            {
                for (int i = 0; i < response.Count - checkSumBytesCount; i++)
                {
                    responceBytes.Add(response[i]);
                }
            }
            return responceBytes;
        }

        /// <summary>
        /// Returns the RTC reply payload without the checksum pair; empty on failure.
        /// </summary>
        internal List<byte> getRtcDateAndTime()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.GET_RTC_DATE_AND_TIME_CMD;
            commandBytes[2] = 0x00;
            commandBytes[3] = 0x00;
            var response = processCommand(commandBytes, serialCommandLength, false);
            var responceBytes = new List<byte>();
            if (response.Count > 0)
            {
                for (int i = 0; i < response.Count - checkSumBytesCount; i++)
                {
                    responceBytes.Add(response[i]);
                }
            }
            return responceBytes;
        }

        /// <summary>
        /// Sends the first 7 bytes of dateTimebytes as payload. Shorter input returns false without
        /// sending; extra bytes are ignored.
        /// </summary>
        internal bool SetRtcDateAndTime(byte[] dateTimebytes)
        {
            if (dateTimebytes.Length < 0x07)      //0x07 is 7
            {
                return false;
            }
            var commandBytes = new byte[18];     //4 bytes command length + 4 bytes checksum length + 7 bytes data length + 6 extra required by processCommand methods

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.SET_RTC_DATE_AND_TIME_CMD;
            commandBytes[2] = 0x07;        //0x07 is 7
            commandBytes[3] = 0x00;

            for (int i = 0x00; i < 0x07; i++)
            {
                commandBytes[i + 0x04] = dateTimebytes[i];
            }
            var response = processCommand(commandBytes, serialCommandLength + 0x07, false); //0x07 is 7

            return response.Count > 0;
        }

        /// <summary>
        /// Sends the first 6 bytes of its argument with SET_SERIALNUM_CMD. Shorter input returns
        /// false without sending.
        /// </summary>
        private bool setSerialNumber(byte[] dateTimebytes)
        {
            if (dateTimebytes.Length < 0x06) //0x06 is 6
                return false;
            var commandBytes = new byte[18];     //4 bytes command length + 4 bytes checksum length + 6 bytes data length + 6 extra required by processCommand methods

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.SET_SERIALNUM_CMD;
            commandBytes[2] = 0x06;   //0x06 is 6
            commandBytes[3] = 0x00;

            for (int i = 0x00; i < 0x06; i++)
            {
                commandBytes[i + 0x04] = dateTimebytes[i];
            }
            var response = processCommand(commandBytes, serialCommandLength + 0x6, false);

            return response.Count > 0;
        }

        /// <summary>
        /// Returns the probe serial reply payload without the checksum pair; empty on failure.
        /// </summary>
        private List<byte> getProbeSerialNumber()
        {
            var responceBytes = new List<byte>();

            var commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.GET_PROBE_SERNUM_CMD;
            commandBytes[2] = 0x00;
            commandBytes[3] =0x00;
            var response = processCommand(commandBytes, serialCommandLength, false);
            if (response.Count > 0)
            {
                for (int i = 0x00; i < response.Count - checkSumBytesCount; i++)
                {
                    responceBytes.Add(response[i]);
                }
            }
            return responceBytes;
        }

        /// <summary>
        /// Sends RESET_LOG_POINTER_CMD without payload; true for a valid reply.
        /// </summary>
        internal bool ResetLogPointer()
        {
            byte[] commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.RESET_LOG_POINTER_CMD;
            commandBytes[2] = 0x00;
            commandBytes[3] = 0x00;
            var response = processCommand(commandBytes, serialCommandLength, false);

            return response.Count > 0;
        }

        /// <summary>
        /// Returns the first 4 payload bytes of the log pointer reply, which callers assemble least
        /// significant byte first. All zeros on failure, which callers read as an empty log.
        /// </summary>
        internal byte[] getLogPointer()
        {
            var commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 2 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.GET_LOG_POINTER_CMD;
            commandBytes[2] = 0x00;
            commandBytes[3] = 0x00;
            var response = processCommand(commandBytes, serialCommandLength, false);
            var responceBytes = new byte[4];
            if (response.Count > 0)
            {
                for (int i = 0x00; i < response.Count - checkSumBytesCount && i < responceBytes.Length; i++)
                {
                    responceBytes[i] = response[i];
                }
            }
            return responceBytes;

        }

        /// <summary>
        /// Sends a one-byte unit code. The 10-byte buffer holds the 5 frame bytes plus the checksum
        /// at indexes 5 and 6.
        /// </summary>
        internal bool SetUnits(byte unit)
        {
            var commandBytes = new byte[10];     //4 bytes command length + 4 bytes checksum length + 1 bytes data length + 1 extra required by processCommand method

            commandBytes[0] = (byte)HardwareCommands.START_OF_MSG;
            commandBytes[1] = (byte)HardwareCommands.SET_UNITS_CMD;
            commandBytes[2] = 0x01;
            commandBytes[3] = 0x00;
            commandBytes[0x04] = unit;      //0x04 is 4 index

            var response = processCommand(commandBytes, serialCommandLength + 1, false);

            return response.Count > 0;
        }


        #endregion



    }
}
