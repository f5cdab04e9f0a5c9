#region Namespaces

using Microsoft.Reporting.WinForms;
using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using System.Reflection;
using System.Diagnostics;
using Telerik.Windows.Controls;

#endregion

namespace NorlaDor
{
    #region Custom Accessors & Delegates

    /// <summary>
    /// Extension methods.
    /// </summary>
    public static class ExtensionMethods
    {
        private static Action EmptyDelegate = delegate() { };

        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }

    #endregion

    /// <summary>
    /// Interaction logic for DataViewsPage.xaml
    /// </summary>
    internal partial class DataViewsPage : Page, System.Windows.Markup.IComponentConnector
    {
        #region Enums

        #region Values and Fault Codes

        /// <summary>
        /// Enum returned for parameter values or fault codes to be 
        /// displayed in the datagrid.
        /// </summary>
        private enum ERROR_VALUES
        {
            /// <summary>
            /// Relative humidity sensor has a fault.
            /// Contact supplier for replacement part or return the instrument.
            /// </summary>
            RH_FAULT = -32768,

            /// <summary>
            /// Relative humidity limit of 999.9% RH has been exceeded.
            /// </summary>
            RH_OVERRANGE = -32767,

            /// <summary>
            /// Temperature sensor has a fault.
            /// Contact supplier for replacement part or return the instrument.
            /// </summary>
            TEMP_FAULT = -32766,

            /// <summary>
            /// Absolute humidity sensor has a fault.
            /// Contact supplier for replacement part or return the instrument.
            /// </summary>
            WME_FAULT = -32765,

            /// <summary>
            /// Absolute humidity limit has been exceeded.
            /// </summary>
            ABS_HUMID_ERROR = -32764,

            /// <summary>
            /// Calibration data could not be read.
            /// Contact supplier.
            /// </summary>
            CCAP_DATA_ERROR = -32763,

            /// <summary>
            /// Relative humidity limit of minimum -99% RH has been exceeded.
            /// </summary>
            RH_UNDERRANGE = -32762,

            /// <summary>
            /// Temperature measurement is lower than temperature sensor limit.
            /// </summary>
            TEMP_UNDERRANGE = -32761,

            /// <summary>
            /// Dew point temperature measurement has exceeded the sensor limit.
            /// </summary>
            DEWPOINT_FAULT = -32760,

            /// <summary>
            /// Surface temperature measurement is lower than sensor limit.
            /// </summary>
            SURF_TEMP_UNDERRANGE = -32759,

            /// <summary>
            /// Contact supplier if value for -32758.0 is displayed.
            /// </summary>
            CALC_ERR_CHK = -32758
        }

        #endregion

        #endregion

        #region Styles

        // Colours for the graph series lines and markers.
        private static readonly System.Drawing.Color[] seriesColors = new System.Drawing.Color[] {
            System.Drawing.Color.Red,
            System.Drawing.Color.Green,
            System.Drawing.Color.Yellow,
            System.Drawing.Color.Brown,
            System.Drawing.Color.Blue,
            System.Drawing.Color.Cyan,
            System.Drawing.Color.Gold,
            System.Drawing.Color.LawnGreen,
            System.Drawing.Color.DarkOrange,
            System.Drawing.Color.DarkViolet,
            System.Drawing.Color.LightBlue,
            System.Drawing.Color.Magenta
        };

        #endregion

        #region Report Generation

        internal void CreateReportMMS()
        {
            try
            {
                // Report is located in the Content directory.
                ReportViewer.LocalReport.ReportPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Content\\Report.rdlc";

                // Parameter for the company logo path.
                ReportParameter reportParameter = new ReportParameter();
                ReportViewer.LocalReport.EnableExternalImages = true;
                reportParameter.Name = "imageFile";
                string CompanyLogoSettingsCopy = NorlaDor.Properties.Settings.Default.CompanyLogo;
                if (File.Exists(NorlaDor.Properties.Settings.Default.CompanyLogo))
                {
                    // This next line is key due to the 3rd party Microsoft
                    // Reporting WinForms control not recognizing local paths.
                    Uri imageFileSettingsCopy = new Uri(CompanyLogoSettingsCopy);
                    reportParameter.Values.Add(imageFileSettingsCopy.AbsolutePath);
                }
                else
                {
                    CompanyLogoSettingsCopy = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\NoLogo.png";
                    // This next line is key due to the 3rd party Microsoft
                    // Reporting WinForms control not recognizing local paths.
                    Uri imageFileSettingsCopy = new Uri(CompanyLogoSettingsCopy);
                    reportParameter.Values.Add(imageFileSettingsCopy.AbsolutePath);
                }

                // Parameter for the date and time.
                ReportParameter param0;
                if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                {
                    param0 = new ReportParameter("TxtDate", DateTime.Now.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric));
                }
                else
                {
                    param0 = new ReportParameter("TxtDate", DateTime.Now.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds));
                }

                // Parameter for the report title.
                ReportParameter param1 = new ReportParameter("Title", NorlaDor.Properties.Resources.ReportString);

                // Parameter for the Company.
                ReportParameter param2 = new ReportParameter("CompanyName", NorlaDor.Properties.Settings.Default.CompanyName);

                // Parameter for the Location.
                ReportParameter param3 = new ReportParameter("Location", LocationList.Text);

                // Parameter for the Company Caption.
                ReportParameter param4 = new ReportParameter("CompanyNameCaption", NorlaDor.Properties.Resources.CompanyName);

                // Parameter for the Location Caption.
                ReportParameter param5 = new ReportParameter("LocationCaption", NorlaDor.Properties.Resources.JobDescription);

                // Parameter for the fields.
                ReportParameter param6 = new ReportParameter("CapturedDataCaption", NorlaDor.Properties.Resources.CapturedData);

                // Clear report viewer.
                ReportViewer.LocalReport.DataSources.Clear();
                ReportViewer.RefreshReport();

                // Parameter for the display value of the following fields
                // as configured in the dialog in the options page (user determined).
                ReportParameter param7 = new ReportParameter("TairName", dataGrid.Columns[5].HeaderText);
                ReportParameter param8 = new ReportParameter("TdewName", dataGrid.Columns[6].HeaderText);
                ReportParameter param9 = new ReportParameter("TsIRName", dataGrid.Columns[7].HeaderText);
                ReportParameter param10 = new ReportParameter("TsName", dataGrid.Columns[8].HeaderText);
                ReportParameter param11 = new ReportParameter("EnthalpyName", dataGrid.Columns[9].HeaderText);
                ReportParameter param12 = new ReportParameter("AbsName", dataGrid.Columns[10].HeaderText);
                ReportParameter param13 = new ReportParameter("VapourPressureName", dataGrid.Columns[11].HeaderText);
                ReportParameter param14 = new ReportParameter("TdiffName", dataGrid.Columns[12].HeaderText);
                ReportParameter param15 = new ReportParameter("SerialNoName", NorlaDor.Properties.Resources.SerialNumber);
                ReportParameter param16 = new ReportParameter("DateTimeCaption", NorlaDor.Properties.Resources.DateTime);
                ReportParameter param17 = new ReportParameter("CultureInfo", CultureInfo.CurrentCulture.ToString());
                ReportParameter param18 = new ReportParameter("jobNo", NorlaDor.Properties.Resources.JobNumberDataViewHeading);
                ReportParameter param19 = new ReportParameter("Rel", dataGrid.Columns[2].HeaderText);
                ReportParameter param20 = new ReportParameter("H2WM", dataGrid.Columns[3].HeaderText);
                ReportParameter param21 = new ReportParameter("RhPer", dataGrid.Columns[4].HeaderText);

                // Set the report parameter values.
                ReportViewer.LocalReport.SetParameters(new ReportParameter[] {
                    reportParameter,
                    param0,
                    param1,
                    param2, 
                    param3, 
                    param4, 
                    param5, 
                    param6, 
                    param7, 
                    param8, 
                    param9,
                    param10,
                    param11,
                    param12,
                    param13,
                    param14,
                    param15,
                    param16,
                    param17,
                    param18,
                    param19,
                    param20,
                    param21});

                // Report column display settings.
                ReportParameter[] columnSettings = new ReportParameter[2];
                columnSettings[0] = new ReportParameter("Rel", "Rel");
                columnSettings[1] = new ReportParameter("H2WM", "Wme");

                ReportViewer.LocalReport.SetParameters(columnSettings);
                ReportViewer.LocalReport.EnableExternalImages = true;

                selectedrecords.Clear();
                int rowCount;

                // Cells are selected with click & drag or control & mouse click.
                if (dataGrid.SelectedCells.Count > 1)
                {
                    for (int i = 0; i < dataGrid.Rows.Count; i++)
                    {
                        for (int j = 0; j < 14; j++)
                        {
                            if (dataGrid.Rows[i].Cells[j].Selected == true)
                            {
                                selectedrecords.Add(QuamerixDataCollection[i]);
                                break;
                            }
                        }
                    }

                    // Send only the selected data to the report viewer.
                    ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("QuamerixDataSet", selectedrecords));
                }
                else
                {
                    // No selection, send all to report viewer.
                    dataGrid.SelectAll();
                    ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("QuamerixDataSet", QuamerixDataCollection));
                }

                rowCount = dataGrid.SelectedRows.Count;
                ReportViewer.PageCountMode = PageCountMode.Estimate;
                ReportViewer.RefreshReport();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        internal void CreateReportH()
        {
            try
            {
                bakupdata = QuamerixDataCollectionH;
                // Report is located in the Content directory.
                ReportViewer.LocalReport.ReportPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Content\\Report.rdlc";

                // Parameter for the company logo path.
                ReportParameter reportParameter = new ReportParameter();
                ReportViewer.LocalReport.EnableExternalImages = true;
                reportParameter.Name = "imageFile";
                string CompanyLogoSettingsCopy = NorlaDor.Properties.Settings.Default.CompanyLogo;
                if (File.Exists(NorlaDor.Properties.Settings.Default.CompanyLogo))
                {
                    // This next line is key due to the 3rd party Microsoft
                    // Reporting WinForms control not recognizing local paths.
                    Uri imageFileSettingsCopy = new Uri(CompanyLogoSettingsCopy);
                    reportParameter.Values.Add(imageFileSettingsCopy.AbsolutePath);
                }
                else
                {
                    CompanyLogoSettingsCopy = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\NoLogo.png";
                    // This next line is key due to the 3rd party Microsoft
                    // Reporting WinForms control not recognizing local paths.
                    Uri imageFileSettingsCopy = new Uri(CompanyLogoSettingsCopy);
                    reportParameter.Values.Add(imageFileSettingsCopy.AbsolutePath);
                }

                // Parameter for the date and time.
                ReportParameter param0;
                if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                {
                    param0 = new ReportParameter("TxtDate", DateTime.Now.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric));
                }
                else
                {
                    param0 = new ReportParameter("TxtDate", DateTime.Now.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds));
                }

                // Parameter for the report title.
                ReportParameter param1 = new ReportParameter("Title", NorlaDor.Properties.Resources.ReportString);

                // Parameter for the Company.
                ReportParameter param2 = new ReportParameter("CompanyName", NorlaDor.Properties.Settings.Default.CompanyName);

                // Parameter for the Location.
                ReportParameter param3 = new ReportParameter("Location", LocationList.Text);

                // Parameter for the Company Caption.
                ReportParameter param4 = new ReportParameter("CompanyNameCaption", NorlaDor.Properties.Resources.CompanyName);

                // Parameter for the Location Caption.
                ReportParameter param5 = new ReportParameter("LocationCaption", NorlaDor.Properties.Resources.JobDescription);

                // Parameter for the fields.
                ReportParameter param6 = new ReportParameter("CapturedDataCaption", NorlaDor.Properties.Resources.CapturedData);

                ReportViewer.LocalReport.DataSources.Clear();
                ReportViewer.RefreshReport();

                // Parameter for the display value of the following fields
                // as configured in the dialog in the options page (user determined).
                ReportParameter param7 = new ReportParameter("TairName", dataGrid.Columns[3].HeaderText);
                ReportParameter param8 = new ReportParameter("TdewName", dataGrid.Columns[4].HeaderText);
                ReportParameter param9 = new ReportParameter("TsIRName", dataGrid.Columns[5].HeaderText);
                ReportParameter param10 = new ReportParameter("TsName", dataGrid.Columns[6].HeaderText);
                ReportParameter param11 = new ReportParameter("EnthalpyName", dataGrid.Columns[7].HeaderText);
                ReportParameter param12 = new ReportParameter("AbsName", dataGrid.Columns[8].HeaderText);
                ReportParameter param13 = new ReportParameter("VapourPressureName", dataGrid.Columns[9].HeaderText);
                ReportParameter param14 = new ReportParameter("TdiffName", dataGrid.Columns[10].HeaderText);
                ReportParameter param15 = new ReportParameter("SerialNoName", NorlaDor.Properties.Resources.SerialNumber);
                ReportParameter param16 = new ReportParameter("DateTimeCaption", NorlaDor.Properties.Resources.DateTime);
                ReportParameter param17 = new ReportParameter("CultureInfo", CultureInfo.CurrentCulture.ToString());
                ReportParameter param18 = new ReportParameter("jobNo", NorlaDor.Properties.Resources.JobNumberDataViewHeading);
                ReportParameter param19 = new ReportParameter("RhPer", dataGrid.Columns[2].HeaderText);

                // Set the report parameter values.
                ReportViewer.LocalReport.SetParameters(new ReportParameter[] {
                    reportParameter,
                    param0,
                    param1,
                    param2, 
                    param3, 
                    param4, 
                    param5, 
                    param6, 
                    param7, 
                    param8, 
                    param9,
                    param10,
                    param11,
                    param12,
                    param13,
                    param14,
                    param15,
                    param16,
                    param17,
                    param18,
                    param19
                });

                ReportParameter[] columnSettings = new ReportParameter[2];
                columnSettings[0] = new ReportParameter("Rel", "False");
                columnSettings[1] = new ReportParameter("H2WM", "False");

                ReportViewer.LocalReport.SetParameters(columnSettings);
                ReportViewer.LocalReport.EnableExternalImages = true;

                selectedrecordsH.Clear();
                int rowCount;
                if (dataGrid.SelectedCells.Count > 1)
                {
                    for (int i = 0; i < dataGrid.Rows.Count; i++)
                    {
                        for (int j = 0; j < 12; j++)
                        {
                            if (dataGrid.Rows[i].Cells[j].Selected == true)
                            {
                                try
                                {
                                    selectedrecordsH.Add(QuamerixDataCollectionH[i]);
                                    break;
                                }
                                catch
                                {
                                    for (int k = 0; k < 14; k++)
                                    {
                                        if (dataGrid.Rows[i].Cells[k].Selected == true)
                                        {
                                            selectedrecords.Add(QuamerixDataCollection[i]);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("QuamerixDataSet", selectedrecordsH));
                }
                else
                {
                    // No selection, send all to report viewer.
                    dataGrid.SelectAll();
                    ReportViewer.LocalReport.DataSources.Add(new ReportDataSource("QuamerixDataSet", QuamerixDataCollectionH));
                }

                rowCount = dataGrid.SelectedRows.Count;
                ReportViewer.PageCountMode = PageCountMode.Estimate;
                ReportViewer.RefreshReport();
            }
            catch (Exception ex)
            {
                ReportViewer.LocalReport.DataSources.Clear();
                selectedrecordsH.Clear();
                System.Windows.MessageBox.Show(ex.Message, NorlaDor.Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion
    }
}
