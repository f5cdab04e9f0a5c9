using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using NorlaDor.Properties;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    internal partial class App : Application
    {
        internal const string CSVFormat = "csv Files (*.csv)|*.csv|All files (*.*)|*.*";
        internal const string CSVFile = "csv";

        /// <summary>   
        ///  Boolean to check for Temperature Settings change in Settings Button
        /// </summary>
        internal static bool TemperatureSettingsChanged = false;
        /// <summary>   
        ///  Boolean to check for Humidity Calculation Changes in Settings Button
        /// </summary>
        internal static bool HumidityCalculationChanged = false;
        /// <summary>   
        ///  Boolean for New freshly added Devices
        /// </summary>
        internal static bool IsNew = false;
        /// <summary>   
        ///  Boolean for checking if the Connected Device is HW4 Device or HW5 Device
        /// </summary>
        internal static bool IsDeviceConnected = false;
        /// <summary>   
        /// Temperature unit chosen in the hardware settings, true for Celsius; Savepending stores it
        /// </summary>
        internal static bool TemperatureInCelsius;
        /// <summary>   
        ///  SerialNumber read from the DeviceInfo File while Device Configuration
        /// </summary>
        internal static string SerialNumber = string.Empty;
        /// <summary>   
        ///  Get Device Time read from the DeviceInfo File while Device Configuration
        /// </summary>
        internal static string GetDeviceTime = string.Empty;
        /// <summary>   
        ///  VersionNumber read from the DeviceInfo File while Device Configuration
        /// </summary>
        internal static string VersionNumber = string.Empty;
        /// <summary>   
        ///  DeviceNo read from the DeviceInfo File while Device Configuration
        /// </summary>
        internal static string deviceNo = string.Empty;
        /// <summary>
        /// Flag set to true if a csv file is being parsed.
        /// </summary>
        internal static bool fromCsvFile = false;
        /// <summary>
        /// Filename for the H-2/H-4/H-5 Device on which device configuration is applied.
        /// To be logged with Device Info.
        /// </summary>
        internal static string H2CsvFile = string.Empty;
        /// <summary>
        /// Kind of the opened CSV file: "MMS2CsvFile" or "H2CsvFile".
        /// </summary>
        internal static string CsvFileType = string.Empty;
        /// <summary>
        /// The new software comment
        /// </summary>
        internal static string NewSoftwareComment = "";
        /// <summary>
        /// The down load URL
        /// </summary>
        internal static string DownLoadUrl = string.Empty;
        /// <summary>
        /// The new software version
        /// </summary>
        internal static Version NewSoftwareVersion = null;
        /// <summary>
        /// The new firmwareversion</summary>
        internal static Version NewFirmwareversion = null;
        /// <summary>
        /// The new firmware comment
        /// </summary>
        internal static string NewFirmwareComment = "";
        /// <summary>
        /// if set to <c>true</c> [flag status].
        /// </summary>
        internal static bool flagStatus = false;

        /// <summary>   
        ///  Flag that tells if firmware update is applicable or not has been updated or not.
        /// </summary>
        internal static bool fwUpdate = false;
        /// <summary>   
        ///  Flag to indicate firmware update is going on.
        /// </summary>
        internal static bool fwUpdateninprogress = false;

        /// <summary>   
        ///  Flag that tells if xml updated in software is valid or not.
        /// </summary>
        internal static bool Isallxmlfilecurreadvalid = false;
        /// <summary>   
        ///  Current firmware app version
        /// </summary>
        internal static Version ActualFirmwareAppVersion;
        public App()
            : base()
        {
            setCulture();
        }
        /// <summary>   
        ///  Set Culture for Application and Store in File
        /// </summary>
        private void setCulture()
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(ConfigurationManager.AppSettings["Culture"]);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(ConfigurationManager.AppSettings["Culture"]);
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
            }
            catch (Exception ex)
            {
                ErrorMessageBox(ex.Message);
            }
        }

        /// <summary>   
        ///  Gets the Date from the CSV/other Log Files as given by HTC-H2
        /// </summary>
        internal static DateTime GetDateFromFile(string dateStr, Boolean fileUnitIsMetric)
        {

            string[] sDateTime = dateStr.Split(' ');
            string[] sDate;
            DateTime dtResult = DateTime.Now;

            //Finding the Date Format as the Date fromat in the file//
            if (!(sDateTime[0].IndexOf('/') == -1))
            { sDate = sDateTime[0].Split('/'); }
            else if (!(sDateTime[0].IndexOf('-') == -1))
            { sDate = sDateTime[0].Split('-'); }
            else if (!(sDateTime[0].IndexOf('.') == -1))
            { sDate = sDateTime[0].Split('.'); }
            else { sDate = sDateTime[0].Split('/'); }
            string[] sTime = sDateTime[1].Split(':');
            string ampm = string.Empty;
            if (sDateTime.Length == 3)
            { ampm = sDateTime[2].Trim(); }
            else
            { ampm = string.Empty; }

            try
            {
              

              int initialHours = int.Parse(sTime[0]);
               
                if (ampm == "PM" || ampm == "pm")
                {
                    if (initialHours == 12)
                    {
                          
                    }
                    else
                        initialHours += 12;
                }
                else if (ampm == "AM" || ampm == "am")
                {
                    if (initialHours == 12)
                    {
                        
                        initialHours = 0;
                    
                    }
                }
                if (fileUnitIsMetric)
                {
                    dtResult = new DateTime(int.Parse(sDate[2]), int.Parse(sDate[1]), int.Parse(sDate[0]), initialHours, int.Parse(sTime[1]), 0);
                }
                else
                {
                    dtResult = new DateTime(int.Parse(sDate[2]), int.Parse(sDate[0]), int.Parse(sDate[1]), initialHours, int.Parse(sTime[1]), 0);
                }
            }
            catch (SystemException ex) { Trace.WriteLine(ex.Message); throw; }

            return dtResult;
        }
        /// <summary>   
        ///  Changes the date format and gets date
        /// </summary>
        internal static DateTime GetDate(string dateStr)
        {
            string[] sDateTime = dateStr.ToString().Split(' ');
            string[] sDate = sDateTime[0].Split('/');
            string[] sTime = sDateTime[1].Split(':');

            try
            {
                return new DateTime(int.Parse(sDate[2]), int.Parse(sDate[0]), int.Parse(sDate[1]), int.Parse(sTime[0]), int.Parse(sTime[1]), int.Parse(sTime[2]));
            }
            catch (SystemException ex) { Trace.WriteLine(ex.Message); throw; }
        }
        /// <summary>   
        ///  Message Box to Show information
        /// </summary>
        internal static void MessageBox(string message)
        {
            CustomMessageBox oMessageBox = new CustomMessageBox();
            oMessageBox.MessageTitle.Content = NorlaDor.Properties.Resources.MessageCaption;
            oMessageBox.Yes.Content = NorlaDor.Properties.Resources.Yes;
            oMessageBox.No.Content = NorlaDor.Properties.Resources.No;
            oMessageBox.textBlock1.Text = message;
            oMessageBox.Yes.Visibility = Visibility.Hidden;
            oMessageBox.No.Visibility = Visibility.Hidden;
            oMessageBox.OK.Visibility = Visibility.Visible;
            Uri imgSourceUri = new Uri("/NorlaDor;component/Images/Iinformation.ico", UriKind.Relative);
            oMessageBox.image.Source = new System.Windows.Media.Imaging.BitmapImage(imgSourceUri);
            oMessageBox.ShowDialog();
        }
        /// <summary>   
        ///  Message Box to Show Errors
        /// </summary>
        internal static void ErrorMessageBox(string message)
        {
            CustomMessageBox oMessageBox = new CustomMessageBox();
            oMessageBox.MessageTitle.Content = NorlaDor.Properties.Resources.MessageCaption;
            oMessageBox.Yes.Content = NorlaDor.Properties.Resources.Yes;
            oMessageBox.No.Content = NorlaDor.Properties.Resources.No;
            oMessageBox.textBlock1.Text = message;
            oMessageBox.Yes.Visibility = Visibility.Hidden;
            oMessageBox.No.Visibility = Visibility.Hidden;
            oMessageBox.OK.Visibility = Visibility.Visible;
            Uri imgSourceUri = new Uri("/NorlaDor;component/Images/error.ico", UriKind.Relative);
            oMessageBox.image.Source = new System.Windows.Media.Imaging.BitmapImage(imgSourceUri);
            oMessageBox.ShowDialog();
        }
        /// <summary>   
        /// Save XmlFiles Opened Reacently to Settings.Default File
        /// </summary>
        internal static void SaveDocumentDetails(string fileFullPath)
        {
            if (Settings.Default.DocumentList == null)
            {
                Settings.Default.DocumentList = new StringCollection();
            }
            else
            {
                Settings.Default.DocumentList.Remove(fileFullPath);
                if (Settings.Default.DocumentList.Count > 10)
                {
                    Settings.Default.DocumentList.RemoveAt(Settings.Default.DocumentList.Count - 1);
                }
            }
            Settings.Default.DocumentList.Insert(0, fileFullPath);
            Settings.Default.Save();
        }
        /// <summary>   
        /// Convert Celsius to Fahrenheit
        /// </summary>
        internal static double ConvertCelsiusToFahrenheit(double c)
        {
            // The formula of the conversion is ℉ = 9/5 * ℃ + 32
            return ((9.0 * c / 5.0) + 32.0);
        }

        /// <summary>   
        ///  Convert Fahrenheit to Celsius
        /// </summary>
        internal static double ConvertFahrenheitToCelsius(double f)
        {
            // The formula of the conversion is ℃ = 5/9 * (℉ - 32)
            return (5.0 * (f - 32.0) / 9.0);
        }
        /// <summary>   
        ///  Calculates Enthalpy wih Enthalpy Conversion
        /// </summary>
        internal static double? CalculateEnthalpyAsPerUserSetting(double? rh, double? tair)
        {
            double iEnthalpyValue = 0;
            double trFun;
            double humRatio;

            if (rh == null || tair == null)
                return null;

            if (rh < (int)ERROR_VALUES.CALC_ERR_CHK)
                return rh;
            if (tair < (int)ERROR_VALUES.CALC_ERR_CHK)
                return tair;
            if (!Settings.Default.TemperatureInCelsius)
                tair = App.ConvertFahrenheitToCelsius((double)tair);

            trFun = (double)(6.112 * rh * Math.Exp((double)(17.62 * tair / (243.12 + tair))) / 100.0);
            humRatio = 0.622 * trFun / (1013.25 - trFun);

            if (Settings.Default.TemperatureInCelsius)
            {
                iEnthalpyValue = (double)((1.00545 * tair) + ((tair * 1.85894 + 2500.827)) * humRatio);
            }
            else
            {
                double trFahrenheit = (double)(ConvertCelsiusToFahrenheit((double)tair));
                iEnthalpyValue = (0.240148 * trFahrenheit) + ((1061.0 + 0.444 * trFahrenheit)) * humRatio;
            }

            return Math.Round(iEnthalpyValue, 2);
        }

        /// <summary>
        /// Converts Humidity to defined unit
        /// </summary>
        /// <param name="rh"></param>
        /// <param name="tair"></param>
        /// <param name="ucHumidityType"></param>
        /// <returns>Converted Humidity or NULL</returns>
        internal static double? CalculateHumidity(double? rh, double? tair, byte ucHumidityType)
        {
            double res, trFun;

            if (rh == null || tair == null)
                return null;

            if (rh < (int)ERROR_VALUES.CALC_ERR_CHK)
                return rh;
            if (tair < (int)ERROR_VALUES.CALC_ERR_CHK)
                return tair;

            res = 0;

            if (!Settings.Default.TemperatureInCelsius)
                tair = App.ConvertFahrenheitToCelsius((double)tair);


            switch ((HumidityCalculationUnit)ucHumidityType)
            {
                case HumidityCalculationUnit.DewPoint:
                    trFun = Math.Log((double)(rh.Value * (6.13781 * Math.Exp((17.502 * (double)tair / (240.97 + (double)tair)))) / 100 / 6.112));
                    res = (243.12 * trFun / (17.62 - trFun));

                    if (!Settings.Default.TemperatureInCelsius)
                        res = ConvertCelsiusToFahrenheit(res);

                    break;

                case HumidityCalculationUnit.PPMw:
                    trFun = (rh.Value * (6.13781 * Math.Exp((17.502 * (double)tair / (240.97 + (double)tair)))) / 100);
                    res = ((621980 * trFun / (1013.25 - trFun)));
                    break;

                case HumidityCalculationUnit.GrainsPerPound:
                    trFun = (rh.Value * (6.13781 * Math.Exp((17.502 * (double)tair / (240.97 + (double)tair)))) / 100);
                    res = ((4353.86 * trFun / (1013.25 - trFun)));
                    break;

                case HumidityCalculationUnit.GrainsPerKg:
                    trFun = (rh.Value * (6.13781 * Math.Exp((17.502 * (double)tair / (240.97 + (double)tair)))) / 100);
                    res = ((621.98 * trFun) / (1013.25 - trFun));
                    break;

                default:
                    Trace.WriteLine("Logic Error: HumidityCalculationUnit");
                    break;
            };

            return Math.Round(res, 2);
        }
    }
}
