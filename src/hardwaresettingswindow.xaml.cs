/*
 * Provides the instrument settings dialog: it reads and sets the device clock, reads the serial
 * number, switches the device off, clears its log memory, sets logging parameters and offers a raw
 * byte-command console. Every device call goes through the shared quamerixDevice link. Failures
 * are handed to mainWindow, either through SerialCommStatus or, when a call throws, through
 * DeviceDisConnected after the port name is cleared. The logging values live in mainWindow's
 * usJobNumber, usStartAfter, usStopAfter and usLogInterval fields, which this window loads into
 * its text boxes and writes back. The temperature-unit choice moves in stages: from the radio
 * buttons to App in SaveStatus, and from App to persisted settings in Savepending.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for HardwareSettingsWindow.xaml
    /// </summary>
    internal partial class HardwareSettingsWindow : Window
    {
        /// <summary>
        /// Password sent as ASCII bytes through AcceptPassword before both the shutdown and the
        /// clear-memory commands; each handler goes on only when the device accepts it.
        /// </summary>
        private const string devicePassword = "Quamerix";       /// Password to switch the device OFF
        /// <summary>
        /// Owner window that does the device time read and write, handles communication status and
        /// disconnects, and holds the four logging values this window shows and stores back.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Device link shared with the main window. Every button here talks to the instrument
        /// through it, and several handlers read its SerialCommunicationStatus after a call to
        /// decide whether the call worked.
        /// </summary>
        private QuamerixDevice quamerixDevice;
        /// <summary>
        /// Bytes taken by one log record. Free log memory divided by this gives how many more
        /// records fit, as computed in cmdSetLogParameters.
        /// </summary>
        private const UInt32 MAX_LOG_RECORD_SIZE = 21;            /// Max Size occupied by one record 
        /// <summary>
        /// ADC channel numbers passed as a byte to GetADCCounts. In this window only
        /// ADC_BATTERY_STATUS, value 8, is read.
        /// </summary>
        private enum ADCCHANNEL                                   /// ADC Channels used to Read the Battery Status
        {
            ADC_AQUANT = 0,
            ADC_WME,
            ADC_PCBTEMP,
            ADC_HYGTEMP,
            ADC_HYGRH,
            ADC_SURFACE_TEMP,
            ADC_IR,
            ADC_IR_TH,
            ADC_BATTERY_STATUS
        }

        /// <summary>
        /// Only two of these limits are read here. MAX_RECORDCOUNT_PER_STUDY caps the start-after
        /// and stop-after fields at 999. MAX_MEMORY_FOR_STORAGE is the top of log memory used to
        /// work out how many records still fit.
        /// </summary>
        private enum LOG_SETUP_MAX_LIMITS                         /// Max values for Logging
        {
            MAX_LOG_RECORD_SIZE = 21,
            MAX_RECORDCOUNT_PER_STUDY = 999,
            MAX_MEMORY_FOR_STORAGE = 131071
        }

        /// <summary>
        /// Byte codes written to the last byte of the log settings. GetModeFromListBox maps list
        /// positions to them; TR_MDE_TWB, TR_MDE_TDIFF and TR_MDE_NONE have no list entry, so this
        /// window never sends them.
        /// </summary>
        private enum TRUE_MODE : byte                                 /// Device States so called TRUE_MODE
        {
            TR_MDE_RH_TAIR = 0,
            TR_MDE_TDEW,
            TR_MDE_ENTHALPY,
            TR_MDE_TWB,
            TR_MDE_AQUANT,
            TR_MDE_WME,
            TR_MDE_TIR,
            TR_MDE_TSURFACE,
            TR_MDE_ABS,
            TR_MDE_TDIFF,
            TR_MDE_VAPOUR_PRESSURE,
            TR_MDE_NONE
        }

        /// <summary>
        /// Calculates the battery life
        /// </summary>
        internal ushort GetBatteryLife(ushort uiADCCount)
        {
            // Turns a raw battery ADC reading into remaining minutes by linear interpolation
            // between neighbouring entries of Battery_ADC and Battery_Time_in_Minutes. The two
            // tables are index-aligned, both 40 long, and the search needs Battery_ADC in
            // ascending order.
            byte ucCount;
            Int16 inAdcL = 0;
            Int16 inAdcH = 0;
            Int16 inTimeL = 0;
            Int16 inTimeH = 0;
            Int16 inAdcRange = 0;
            Int16 inTimeRange = 0;
            Int32 inTimeCount = 0;
            /// Look up in the array, get the battery life in minutes
            for (ucCount = 1; ucCount < 40; ucCount++)
            {
                // Stops at the first index from 1 whose table count is above the reading, so
                // ucCount ends on the upper point of the bracketing segment. Any reading below 556
                // stops at index 1 and uses the first segment.
                inAdcH = Battery_ADC[ucCount];
                if (uiADCCount < inAdcH)
                    break;
            }
            // A reading of 933 or more runs the loop to 40. Clamping to 39 reuses the last
            // segment, and inAdcH still holds 933 from the final pass, so the result is
            // extrapolated: 1000 gives (1000-923)*4/10+446 = 476.
            if (ucCount >= 40)
                ucCount = 39;
            // For a reading of 600 the loop stopped at index 6: inTimeH is 45, inAdcL is 595 and
            // inTimeL is 37.
            inTimeH = Battery_Time_in_Minutes[ucCount];
            inAdcL = Battery_ADC[ucCount - 1];
            inTimeL = Battery_Time_in_Minutes[ucCount - 1];
            // Neighbouring table counts differ by 9 or 10, so inAdcRange is never zero for the
            // division below.
            inAdcRange = (Int16)(inAdcH - inAdcL);
            inTimeRange = (Int16)(inTimeH - inTimeL);
            /// Interpolate between the two table points
            inTimeCount = uiADCCount - inAdcL;
            inTimeCount *= inTimeRange;
            inTimeCount /= inAdcRange;
            /// calculate the remaining life (add inTimeL)
            inTimeCount += inTimeL;
            // Readings below 546 give a negative result. For example, 500 gives (500-546)*7/10 =
            // -32, so 0 is returned.
            if (inTimeCount < 0)
                return 0;
            // Results above the Int16 maximum of 32767 are clamped to it.
            if (inTimeCount > 0x7fff)
                return (0x7fff);
            /// Int16 battery life value, clamp to it
            return ((ushort)inTimeCount);
        }
        /// <summary>
        /// Battery status look up table (ADC counts)
        /// </summary>
        Int16[] Battery_ADC =
            {
                546, 556, 566, 575, 585, 595, 605, 615, 625, 635,
                645, 655, 665, 675, 685, 694, 704, 714, 724, 734,
                744, 754, 764, 774, 784, 794, 804, 814, 823, 833,
                843, 853, 863, 873, 883, 893, 903, 913, 923, 933,
            };

        /// look up table, Battery voltage to time in minutes
        Int16[] Battery_Time_in_Minutes =
            {   0, 7, 15, 22, 30, 37, 45, 52, 60, 67,
                75, 82, 90, 97, 105, 112, 120, 127, 135, 142,
                150, 177, 204, 231, 258, 285, 312, 339, 366, 393,
                420, 423, 426, 429, 433, 436, 439, 443, 446, 450
            };
        /// <summary>
        /// Fields are set before InitializeComponent because EnableDisableControls, called below,
        /// reads the logging values from mainWindow.
        /// </summary>
        internal HardwareSettingsWindow(QuamerixDevice quamerixDevice, MainWindow mainWindow)
        {
            this.quamerixDevice = quamerixDevice;
            this.mainWindow = mainWindow;
            InitializeComponent();
            MMS2HardwareSettingsWindow.Title = NorlaDor.Properties.Resources.MMS2HardwareSettingsWindow;
            setGuiCaptions();
            // EnableDisableControls empties App.GetDeviceTime and App.SerialNumber, so the
            // SetSavedStatus call that follows shows blank time and serial fields and restores
            // only the temperature and humidity radio choices.
            EnableDisableControls(App.IsDeviceConnected);
            SetSavedStatus();
        }
        /// <summary>
        /// Loads every caption from localized resources and sets up the date/time picker's culture,
        /// patterns and initial value.
        /// </summary>
        private void setGuiCaptions()
        {
            HardwareSettingsTitle.Content = NorlaDor.Properties.Resources.NorlaDorHardwareSettings;
            InstrumentTabItem.Header = NorlaDor.Properties.Resources.Instrument;
            DateTimeGroupbox.Content = NorlaDor.Properties.Resources.DateTimeSetup;
            DeviceTimeCaption.Content = NorlaDor.Properties.Resources.DeviceTime;
            GetTime.Content = NorlaDor.Properties.Resources.GetTime;
            SystemTimeCaption.Content = NorlaDor.Properties.Resources.SystemTime;
            /// Changing the format of the date as per the user settings.
            dateTimePicker.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            dateTimePicker.Culture.DateTimeFormat.ShortTimePattern = "HH:mm:ss";
            dateTimePicker.SelectedValue = DateTime.Now;
            // The date order follows the persisted temperature setting: Celsius selects
            // day/month/year, otherwise month/day/year is used.
            if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
            {
                dateTimePicker.Culture.DateTimeFormat.ShortDatePattern = "dd'/'MM'/'yyyy";
            }
            else
            {
                dateTimePicker.Culture.DateTimeFormat.ShortDatePattern = "MM'/'dd'/'yyyy";
            }
            SetTime.Content = NorlaDor.Properties.Resources.SetTime;
            ClockSetCaption.Content = NorlaDor.Properties.Resources.ClockSetToSystemDateAndTime;
            SetPCTime.Content = NorlaDor.Properties.Resources.SetSystemTime;
            InstrumentSerialNumberCaption.Content = NorlaDor.Properties.Resources.DeviceSerialNumber;
            GetSerialNumber.Content = NorlaDor.Properties.Resources.GetSeriaNum;
            SwitchOffInstrument.Content = NorlaDor.Properties.Resources.SwitchOffInstrument;
            ClearMemory.Content = NorlaDor.Properties.Resources.ClearMemory;
            lblLogInterval.Content = NorlaDor.Properties.Resources.LogIntervalInMinutes;
            lblStartAfter.Content = NorlaDor.Properties.Resources.StartAfterInMinutes;
            lblStopAfter.Content = NorlaDor.Properties.Resources.StopAfterInMinutes;
            lblJobNumber.Content = NorlaDor.Properties.Resources.JobNumberForLogging;
            cmdSetLogParameters.Content = NorlaDor.Properties.Resources.SetLogParameters;
            btnStopLogging.Content = NorlaDor.Properties.Resources.StopLogging;
            LocalSettingsTabItem.Header = NorlaDor.Properties.Resources.LocalSettings;
            TemperatureSettingsCaption.Content = NorlaDor.Properties.Resources.TemperatureSettings;
            TemperatureSettingsCelsius.Content = NorlaDor.Properties.Resources.ViewTemperatureInC;
            TemperatureSettingsFahrenheit.Content = NorlaDor.Properties.Resources.ViewTemperatureInF;
            HumidityCalculationCaption.Content = NorlaDor.Properties.Resources.HumidityCalculation;
            HumidityCalculationDewPoint.Content = NorlaDor.Properties.Resources.CalculateDewPoint;
            HumidityCalculationPPMw.Content = NorlaDor.Properties.Resources.CalculatePPMw;
            HumidityCalculationGrainsPerPound.Content = NorlaDor.Properties.Resources.CalculateGrainsPerPound;
            HumidityCalculationGrainsPerKilogram.Content = NorlaDor.Properties.Resources.CalculateGramsPerGrams;
            SettingsTabItem.Header = NorlaDor.Properties.Resources.Settings;
            UserNameCaption.Content = NorlaDor.Properties.Resources.UserName;
            PasswordCaption.Content = NorlaDor.Properties.Resources.Password;
            Login.Content = NorlaDor.Properties.Resources.Login;
            SendButton.Content = NorlaDor.Properties.Resources.Send;
            ClearButton.Content = NorlaDor.Properties.Resources.Clear;
            OK.Content = NorlaDor.Properties.Resources.OK;
            Cancel.Content = NorlaDor.Properties.Resources.Cancel;
        }
        /// <summary>
        /// Sets the enabled state of every device control from one flag. Whatever the flag, it
        /// clears the shown device time and serial number together with their App copies. It also
        /// reloads the four logging boxes from mainWindow, replacing any unsaved edits in them.
        /// </summary>
        internal void EnableDisableControls(bool enable)
        {
            DeviceTime.Text = string.Empty;
            GetTime.IsEnabled = enable;
            App.GetDeviceTime = string.Empty;
            SetTime.IsEnabled = enable;
            SetPCTime.IsEnabled = enable;
            InstrumentSerialNumberText.Content = string.Empty;
            GetSerialNumber.IsEnabled = enable;
            App.SerialNumber = string.Empty;
            SwitchOffInstrument.IsEnabled = enable;
            ClearMemory.IsEnabled = enable;
            SendButton.IsEnabled = enable;
            cmdSetLogParameters.IsEnabled = enable;
            // The job number, start-after, stop-after and interval boxes are refilled from
            // mainWindow on every call.
            txtJobNumber.Text = mainWindow.usJobNumber.ToString();
            txtWaitBeforeFirst.Text = mainWindow.usStartAfter.ToString();
            txtStopAfter.Text = mainWindow.usStopAfter.ToString();
            txtLogInterval.Text = mainWindow.usLogInterval.ToString();
            txtJobNumber.IsEnabled = enable;
            txtWaitBeforeFirst.IsEnabled = enable;
            txtStopAfter.IsEnabled = enable;
            txtLogInterval.IsEnabled = enable;
            lstTrueMode.IsEnabled = enable;
            btnStopLogging.IsEnabled = enable;
        }
        /// <summary>
        /// Shows the App copies of the device time and serial number, and selects the radio button
        /// matching App.TemperatureInCelsius. Dew point is always checked, whatever was chosen
        /// before.
        /// </summary>
        internal void SetSavedStatus()
        {
            DeviceTime.Text = App.GetDeviceTime;
            InstrumentSerialNumberText.Content = App.SerialNumber;
            if (App.TemperatureInCelsius)
            {
                TemperatureSettingsCelsius.IsChecked = true;
            }
            else
            {
                TemperatureSettingsFahrenheit.IsChecked = true;
            }
            HumidityCalculationDewPoint.IsChecked = true;
        }
        /// <summary>
        /// Asks mainWindow to read the device clock into the DeviceTime box. Any SystemException is
        /// treated as a lost link: the port name is cleared and the main window is told the device
        /// is gone.
        /// </summary>
        private void GetTime_Click(object sender, RoutedEventArgs e)
        {
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Wait;
            /// Get Time
            try
            {
                mainWindow.GetDeviceTime(DeviceTime);
            }
            catch (SystemException sEx)
            {
                Trace.WriteLine(sEx.Message);
                App.MessageBox(sEx.Message);
                quamerixDevice.connectedPort = string.Empty;
                mainWindow.DeviceDisConnected();
            }
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Reads the picker value, rejects years from 2100 up, and passes the value on to setTime
        /// after a round trip through a fixed-format string.
        /// </summary>
        private void SetTime_Click(object sender, RoutedEventArgs e)
        {
            DateTime enteredDateTime;
            string sdt = string.Empty;
            enteredDateTime = (DateTime)dateTimePicker.SelectedValue;
            try
            {
                // Dates in year 2100 or later are refused before anything is sent.
                if (enteredDateTime.Year >= 2100)
                {
                    App.MessageBox(NorlaDor.Properties.Resources.YearShouldBeInBetween2000And2099);
                    return;
                }
            }
            catch (SystemException sEx)
            {
                App.MessageBox(sEx.Message);
                return;
            }
            try
            {
                /// Parse the Time and date from the date time picker
                sdt = enteredDateTime.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                setTime(App.GetDate(sdt));
            }
            catch (SystemException sEx)
            {
                MessageBox.Show(sEx.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Shared by the manual and PC-time buttons. It repeats the year check because
        /// SetSystemTime_Click passes DateTime.Now straight in. A success message appears only when
        /// mainWindow.SetSystemTime returns true; a false result shows nothing here.
        /// </summary>
        private void setTime(DateTime dt)
        {
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                if (dt.Year >= 2100)
                {
                    /// change the mouse cursor
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    App.MessageBox(NorlaDor.Properties.Resources.YearShouldBeInBetween2000And2099);
                    return;
                }
                if (mainWindow.SetSystemTime(dt))
                {
                    /// Set the Date of the Device
                    MessageBox.Show(NorlaDor.Properties.Resources.SuccessfullySetTime, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (SystemException sEx)
            {
                // A thrown exception is reported as no communication, and the connection is
                // dropped in the same way as in GetTime_Click.
                Trace.WriteLine(sEx.Message);
                MessageBox.Show(NorlaDor.Properties.Resources.NoCommunicationWithDevice, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                quamerixDevice.connectedPort = string.Empty;
                mainWindow.DeviceDisConnected();
            }
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Sets the Time with PC Time
        /// </summary>
        private void SetSystemTime_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current PC clock through setTime, so it gets the same year check and
            // error handling.
            setTime(System.DateTime.Now);
        }
        /// <summary>
        /// Gets the Serial Number Of the Device
        /// </summary>
        private void GetSerialNumber_Click(object sender, RoutedEventArgs e)
        {
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // Dispatcher.Invoke runs the delegate synchronously, so the wait cursor stays on until
            // the serial number has been read and shown.
            InstrumentSerialNumberText.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                int i;
                int ilength;
                byte[] displayString = new byte[14];
                byte[] serialNo = new byte[6];
                /// Get the Serial number
                serialNo = quamerixDevice.GetSerialNumber();
                mainWindow.SerialCommStatus();
                // ilength is the write position in displayString and, at the end, the number of
                // characters to convert.
                ilength = 0; /// Load 0, increment it after loading.
                if (SerialData.Success == quamerixDevice.SerialCommunicationStatus)
                {
                    /// Serial Number Obtained, convert the serial number based on the Mode
                    for (i = 0; i < 2; i++)
                    {
                        /// Hbyte of the serial number
                        displayString[ilength++] = (byte)((serialNo[i] >> 4) + 0x30);
                        /// Lbyte of the serial number
                        displayString[ilength++] = (byte)((serialNo[i] & 0x0f) + 0x30);
                    }
                    displayString[ilength++] = (byte)('-');
                    for (i = 2; i < 4; i++)
                    {
                        /// Hbyte of the serial number
                        displayString[ilength++] = (byte)((serialNo[i] >> 4) + 0x30);
                        /// Lbyte of the serial number
                        displayString[ilength++] = (byte)((serialNo[i] & 0x0f) + 0x30);
                    }
                    displayString[ilength++] = (byte)('-');
                    displayString[ilength++] = (byte)((serialNo[4] >> 4) + 0x30);
                    displayString[ilength++] = (byte)((serialNo[4] & 0x0f) + 0x30);
                    /// Model 9800 - the sixth byte is part of the serial number as well
                    if (App.deviceNo == "9800")
                    {
                        displayString[ilength++] = (byte)((serialNo[5] >> 4) + 0x30);
                        displayString[ilength++] = (byte)((serialNo[5] & 0x0f) + 0x30);
                    }
                    // Only the first ilength bytes are converted. The text is also cached in
                    // App.SerialNumber, which SetSavedStatus reads back.
                    InstrumentSerialNumberText.Content = Encoding.ASCII.GetString(displayString, 0, ilength);
                    App.SerialNumber = Encoding.ASCII.GetString(displayString, 0, ilength);
                }
            }));
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Switches Off the particular instument.
        /// </summary>
        private void SwitchOffInstrument_Click(object sender, RoutedEventArgs e)
        {
            // Asks for a Yes/No confirmation in the custom dialog; only Yes goes on to the device.
            CustomMessageBox Mb = new CustomMessageBox();
            Mb.MessageTitle.Content = NorlaDor.Properties.Resources.MessageCaption;
            Mb.textBlock1.Text = NorlaDor.Properties.Resources.AreYouSureToSwitchOffDevice;
            Mb.Yes.Content = NorlaDor.Properties.Resources.Yes;
            Mb.No.Content = NorlaDor.Properties.Resources.No;
            Mb.Yes.Visibility = Visibility.Visible;
            Mb.No.Visibility = Visibility.Visible;
            Mb.OK.Visibility = Visibility.Hidden;
            Uri uri2 = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
            Mb.image.Source = new BitmapImage(uri2);
            Mb.ShowDialog();
            if (Mb.isYesPressed)
            {
                // The password must be accepted first; only then is the shutdown command sent.
                if (quamerixDevice.AcceptPassword(Encoding.ASCII.GetBytes(devicePassword)))
                {
                    /// Shutdown the device
                    if (quamerixDevice.ShutdownDevice())
                    {
                        // After a successful shutdown the port is closed, the main window is told,
                        // the port name and App.IsDeviceConnected are cleared, and both windows
                        // disable their device controls.
                        quamerixDevice.ClosePort();
                        /// Update the Device status
                        mainWindow.DeviceDisConnected();
                        quamerixDevice.connectedPort = string.Empty;
                        App.IsDeviceConnected = false;
                        EnableDisableControls(false);
                        mainWindow.DisableDeviceControls();
                        MessageBox.Show(NorlaDor.Properties.Resources.DeviceSuccessfullySwitchedOFF, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK);
                    }
                    else
                    {
                        /// Switches off Failed
                        mainWindow.SerialCommStatus();
                    }
                }
                else
                {
                    /// Password not Accepted
                    MessageBox.Show(NorlaDor.Properties.Resources.NoCommunicationWithDevice, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // A refused password is treated as lost communication: the port name is
                    // cleared and the main window is told the device is disconnected.
                    quamerixDevice.connectedPort = string.Empty;
                    mainWindow.DeviceDisConnected();
                }
            }
        }
        /// <summary>
        /// Clears the Instrument Memory
        /// </summary>
        private void ClearMemoryButton_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation, then sends the password and a reset of the log pointer.
            CustomMessageBox Mb = new CustomMessageBox();
            Mb.MessageTitle.Content = NorlaDor.Properties.Resources.MessageCaption;
            Mb.textBlock1.Text = NorlaDor.Properties.Resources.ClearMemoryMessage;
            Mb.Yes.Content = NorlaDor.Properties.Resources.Yes;
            Mb.No.Content = NorlaDor.Properties.Resources.No;
            Mb.Yes.Visibility = Visibility.Visible;
            Mb.No.Visibility = Visibility.Visible;
            Mb.OK.Visibility = Visibility.Hidden;
            Uri uri2 = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
            Mb.image.Source = new BitmapImage(uri2);
            Mb.ShowDialog();
            if (Mb.isYesPressed)
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Wait;
                // Both a refused password and a failed reset go to SerialCommStatus, and the
                // connection stays marked as open.
                if (quamerixDevice.AcceptPassword(Encoding.ASCII.GetBytes(devicePassword)))
                {
                    /// Change the mouse cursor
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    if (quamerixDevice.ResetLogPointer())
                    {
                        App.MessageBox(NorlaDor.Properties.Resources.SuccessfullyClearedDeviceMemory);
                    }
                    else
                    {
                        /// Clearing Memory Failed
                        mainWindow.SerialCommStatus();
                    }
                }
                else
                {
                    /// Password not Accepted
                    mainWindow.SerialCommStatus();
                }
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        /// <summary>
        /// Enables DebugWindowCanvas only when both fields equal the stored user name and password
        /// settings. Otherwise both fields are cleared and focus returns to the user name.
        /// </summary>
        private void Login_Click(object sender, RoutedEventArgs e)
        {
            if ((userNameTextBox.Text == Properties.Settings.Default.UserName) &&
                PasswordTextBox.Password == Properties.Settings.Default.Password)
            {
                DebugWindowCanvas.IsEnabled = true;
            }
            else
            {
                App.MessageBox(NorlaDor.Properties.Resources.UserPwdMessage);
                userNameTextBox.Clear();
                PasswordTextBox.Clear();
                userNameTextBox.Focus();
            }
        }
        /// <summary>
        /// Sends a raw command typed as decimal byte values separated by spaces and adds the
        /// exchange to the output box.
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            string command = CommandInput.Text;
            if (command.Length > 0)
            {
                // Tokens are split on single spaces, and each must be a decimal value from 0 to
                // 255: "1 32 255" becomes bytes 1, 32, 255. Hex values, values above 255, or an
                // empty token from a double space stop the whole command, and nothing is sent.
                string[] commandArray = command.Split(' ');
                byte[] cmdByteArray = new byte[commandArray.Length];
                for (int i = 0; i < cmdByteArray.Length; i++)
                {
                    try
                    {
                        cmdByteArray[i] = byte.Parse(commandArray[i]);
                    }
                    catch (SystemException sEx)
                    {
                        Trace.WriteLine(sEx.Message);
                        App.MessageBox(NorlaDor.Properties.Resources.InputError);
                        CommandInput.Clear();
                        CommandInput.Focus();
                        return;
                    }
                }
                // The whole parsed array is passed together with its length.
                quamerixDevice.ExecuteCommand(cmdByteArray, cmdByteArray.Length);
                // The newest exchange goes on top: first the received data after "<--", then the
                // sent command after "-->", then the earlier output.
                CommandOutput.Text = string.Format("<-- {0}{3}--> {1}{3}{2}", quamerixDevice.RecievedDataString, quamerixDevice.SentCommand, CommandOutput.Text, Environment.NewLine);
            }
        }
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            CommandOutput.Clear();
        }
        /// <summary>
        /// Copies the four logging boxes into mainWindow as Int16 and nothing is sent to the
        /// device. A non-numeric or out-of-range entry shows a message and keeps the window open.
        /// If a later field fails, earlier fields are already copied. After that, SaveStatus runs,
        /// then the window closes.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mainWindow.usJobNumber = Convert.ToInt16(txtJobNumber.Text);
                mainWindow.usStartAfter = Convert.ToInt16(txtWaitBeforeFirst.Text);
                mainWindow.usStopAfter = Convert.ToInt16(txtStopAfter.Text);
                mainWindow.usLogInterval = Convert.ToInt16(txtLogInterval.Text);
            }
            catch (SystemException sEx)
            {
                Trace.WriteLine(sEx.Message);
                App.MessageBox(NorlaDor.Properties.Resources.PleaseEnterNumbersOnly);
                return;
            }
            SaveStatus();
            Close();
            mainWindow.UpdateLayout();
        }

        /// <summary>
        /// Writes App.TemperatureInCelsius into the user settings and saves them. Any exception is
        /// shown in a message box rather than thrown.
        /// </summary>
        internal void Savepending()
        {
            try
            {
                Properties.Settings.Default.TemperatureInCelsius = App.TemperatureInCelsius;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Compares the Celsius radio button with the persisted setting, not with App. When they
        /// differ, App.TemperatureInCelsius and App.TemperatureSettingsChanged are set and the
        /// reset message is shown. Nothing is persisted here; Savepending does that.
        /// </summary>
        internal void SaveStatus()
        {
            if (TemperatureSettingsCelsius.IsChecked.Value != Properties.Settings.Default.TemperatureInCelsius)
            {
                App.TemperatureInCelsius = TemperatureSettingsCelsius.IsChecked.Value;
                App.TemperatureSettingsChanged = true;
                MessageBox.Show(NorlaDor.Properties.Resources.ResetMessage, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                App.TemperatureSettingsChanged = false;
            }
        }
        /// <summary>
        /// Closes without copying the logging boxes or the temperature choice anywhere.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            mainWindow.UpdateLayout();
        }
        /// <summary>
        /// Acts only once the text reaches the MaxLength set on the box. A value above 60 is
        /// replaced by "60", and focus moves to the start-after box at its first character.
        /// </summary>
        private void txtLogInterval_TextChanged(object sender, TextChangedEventArgs e)
        {
            /// If we reach the maximum length of the text, then shift the focus to the next control
            if (txtLogInterval.Text.Length >= txtLogInterval.MaxLength)
            {
                /// Check for the maximum value
                if (Convert.ToInt32(txtLogInterval.Text) > (UInt32)60)
                {
                    txtLogInterval.Text = "60";
                }
                txtWaitBeforeFirst.SelectionStart = 0;
                txtWaitBeforeFirst.Focus();
            }
        }
        /// <summary>
        /// Numpad digits, top-row digits with Shift not the only modifier, Tab and Enter pass.
        /// Every other key, including Backspace and Delete, shows the warning and is swallowed by
        /// setting Handled.
        /// </summary>
        private void txtLogInterval_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            /// Allow numbers from the numeric keypad
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                return;
            /// Allow numbers, tab and enter
            if ((Convert.ToInt32(e.Key) >= (int)Key.D0 && Convert.ToInt32(e.Key) <= (int)Key.D9 && Keyboard.Modifiers != ModifierKeys.Shift) || (Convert.ToInt32(e.Key) == (int)Key.Tab) || (Convert.ToInt32(e.Key) == (int)Key.Enter))
            {
                return;
            }
            /// Show the message
            App.MessageBox(NorlaDor.Properties.Resources.PleaseEnterNumbersOnly);
            e.Handled = true;
        }
        private void txtLogInterval_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        /// <summary>
        /// At full length, values above 999 are replaced by "999", and focus moves on to the
        /// stop-after box.
        /// </summary>
        private void txtWaitBeforeFirst_TextChanged(object sender, TextChangedEventArgs e)
        {
            /// If we reach the maximum length of the text, then shift the focus to the next control
            if (txtWaitBeforeFirst.Text.Length >= txtWaitBeforeFirst.MaxLength)
            {
                /// Check for the maximum value
                if (Convert.ToInt32(txtWaitBeforeFirst.Text) > (UInt32)LOG_SETUP_MAX_LIMITS.MAX_RECORDCOUNT_PER_STUDY)
                {
                    txtWaitBeforeFirst.Text = ((UInt32)LOG_SETUP_MAX_LIMITS.MAX_RECORDCOUNT_PER_STUDY).ToString();
                }
                txtStopAfter.SelectionStart = 0;
                txtStopAfter.Focus();
            }
        }
        /// <summary>
        /// Same key filter as the interval box.
        /// </summary>
        private void txtWaitBeforeFirst_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            /// Allow numbers from the numeric keypad
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                return;
            /// Allow numbers, tab and enter
            if ((Convert.ToInt32(e.Key) >= (int)Key.D0 && Convert.ToInt32(e.Key) <= (int)Key.D9 && Keyboard.Modifiers != ModifierKeys.Shift) || (Convert.ToInt32(e.Key) == (int)Key.Tab) || (Convert.ToInt32(e.Key) == (int)Key.Enter))
            {
                return;
            }
            /// Show the message
            App.MessageBox(NorlaDor.Properties.Resources.PleaseEnterNumbersOnly);
            e.Handled = true;
        }
        /// <summary>
        /// Same key filter as the interval box.
        /// </summary>
        private void txtStopAfter_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            /// Allow numbers from the numeric keypad
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                return;
            /// Allow numbers, tab and enter
            if ((Convert.ToInt32(e.Key) >= (int)Key.D0 && Convert.ToInt32(e.Key) <= (int)Key.D9 && Keyboard.Modifiers != ModifierKeys.Shift) || (Convert.ToInt32(e.Key) == (int)Key.Tab) || (Convert.ToInt32(e.Key) == (int)Key.Enter))
            {
                return;
            }
            /// Show the message
            App.MessageBox(NorlaDor.Properties.Resources.PleaseEnterNumbersOnly);
            e.Handled = true;
        }
        /// <summary>
        /// At full length, values above 999 are replaced by "999", and focus moves on to the job
        /// number box.
        /// </summary>
        private void txtStopAfter_TextChanged(object sender, TextChangedEventArgs e)
        {
            /// If we reach the maximum length of the text, then shift the focus to the next control
            if (txtStopAfter.Text.Length >= txtStopAfter.MaxLength)
            {
                /// Check for the maximum value
                if (Convert.ToInt32(txtStopAfter.Text) > (UInt32)LOG_SETUP_MAX_LIMITS.MAX_RECORDCOUNT_PER_STUDY)
                {
                    txtStopAfter.Text = ((UInt32)LOG_SETUP_MAX_LIMITS.MAX_RECORDCOUNT_PER_STUDY).ToString();
                }
                txtJobNumber.SelectionStart = 0;
                txtJobNumber.Focus();
            }
        }
        /// <summary>
        /// The job number is the last box in the chain, so it only clamps and moves no focus.
        /// Values above 255 become "255" so the number fits in one settings byte.
        /// </summary>
        private void txtJobNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            /// If we reach the maximum length of the text, then check the value
            if (txtJobNumber.Text.Length >= txtJobNumber.MaxLength)
            {
                /// Check for the maximum value
                if (Convert.ToInt32(txtJobNumber.Text) > 255)
                {
                    txtJobNumber.Text = "255";
                }
            }
        }
        /// <summary>
        /// Same key filter as the interval box.
        /// </summary>
        private void txtJobNumber_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            /// Allow numbers from the numeric keypad
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                return;
            /// Allow numbers, tab and enter
            if ((Convert.ToInt32(e.Key) >= (int)Key.D0 && Convert.ToInt32(e.Key) <= (int)Key.D9 && Keyboard.Modifiers != ModifierKeys.Shift) || (Convert.ToInt32(e.Key) == (int)Key.Tab) || (Convert.ToInt32(e.Key) == (int)Key.Enter))
            {
                return;
            }
            /// Show the message
            App.MessageBox(NorlaDor.Properties.Resources.PleaseEnterNumbersOnly);
            e.Handled = true;
        }
        private void Canvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        /// <summary>
        /// Validates the four boxes, checks that the requested records fit in free log memory and
        /// that the battery lasts long enough, then stores the values in mainWindow and writes an
        /// 8-byte settings block to the device.
        /// </summary>
        private void cmdSetLogParameters_Click(object sender, RoutedEventArgs e)
        {
            byte[] param = new byte[2];
            byte[] settings = new byte[8];
            byte[] SendSettings = new byte[4];
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // The checks run in this order. The first failing check restores the cursor, shows its
            // message and focuses that box, and nothing is stored or sent.
            if (txtLogInterval.Text == "")
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.InvalidLogInterval);
                txtLogInterval.SelectionStart = 0;
                txtLogInterval.Focus();
            }
            else if (Convert.ToUInt16(txtLogInterval.Text) == 0)
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.LogIntervalMustBeInBetween1To60);
                txtLogInterval.SelectionStart = 0;
                txtLogInterval.Focus();
            }
            else if (txtWaitBeforeFirst.Text == "")
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.InvalidStartAftertime);
                txtWaitBeforeFirst.SelectionStart = 0;
                txtWaitBeforeFirst.Focus();
            }
            else if (txtStopAfter.Text == "")
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.InvalidStopAfterTime);
                txtStopAfter.SelectionStart = 0;
                txtStopAfter.Focus();
            }
            else if (Convert.ToUInt16(txtStopAfter.Text) == 0)
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.StopAfterintervalMustBeInBetween1To400);
                txtStopAfter.SelectionStart = 0;
                txtStopAfter.Focus();
            }
            else if (txtJobNumber.Text == "")
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.InvalidJobNumber);
                txtJobNumber.SelectionStart = 0;
                txtJobNumber.Focus();
            }
            else if (Convert.ToUInt16(txtJobNumber.Text) == 0)
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.JobNumberShouldBeGreaterThan0);
                txtJobNumber.SelectionStart = 0;
                txtJobNumber.Focus();
            }
            else if (Convert.ToUInt16(txtJobNumber.Text) > 255)
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.JobNumberShouldBeGreaterThan0AndLessThan256);
                txtJobNumber.SelectionStart = 0;
                txtJobNumber.Focus();
            }
            else if (Convert.ToUInt16(txtStopAfter.Text) < Convert.ToUInt16(txtLogInterval.Text))
            {
                /// change the mouse cursor
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                App.MessageBox(NorlaDor.Properties.Resources.StopAfterTimeShouldBeGreaterThanLogInterval);
                txtStopAfter.SelectionStart = 0;
                txtStopAfter.Focus();
            }
            else
            {
                UInt32 uiMemoryAvialbleForLog;
                Int16 inBatteryADCCount;
                UInt16 uiBatteryADCCount;
                UInt16 uiMaxRecordCountSet;
                UInt16 uiMaxRecordCountSetFromMemory;
                UInt16 uiLogInterval;
                // Settings layout: bytes 0-1 interval, bytes 2-3 start-after and bytes 4-5
                // stop-after as UInt16 in the host's byte order through BitConverter, byte 6 job
                // number, byte 7 true-mode code.
                uiLogInterval = Convert.ToUInt16(txtLogInterval.Text);
                param = BitConverter.GetBytes(uiLogInterval);
                settings[0] = param[0];
                settings[1] = param[1];
                UInt16 uiStartAfter = Convert.ToUInt16(txtWaitBeforeFirst.Text);
                param = BitConverter.GetBytes(uiStartAfter);
                settings[2] = param[0];
                settings[3] = param[1];
                UInt16 uiStopAfter = Convert.ToUInt16(txtStopAfter.Text);
                param = BitConverter.GetBytes(uiStopAfter);
                settings[4] = param[0];
                settings[5] = param[1];
                settings[6] = Convert.ToByte(txtJobNumber.Text);
                // A list index of -1, meaning no selection, falls to the default case and gives
                // TR_MDE_RH_TAIR.
                settings[7] = GetModeFromListBox(lstTrueMode.SelectedIndex);
                /// Get the Free Lof Record Pointer
                SendSettings = quamerixDevice.getLogPointer();
                uiMemoryAvialbleForLog = BitConverter.ToUInt32(SendSettings, 0);
                // Integer division, for example stop-after 400 with interval 7 gives 57 records.
                uiMaxRecordCountSet = (UInt16)(uiStopAfter / uiLogInterval);
                // Records that still fit: with a pointer of 100000, (131071-100000)/21 = 31071/21
                // = 1479.
                uiMaxRecordCountSetFromMemory = (UInt16)(((UInt32)LOG_SETUP_MAX_LIMITS.MAX_MEMORY_FOR_STORAGE - uiMemoryAvialbleForLog) / MAX_LOG_RECORD_SIZE);
                string message;
                // When more records are requested than fit, the message shows the number that fit
                // and the handler ends; nothing is stored or sent.
                if (uiMaxRecordCountSet > uiMaxRecordCountSetFromMemory)
                {
                    /// change the mouse cursor
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    message = NorlaDor.Properties.Resources.MemoryAvialableFor + uiMaxRecordCountSetFromMemory + NorlaDor.Properties.Resources.RecordsOnly + "\n" + NorlaDor.Properties.Resources.SetParametersAsPerAvialbility;
                    MessageBox.Show(message);
                }
                else
                {
                    /// Get the battery ADC count
                    quamerixDevice.GetADCCounts((byte)ADCCHANNEL.ADC_BATTERY_STATUS, param);
                    mainWindow.SerialCommStatus();
                    // If the battery read fails, the battery check is skipped and the code goes
                    // straight on to store and send the settings.
                    if (SerialData.Success == quamerixDevice.SerialCommunicationStatus)
                    {
                        /// Read battery level and calculate the remaining Battery Life
                        inBatteryADCCount = BitConverter.ToInt16(param, 0);
                        // This one exact reading, -1*0x8000+11 = -32757, is set to zero minutes
                        // instead of being looked up in the tables.
                        if (inBatteryADCCount == -1 * 0x8000 + 11)
                        {
                            uiBatteryADCCount = 0;
                        }
                        else
                        {
                            // The signed reading is cast to UInt16 for the lookup; the variable
                            // then holds remaining minutes.
                            uiBatteryADCCount = GetBatteryLife((UInt16)(inBatteryADCCount));
                        }
                        // Minutes needed are start-after plus stop-after; for example 30 + 400 =
                        // 430 is compared with the remaining battery minutes.
                        UInt16 uiMinutesRequiredForLogging = (UInt16)(uiStartAfter + uiStopAfter);
                        if (uiBatteryADCCount < uiMinutesRequiredForLogging)
                        {
                            // When the battery runs out before logging even starts, the message
                            // quotes the start-after time; otherwise it quotes the total minutes
                            // needed.
                            if (uiStartAfter > uiBatteryADCCount)
                            {
                                /// change the mouse cursor
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                                message = NorlaDor.Properties.Resources.YouEnteredStartAfterTime + uiStartAfter + "\n" + NorlaDor.Properties.Resources.BatteryAvialableFor + uiBatteryADCCount + NorlaDor.Properties.Resources.MinutesOnlyAsPerBaseLine + "\n" + NorlaDor.Properties.Resources.DoYouWantToSetLoggingParameters;
                                CustomMessageBox Mb = new CustomMessageBox();
                                Mb.MessageTitle.Content = NorlaDor.Properties.Resources.MessageCaption;
                                Mb.textBlock1.Text = message;
                                Mb.Yes.Content = NorlaDor.Properties.Resources.Yes;
                                Mb.No.Content = NorlaDor.Properties.Resources.No;
                                Mb.Yes.Visibility = Visibility.Visible;
                                Mb.No.Visibility = Visibility.Visible;
                                Mb.OK.Visibility = Visibility.Hidden;
                                Uri uri2 = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                                Mb.image.Source = new BitmapImage(uri2);
                                // Yes falls through to store and send the settings; No returns and
                                // leaves mainWindow and the device unchanged.
                                Mb.ShowDialog();
                                if (Mb.isYesPressed)
                                {
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else if (uiBatteryADCCount < uiMinutesRequiredForLogging)
                            {
                                /// change the mouse cursor
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                                message = NorlaDor.Properties.Resources.RequiredBatteryLifeis + uiMinutesRequiredForLogging + "\n" + NorlaDor.Properties.Resources.BatteryAvialableFor + uiBatteryADCCount + NorlaDor.Properties.Resources.MinutesOnlyAsPerBaseLine + "\n" + NorlaDor.Properties.Resources.DoYouWantToSetLoggingParameters;
                                CustomMessageBox Mb = new CustomMessageBox();
                                Mb.MessageTitle.Content = NorlaDor.Properties.Resources.MessageCaption;
                                Mb.textBlock1.Text = message;
                                Mb.Yes.Content = NorlaDor.Properties.Resources.Yes;
                                Mb.No.Content = NorlaDor.Properties.Resources.No;
                                Mb.Yes.Visibility = Visibility.Visible;
                                Mb.No.Visibility = Visibility.Visible;
                                Mb.OK.Visibility = Visibility.Hidden;
                                Uri uri2 = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                                Mb.image.Source = new BitmapImage(uri2);
                                // Same choice as above: Yes continues to the store and send step,
                                // No returns without changes.
                                Mb.ShowDialog();
                                if (Mb.isYesPressed)
                                {
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                    /// Store the values entered by the user
                    mainWindow.usJobNumber = Convert.ToInt16(txtJobNumber.Text);
                    mainWindow.usStartAfter = Convert.ToInt16(txtWaitBeforeFirst.Text);
                    mainWindow.usStopAfter = Convert.ToInt16(txtStopAfter.Text);
                    mainWindow.usLogInterval = Convert.ToInt16(txtLogInterval.Text);
                    quamerixDevice.setLogParameters(settings);
                    mainWindow.SerialCommStatus();
                    if (SerialData.Success == quamerixDevice.SerialCommunicationStatus)
                    {
                        // On success the boxes are rewritten from the bytes actually sent.
                        // uiLogInterval is reused as scratch for each UInt16 read back.
                        uiLogInterval = BitConverter.ToUInt16(settings, 0);
                        txtLogInterval.Text = Convert.ToString(uiLogInterval);
                        uiLogInterval = BitConverter.ToUInt16(settings, 2);
                        txtWaitBeforeFirst.Text = Convert.ToString(uiLogInterval);
                        uiLogInterval = BitConverter.ToUInt16(settings, 4);
                        txtStopAfter.Text = Convert.ToString(uiLogInterval);
                        txtJobNumber.Text = Convert.ToString(settings[6]);
                        /// change the mouse cursor
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        App.MessageBox(NorlaDor.Properties.Resources.LogParametersSuccessfullySet);
                    }
                    /// change the mouse cursor
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }
        /// <summary>
        /// Nine entries are added. Their order must match the case numbers in GetModeFromListBox,
        /// because only the selected index is sent.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lstTrueMode.Items.Add("RH+TEMP");
            lstTrueMode.Items.Add("DEWPOINT");
            lstTrueMode.Items.Add("ENTHALPY");
            lstTrueMode.Items.Add("AQUANT");
            lstTrueMode.Items.Add("WME");
            lstTrueMode.Items.Add("IR");
            lstTrueMode.Items.Add("SURF-TEMP");
            lstTrueMode.Items.Add("ABS-HUM");
            lstTrueMode.Items.Add("Vapour-Pres");
        }
        /// <summary>
        /// The list skips TWB and TDIFF, so from index 3 on the code differs from the index: index
        /// 3 AQUANT gives 4, index 5 IR gives 6, index 8 Vapour-Pres gives 10. Any index outside 0
        /// to 8 keeps the RH_TAIR default of 0.
        /// </summary>
        private byte GetModeFromListBox(int uiModeListBoxIndex)
        {
            byte uiMode = (byte)TRUE_MODE.TR_MDE_RH_TAIR;
            switch (uiModeListBoxIndex)
            {
                case 0:
                    uiMode = (byte)TRUE_MODE.TR_MDE_RH_TAIR;
                    break;
                case 1:
                    uiMode = (byte)TRUE_MODE.TR_MDE_TDEW;
                    break;
                case 2:
                    uiMode = (byte)TRUE_MODE.TR_MDE_ENTHALPY;
                    break;
                case 3:
                    uiMode = (byte)TRUE_MODE.TR_MDE_AQUANT;
                    break;
                case 4:
                    uiMode = (byte)TRUE_MODE.TR_MDE_WME;
                    break;
                case 5:
                    uiMode = (byte)TRUE_MODE.TR_MDE_TIR;
                    break;
                case 6:
                    uiMode = (byte)TRUE_MODE.TR_MDE_TSURFACE;
                    break;
                case 7:
                    uiMode = (byte)TRUE_MODE.TR_MDE_ABS;
                    break;
                case 8:
                    uiMode = (byte)TRUE_MODE.TR_MDE_VAPOUR_PRESSURE;
                    break;
                default:
                    break;
            }
            return uiMode;
        }
        private void btnStopLogging_Click(object sender, RoutedEventArgs e)
        {
            byte[] ucLoggingStatus = new byte[2];
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Wait;
            /// Check whether logging is in progress
            if (quamerixDevice.GetLoggingStatus(ucLoggingStatus))
            {
                // A zero in the first status byte is taken as logging in progress, and any other
                // value shows the no-logging message.
                if (ucLoggingStatus[0] == 0)
                {
                    CustomMessageBox Mb = new CustomMessageBox();
                    Mb.MessageTitle.Content = NorlaDor.Properties.Resources.MessageCaption;
                    Mb.textBlock1.Text = NorlaDor.Properties.Resources.AreYouReallyWantToStopLogging;
                    Mb.Yes.Content = NorlaDor.Properties.Resources.Yes;
                    Mb.No.Content = NorlaDor.Properties.Resources.No;
                    Mb.Yes.Visibility = Visibility.Visible;
                    Mb.No.Visibility = Visibility.Visible;
                    Mb.OK.Visibility = Visibility.Hidden;
                    Uri uri2 = new Uri("/NorlaDor;component/Images/question.ico", UriKind.Relative);
                    Mb.image.Source = new BitmapImage(uri2);
                    Mb.ShowDialog();
                    if (Mb.isYesPressed)
                    {
                        /// change the mouse cursor
                        this.Cursor = System.Windows.Input.Cursors.Wait;
                        /// Logging is in Progress stop it and Show the Message
                        if (quamerixDevice.StopLogging())
                        {
                            App.MessageBox(NorlaDor.Properties.Resources.LoggingStoppedSuccessfully);
                        }
                        else
                        {
                            // A failed stop command goes to SerialCommStatus, and no message is
                            // shown here.
                            mainWindow.SerialCommStatus();
                        }
                        /// change the mouse cursor
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                }
                else
                {
                    App.MessageBox(NorlaDor.Properties.Resources.NoLoggingInProgress);
                    /// change the mouse cursor
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            else
            {
                mainWindow.SerialCommStatus();
            }
            /// change the mouse cursor
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Empty handler: the Celsius choice is read only in SaveStatus when OK is pressed.
        /// </summary>
        private void TemperatureSettingsCelsius_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Empty handler: the Fahrenheit choice takes effect only through SaveStatus.
        /// </summary>
        private void TemperatureSettingsFahrenheit_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Only Escape, Scroll, Select, the arrow keys and Tab pass. Every typed character is
        /// marked handled, so the value changes only through the picker's own navigation.
        /// </summary>
        private void dateTimePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Scroll || e.Key == Key.Select || e.Key == Key.Up ||
                e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Left || e.Key == Key.Tab)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marking the right-button release handled stops it from going any further.
        /// </summary>
        private void dateTimePicker_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
