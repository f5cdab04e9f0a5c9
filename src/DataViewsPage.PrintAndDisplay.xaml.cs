/*
 * Print, export and display helpers for the data views page. SaveAsFile runs exportToCsv on a
 * separate STA thread with en-US culture and blocks the caller until objevent is signalled. Print
 * dispatches on the selected tab: the data view copies each row's fields into a string[][] by
 * column position and prints it through DataGridPaginator, with the layout chosen by CSV file type
 * or App.deviceNo; the graph view writes chartGrid to an XPS print queue with markers briefly
 * turned off. The rest handles gridline and marker checkboxes, the location list with its
 * 50-character limit, and converting stored readings between units before refreshing grid cells.
 */
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Xps;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using MSchart = System.Windows.Forms.DataVisualization.Charting;

namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for DataViewsPage.xaml
    /// </summary>
    partial class DataViewsPage : System.Windows.Controls.Page
    {   
        /// <summary>
        /// Returns only after objevent is set. Reset clears any signal left over from an earlier
        /// export, so the wait below cannot end at once.
        /// </summary>
        internal void SaveAsFile()
        {   
            // Read here on the UI thread, because LocationList is a WPF control and cannot be
            // accessed from the export thread.
            jobDescription = LocationList.Text;
            objevent.Reset();

            System.Threading.Thread exportThread = new System.Threading.Thread(new ParameterizedThreadStart(exportToCsv));
            // Fixes number and date formatting on the export thread to en-US, whatever the user's
            // locale.
            exportThread.CurrentUICulture = new CultureInfo("en-US");
            exportThread.CurrentCulture = new CultureInfo("en-US");
            // The apartment state must be set before Start; it cannot be changed once the thread
            // is running.
            exportThread.SetApartmentState(System.Threading.ApartmentState.STA);
            exportThread.Priority = System.Threading.ThreadPriority.Highest;
            exportThread.Start();       
            // The UI thread is blocked here. Any synchronous call back to the UI dispatcher from
            // the export thread would wait forever.
            objevent.WaitOne();          
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            Print();
        }
        /// <summary>
        /// The tab index must match the Views enum values. Rows loaded from CSV are printed by file
        /// type, and everything else by App.deviceNo.
        /// </summary>
        internal void Print()
        {
            switch ((Views)TabContainer.SelectedIndex)
            {
                case Views.DataView:
                    if (App.fromCsvFile  && App.CsvFileType == "MMS2CsvFile")
                    {
                        printDataGridCSV();
                    }
                    else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                    {
                        printDataGridCsvH();
                    }
                    else
                        printDataGrid();
                    break;
                case Views.GraphView:
                    printGraph();
                    break;
                default:
                    System.Diagnostics.Trace.WriteLine("Logic Error, none of the views: Data and Graph selected");
                    break;
            }
        }
        /// <summary>
        /// One string row per grid row, with positions matching the column layout createGraph uses
        /// for the same device. If App.deviceNo matches neither region, nothing is printed.
        /// </summary>
        private void printDataGrid()
        {
            #region 475
            if (App.deviceNo == "7750")
            {
                // The cast throws InvalidCastException if the grid is bound to a different list
                // type.
                DataGridBindingList<QuamerixDataH> QuamerixDataCollection = (DataGridBindingList<QuamerixDataH>)dataGrid.DataSource;
                
                String[][] printedData = new string[dataGrid.RowCount][];
                for (int i = 0; i < dataGrid.RowCount; ++i)
                {
                    // Rows are sized by the grid's column count, so the grid must have at least 12
                    // columns for indices 0 to 11. The fields are assigned by index, so their
                    // order here does not matter.
                    printedData[i] = new string[dataGrid.Columns.Count];
                    printedData[i][0] = QuamerixDataCollection[i].JobNumber.ToString();
                    printedData[i][1] = QuamerixDataCollection[i].DATETIMEInStringFormat;
                    printedData[i][2] = QuamerixDataCollection[i].Rh.ToString();
                    printedData[i][3] = QuamerixDataCollection[i].Tair.ToString();
                    printedData[i][4] = QuamerixDataCollection[i].Tdew.ToString();
                    printedData[i][5] = QuamerixDataCollection[i].TsIR.ToString();
                    printedData[i][6] = QuamerixDataCollection[i].Ts.ToString();
                    printedData[i][7] = QuamerixDataCollection[i].Enthalpy.ToString();
                    printedData[i][10] = QuamerixDataCollection[i].Tdiff.ToString();
                    printedData[i][11] = QuamerixDataCollection[i].SerialNo;
                    printedData[i][8] = QuamerixDataCollection[i].AbsHumidity.ToString();
                    printedData[i][9] = QuamerixDataCollection[i].VapourPressure.ToString();
                }

                System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();

                // ShowDialog returns a nullable bool. Cancelling or closing the dialog skips
                // printing.
                if (pd.ShowDialog() == true)
                {
                    // The paginator gets the printer's printable area as its page size.
                    DataGridPaginator dgp = new DataGridPaginator(dataGrid.RowCount, printedData, new System.Windows.Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                    try
                    {
                        pd.PrintDocument(dgp, "Quamerix Data Grid");
                    }
                    catch (SystemException ee)
                    {
                        App.MessageBox(ee.Message);
                    }
                }
            }
            #endregion

            #region 800-900
            if (App.deviceNo == "8800" || App.deviceNo == "9800")
            {
                DataGridBindingList<QuamerixData> QuamerixDataCollection = (DataGridBindingList<QuamerixData>)dataGrid.DataSource;
                
                String[][] printedData = new string[dataGrid.RowCount][];
                for (int i = 0; i < dataGrid.RowCount; ++i)
                {
                    // The 14-column layout: Rel and Wme occupy positions 2 and 3, which shifts the
                    // other readings by two compared with the 7750 layout.
                    printedData[i] = new string[dataGrid.Columns.Count];
                    printedData[i][0] = QuamerixDataCollection[i].JobNumber.ToString();
                    printedData[i][1] = QuamerixDataCollection[i].DATETIMEInStringFormat;
                    printedData[i][2] = QuamerixDataCollection[i].Rel.ToString();
                    printedData[i][3] = QuamerixDataCollection[i].Wme.ToString();
                    printedData[i][4] = QuamerixDataCollection[i].Rh.ToString();
                    printedData[i][5] = QuamerixDataCollection[i].Tair.ToString();
                    printedData[i][6] = QuamerixDataCollection[i].Tdew.ToString();
                    printedData[i][7] = QuamerixDataCollection[i].TsIR.ToString();
                    printedData[i][8] = QuamerixDataCollection[i].Ts.ToString();
                    printedData[i][9] = QuamerixDataCollection[i].Enthalpy.ToString();
                    printedData[i][12] = QuamerixDataCollection[i].Tdiff.ToString();
                    printedData[i][13] = QuamerixDataCollection[i].SerialNo;
                    printedData[i][10] = QuamerixDataCollection[i].AbsHumidity.ToString();
                    printedData[i][11] = QuamerixDataCollection[i].VapourPressure.ToString();
                }

                System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();

                if (pd.ShowDialog() == true)
                {
                    DataGridPaginator dgp = new DataGridPaginator(dataGrid.RowCount, printedData, new System.Windows.Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                    try
                    {
                        pd.PrintDocument(dgp, "Quamerix Data Grid");
                    }
                    catch (SystemException ee)
                    {
                        App.MessageBox(ee.Message);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Prints rows loaded from this CSV type using the 14-column QuamerixData layout,
        /// regardless of App.deviceNo.
        /// </summary>
        private void printDataGridCSV() 
        {
           int i;
           DataGridBindingList<QuamerixData> QuamerixDataCollection = (DataGridBindingList<QuamerixData>)dataGrid.DataSource;
            String[][] printedData = new string[dataGrid.RowCount][];
	   for (i = 0; i < dataGrid.RowCount; ++i)
			{  
				printedData[i] = new string[dataGrid.Columns.Count];
                printedData[i][0] = QuamerixDataCollection[i].JobNumber.ToString();
                printedData[i][1] = QuamerixDataCollection[i].DATETIMEInStringFormat;
               printedData[i][2] = QuamerixDataCollection[i].Rel.ToString();
                printedData[i][3] = QuamerixDataCollection[i].Wme.ToString();
                printedData[i][4] = QuamerixDataCollection[i].Rh.ToString();
                printedData[i][5] = QuamerixDataCollection[i].Tair.ToString();
                printedData[i][6] = QuamerixDataCollection[i].Tdew.ToString();
                printedData[i][7] = QuamerixDataCollection[i].TsIR.ToString();
                printedData[i][8] = QuamerixDataCollection[i].Ts.ToString();
                printedData[i][9] = QuamerixDataCollection[i].Enthalpy.ToString();
                printedData[i][12] = QuamerixDataCollection[i].Tdiff.ToString();
                printedData[i][13] = QuamerixDataCollection[i].SerialNo;
                printedData[i][10] = QuamerixDataCollection[i].AbsHumidity.ToString();
                printedData[i][11] = QuamerixDataCollection[i].VapourPressure.ToString();
			}
		PrintDialog pd = new PrintDialog();

                if (pd.ShowDialog() == true)
                {
                    DataGridPaginator dgp = new DataGridPaginator(dataGrid.RowCount, printedData, new System.Windows.Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                    try
                    {
                        pd.PrintDocument(dgp, "Quamerix Data Grid");
                    }
                    catch (SystemException ee)
                    {
			            App.MessageBox (ee.Message);
                    }
                }
    }
         /// <summary>
         /// Prints rows loaded from this CSV type using the 12-column QuamerixDataH layout.
         /// </summary>
         private void printDataGridCsvH() // Printing of MMS2H CSV file.
            {
               int i;

               DataGridBindingList<QuamerixDataH> QuamerixDataCollection = (DataGridBindingList<QuamerixDataH>)dataGrid.DataSource;
               String[][] printedData = new string[dataGrid.RowCount][];
               for (i = 0; i < dataGrid.RowCount; ++i)
               {
                   printedData[i] = new string[dataGrid.Columns.Count];
                   printedData[i][0] = QuamerixDataCollection[i].JobNumber.ToString();
                   printedData[i][1] = QuamerixDataCollection[i].DATETIMEInStringFormat;
                   printedData[i][2] = QuamerixDataCollection[i].Rh.ToString();
                   printedData[i][3] = QuamerixDataCollection[i].Tair.ToString();
                   printedData[i][4] = QuamerixDataCollection[i].Tdew.ToString();
                   printedData[i][5] = QuamerixDataCollection[i].TsIR.ToString();
                   printedData[i][6] = QuamerixDataCollection[i].Ts.ToString();
                   printedData[i][7] = QuamerixDataCollection[i].Enthalpy.ToString();
                   printedData[i][10] = QuamerixDataCollection[i].Tdiff.ToString();
                   printedData[i][11] = QuamerixDataCollection[i].SerialNo;
                   printedData[i][8] = QuamerixDataCollection[i].AbsHumidity.ToString();
                   printedData[i][9] = QuamerixDataCollection[i].VapourPressure.ToString();
               }
               PrintDialog pd = new PrintDialog();

               if (pd.ShowDialog() == true)
               {
                   DataGridPaginator dgp = new DataGridPaginator(dataGrid.RowCount, printedData, new System.Windows.Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight));
                   try
                   {
                       pd.PrintDocument(dgp, "Quamerix Data Grid");
                   }
                   catch (SystemException ee)
                   {
                       // Unlike the other print paths, this message also includes the stack trace.
                       App.MessageBox(ee.Message +"error"+ee.StackTrace);
                   }
               }
    }
        /// <summary>
        /// Releases the sandbox AppDomain that the report viewer's LocalReport uses.
        /// </summary>
        public void CloseReport()
        {
            this.ReportViewer.LocalReport.ReleaseSandboxAppDomain();
        }
        /// <summary>
        /// Turns markers off during the XPS write and back on afterwards, but only if the marker
        /// checkbox is checked. Otherwise they are already off.
        /// </summary>
        private void printGraph()
        {
            #region PrintingInXPSFormat            
            PrintDocumentImageableArea ia = null;
            if (ShowMarkersCheckBox.IsChecked.Value)
            {
                showMarkers(false);
            }
           // CreateXpsDocumentWriter shows the print dialog and returns null when it is cancelled,
           // so nothing is written in that case.
           XpsDocumentWriter xpsdw = PrintQueue.CreateXpsDocumentWriter(ref ia);
            if (xpsdw != null)
            {
                // Writes the whole chartGrid visual, including the labels createGraph fills, as it
                // currently appears on screen.
                xpsdw.Write(this.chartGrid);
            }            

            if (ShowMarkersCheckBox.IsChecked.Value)
            {
                showMarkers(true);
            }
            #endregion  
        }

        /// <summary>
        /// Toggles major X gridlines. The minor grid and minor tick marks are always turned off,
        /// whichever way the box is set.
        /// </summary>
        private void xGridLineCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool showXGridlines = (sender as CheckBox).IsChecked.Value;
            if (showXGridlines)
            {
                MainChart.ChartAreas[0].AxisX.MajorGrid.Enabled = true;
                MainChart.ChartAreas[0].AxisX.MinorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisX.MinorTickMark.Enabled = false;
                MainChart.ChartAreas[0].AxisX.MajorGrid.LineWidth = 1;
            }
            else
            {
                MainChart.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisX.MinorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisX.MinorTickMark.Enabled = false;
            }
        }
        /// <summary>
        /// Primary Y axis, which createGraph assigns to humidity series.
        /// </summary>
        private void y1GridLineCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool showY1Gridlines = (sender as CheckBox).IsChecked.Value;
            if (showY1Gridlines)
            {
                MainChart.ChartAreas[0].AxisY.MajorGrid.Enabled = true;
                MainChart.ChartAreas[0].AxisY.MinorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisY.MinorTickMark.Enabled = false;
                MainChart.ChartAreas[0].AxisY.MajorGrid.LineWidth = 1;
            }
            else
            {
                MainChart.ChartAreas[0].AxisY.MajorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisY.MinorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisY.MinorTickMark.Enabled = false;
            }
        }
        /// <summary>
        /// Secondary Y axis, which carries every series that is not humidity.
        /// </summary>
        private void y2GridLineCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool showY2Gridlines = (sender as CheckBox).IsChecked.Value;
            if (showY2Gridlines)
            {
                MainChart.ChartAreas[0].AxisY2.MajorGrid.Enabled = true;
                MainChart.ChartAreas[0].AxisY2.MinorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisY2.MinorTickMark.Enabled = false;
                MainChart.ChartAreas[0].AxisY2.MajorGrid.LineWidth = 1;
            }
            else
            {
                MainChart.ChartAreas[0].AxisY2.MajorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisY2.MinorGrid.Enabled = false;
                MainChart.ChartAreas[0].AxisY2.MinorTickMark.Enabled = false;
            }
        }

        /// <summary>
        /// Variant for the toolkit chart's RangeAxis: the axis gridlines follow the sending
        /// checkbox's state.
        /// </summary>
        private void showGridLines(object sender,RangeAxis dateTimeAxis)
        {
            bool showGridLines  = (sender as CheckBox).IsChecked.Value;
            dateTimeAxis.ShowGridLines = showGridLines;
       }

        internal void SetTabIndex(Views view)
        {
            this.TabContainer.SelectedIndex = (int)view;
        }

        /// <summary>
        /// Empties the bound list before navigating home. DataSource must implement IList.
        /// </summary>
        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            ((System.Collections.IList)this.dataGrid.DataSource).Clear();
            (this.Tag as MainWindow).DisplayViewsAndWindows(EventsId.HomePage, string.Empty);
        }

        private void ShowMarkersCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool show = ShowMarkersCheckBox.IsChecked.Value;
            showMarkers(show);
        }

        /// <summary>
        /// Indexes MainChart.Series by GraphSeries positions, so it relies on createGraph having
        /// added each GraphSeries in order. The two branches differ only in MarkerStyle.
        /// </summary>
        private void showMarkers(bool show)
        {
            if (this.GraphSeries != null)
            {
                for (int i = 0; i < GraphSeries.Length; i++)
                {
                    if (!show)
                    {
                        this.MainChart.Series[i].MarkerStyle = MSchart.MarkerStyle.None;
                        this.MainChart.Series[i].MarkerSize = 5;
                        this.MainChart.Series[i].MarkerColor = seriesColors[i];
                        this.MainChart.Series[i].MarkerBorderColor = seriesColors[i];
                        this.MainChart.Series[i].MarkerBorderWidth = 1;
                    }
                    else
                    {
                        this.MainChart.Series[i].MarkerStyle = MSchart.MarkerStyle.Circle;
                        this.MainChart.Series[i].MarkerSize = 5;
                        this.MainChart.Series[i].MarkerColor = seriesColors[i];
                        this.MainChart.Series[i].MarkerBorderColor = seriesColors[i];
                        this.MainChart.Series[i].MarkerBorderWidth = 1;
                    }

                }
            }
        }

        /// <summary>
        /// Refills the combo box only when the saved list is non-empty; otherwise the existing
        /// items are kept.
        /// </summary>
        internal void AddLocationList()
        {
            if (Properties.Settings.Default.LocationList != null && Properties.Settings.Default.LocationList.Count > 0)
            {
                this.LocationList.Items.Clear();
                foreach (string location in Properties.Settings.Default.LocationList)
                {
                    LocationList.Items.Add(location);
                }
            }
        }

        internal void SetLocation(string location)
        {
            LocationList.Text = location;
        }

        /// <summary>
        /// Once the text is 50 or more characters, every key except Return, Backspace and Delete is
        /// blocked with a message. For example, with 50 characters typing "a" is refused, while
        /// Backspace still works.
        /// </summary>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            string tempString = LocationList.Text;
            if ((tempString.Length > 49) && (e.Key != Key.Return) && (e.Key != Key.Back) && (e.Key != Key.Delete))
            {
                App.MessageBox(Properties.Resources.MaximumNumberOfCharactersAllowedAre50);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                this.saveLocationList();
                this.AddLocationList();
                if (TabContainer.SelectedIndex == 2)
                {
                    // tempString was captured before the list was rebuilt, and it is put back
                    // before the report is regenerated.
                    this.LocationList.Text = tempString;
                    this.CreateReport();
                }
                else if (TabContainer.SelectedIndex == 1)
                {
                    this.lblDescriptionOnCHart.Content = tempString;
                }
            }
        }

        /// <summary>
        /// Runs only when App.TemperatureSettingsChanged is set. For each row, it converts the
        /// stored temperature strings to the current unit, recomputes Tdiff, vapour pressure,
        /// absolute humidity and enthalpy, and refreshes the matching grid cells. Rows with null,
        /// empty or invalid-marker fields keep those fields unchanged.
        /// </summary>
        internal void ConvertTemperatureToUserPreference()
        {
            double? temp;
            double? DewPointValueY;
            double? AirValueY;
            double? SurfValueY;
            double humidity, temperature;

            // Snapshot of QuamerixDataCollection; the grid cells are refreshed by index i, so this
            // order must match the grid's row order.
            QuamerixData[] dataGridItemsList = new List<QuamerixData>(QuamerixDataCollection).ToArray();
            for (int i = 0; i < dataGridItemsList.Length; i++)
            {
                if (App.TemperatureSettingsChanged)
                {
                    if (dataGridItemsList[i].Tair != null && dataGridItemsList[i].Tair != Properties.Resources.InvalidDataRepresentation.Trim() && dataGridItemsList[i].Tair != "")
                    {
                        temp = Convert.ToDouble(dataGridItemsList[i].Tair);
                        temp = calculateTemperature(temp);

                        dataGridItemsList[i].Tair = temp.ToString();
                    }
                    else
                    {
                        // When Tair is missing, it is not converted and stays as it is.
                        temp = -32766d;
                    }
                    if (dataGridItemsList[i].Ts != null && dataGridItemsList[i].Ts != Properties.Resources.InvalidDataRepresentation.Trim() && dataGridItemsList[i].Ts != "")
                    {
                        AirValueY = Convert.ToDouble(dataGridItemsList[i].Ts);
                        AirValueY = calculateTemperature(AirValueY);
                        dataGridItemsList[i].Ts = AirValueY.ToString();
                    }
                    else
                    {
                        AirValueY = -32766d;
                    }

                    if (dataGridItemsList[i].Tdew != null && dataGridItemsList[i].Tdew != Properties.Resources.InvalidDataRepresentation.Trim() && dataGridItemsList[i].Tdew != "")
                    {
                        DewPointValueY = Convert.ToDouble(dataGridItemsList[i].Tdew);
                        DewPointValueY = calculateTemperature(DewPointValueY);
                        dataGridItemsList[i].Tdew = DewPointValueY.ToString();
                    }
                    else
                    {
                        DewPointValueY = -32766d;
                    }
                    if (dataGridItemsList[i].TsIR != null && dataGridItemsList[i].TsIR != Properties.Resources.InvalidDataRepresentation.Trim() && dataGridItemsList[i].TsIR != "")
                    {
                        SurfValueY = Convert.ToDouble(dataGridItemsList[i].TsIR);
                        SurfValueY = calculateTemperature(SurfValueY);
                        dataGridItemsList[i].TsIR = SurfValueY.ToString();
                    }
                    else
                    {
                        SurfValueY = -32766d;
                    }

                    // Tdiff is recomputed only when it already holds a value and both inputs are
                    // above CALC_ERR_CHK. Otherwise it is set to the invalid marker.
                    if (dataGridItemsList[i].Ts != null)
                    {
                        if ((AirValueY > (int)ERROR_VALUES.CALC_ERR_CHK) && (DewPointValueY > (int)ERROR_VALUES.CALC_ERR_CHK))
                        {
                            if (dataGridItemsList[i].Tdiff != null && Properties.Resources.InvalidDataRepresentation.Trim() != dataGridItemsList[i].Tdiff && "" != dataGridItemsList[i].Tdiff)
                            {
                                // Ts minus Tdew, rounded to two decimals. For example, Ts 20 and
                                // Tdew 12 give a Tdiff of 8.
                                temp = (AirValueY - DewPointValueY);
                                temp = Math.Round((double)temp, 2);
                                dataGridItemsList[i].Tdiff = temp.ToString();
                            }
                        }
                        else
                        {
                            if (dataGridItemsList[i].Tdiff != null)
                            {
                                dataGridItemsList[i].Tdiff = Properties.Resources.InvalidDataRepresentation.Trim();
                            }
                        }
                    }
                    // Runs after the Ts step, so when TsIR is valid its result replaces the one
                    // above. For example, with TsIR 18 and Tdew 12 the final Tdiff is 6.
                    if (dataGridItemsList[i].TsIR != null)
                    {
                        if ((SurfValueY > (int)ERROR_VALUES.CALC_ERR_CHK) && (DewPointValueY > (int)ERROR_VALUES.CALC_ERR_CHK))
                        {
                            if (dataGridItemsList[i].Tdiff != null && Properties.Resources.InvalidDataRepresentation.Trim() != dataGridItemsList[i].Tdiff && "" != dataGridItemsList[i].Tdiff)
                            {
                                temp = (SurfValueY - DewPointValueY);
                                temp = Math.Round((double)temp, 2);
                                dataGridItemsList[i].Tdiff = temp.ToString();
                            }
                        }
                        else
                        {
                            if (dataGridItemsList[i].TsIR != null)
                            {
                                dataGridItemsList[i].Tdiff = Properties.Resources.InvalidDataRepresentation.Trim();
                            }
                        }
                    }
                    if (dataGridItemsList[i].VapourPressure != null && Properties.Resources.InvalidDataRepresentation.Trim() != dataGridItemsList[i].VapourPressure && "" != dataGridItemsList[i].VapourPressure)
                    {
                        temp = Convert.ToDouble(dataGridItemsList[i].VapourPressure);
                        temp = ConvertVapourPressureUnits(temp);
                        dataGridItemsList[i].VapourPressure = temp.ToString();
                    }
                    // Refreshes Tair, Tdew, TsIR, Ts, VapourPressure and Tdiff, at positions 5 to
                    // 8, 11 and 12 of the 14-column layout.
                    dataGrid.UpdateCellValue(11, i);
                    dataGrid.UpdateCellValue(5, i);
                    dataGrid.UpdateCellValue(8, i);
                    dataGrid.UpdateCellValue(7, i);
                    dataGrid.UpdateCellValue(12, i);
                    dataGrid.UpdateCellValue(6, i);
                    // Recomputed from Rh and the already-converted Tair. Argument 3 is passed for
                    // Celsius and 2 otherwise, and position 10 is refreshed.
                    if (dataGridItemsList[i].AbsHumidity != null && dataGridItemsList[i].AbsHumidity != Properties.Resources.InvalidDataRepresentation.Trim() && dataGridItemsList[i].AbsHumidity != "")
                    {
                        humidity = Convert.ToDouble(dataGridItemsList[i].Rh);
                        temperature = Convert.ToDouble(dataGridItemsList[i].Tair);
                        if (Properties.Settings.Default.TemperatureInCelsius)
                        {
                            temp = App.CalculateHumidity(humidity, temperature, 3);
                            dataGridItemsList[i].AbsHumidity = temp.ToString();
                            dataGrid.UpdateCellValue(10, i);
                        }
                        else
                        {
                            temp = App.CalculateHumidity(humidity, temperature, 2);
                            dataGridItemsList[i].AbsHumidity = temp.ToString();
                            dataGrid.UpdateCellValue(10, i);
                        }
                    }
                    // Recomputed from Rh and the converted Tair through the unit-aware enthalpy
                    // helper; position 9 is refreshed.
                    if (dataGridItemsList[i].Enthalpy != null && dataGridItemsList[i].Enthalpy != Properties.Resources.InvalidDataRepresentation.Trim() && dataGridItemsList[i].Enthalpy != "")
                    {
                        humidity = Convert.ToDouble(dataGridItemsList[i].Rh);
                        temperature = Convert.ToDouble(dataGridItemsList[i].Tair);
                        temp = App.CalculateEnthalpyAsPerUserSetting(humidity, temperature);
                        dataGridItemsList[i].Enthalpy = temp.ToString();
                        dataGrid.UpdateCellValue(9, i);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for null. Values below CALC_ERR_CHK are returned unchanged, while a value
        /// equal to it is still converted. The Celsius setting means the stored value is Fahrenheit
        /// and becomes Celsius, and vice versa. The result is rounded to two decimals, for example
        /// 68 becomes 20 when the setting is Celsius.
        /// </summary>
        private double? calculateTemperature(double? temperature)
        {
            double value;
            if (!temperature.HasValue)
            {
                return null;
            }
            else if (temperature < (int)ERROR_VALUES.CALC_ERR_CHK)
            {
                return temperature;
            }

            if (Properties.Settings.Default.TemperatureInCelsius)
            {
                value = App.ConvertFahrenheitToCelsius((double)temperature); 
            }
            else
            {
                value = App.ConvertCelsiusToFahrenheit((double)temperature);
            }
            return Math.Round(value, 2);
        }
        
        /// <summary>
        /// Same null and CALC_ERR_CHK rules as calculateTemperature. The Celsius setting multiplies
        /// by 3.38639, inches of mercury to kilopascals, and otherwise multiplies by 0.2953. For
        /// example, 10 becomes 2.953, rounded to 2.95.
        /// </summary>
        internal double? ConvertVapourPressureUnits(double? VapourPressure)
        {
            double value;
            if (!VapourPressure.HasValue)
            {
                return null;
            }
            else if (VapourPressure < (int)ERROR_VALUES.CALC_ERR_CHK)
            {   
                return VapourPressure;
            }
                value = (double)VapourPressure;
                value = (Properties.Settings.Default.TemperatureInCelsius) ? (3.38639 * value) : (0.2953 * value);
                value = Math.Round(value, 2);
                return Math.Round(value, 2);
        }

        /// <summary>
        /// Forces a redraw once the tab control is loaded.
        /// </summary>
        private void TabContainer_Loaded(object sender, RoutedEventArgs e)
        {
            this.InvalidateVisual();
        }
        internal Views CurrentView()
        {
            return (Views)this.TabContainer.SelectedIndex;
        }
        /// <summary>
        /// Updates the layout and redraws when the hosted Windows Forms control is loaded.
        /// </summary>
        private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateLayout();
            this.InvalidateVisual();
        }
        /// <summary>
        /// Keeps the WPF layout in step when the hosted Windows Forms grid lays itself out.
        /// </summary>
        private void dataGrid_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {
           this.UpdateLayout();
        }
        private void WindowsFormsHost_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {
        }
        private void ChartImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Accepts up to 50 characters, so exactly 50 passes here. The text is restored after the
        /// list is rebuilt and then applied to the report or chart label for the active tab.
        /// </summary>
        private void LocationListOk_Click(object sender, RoutedEventArgs e)
        {
            string tempString = LocationList.Text;
            if (tempString.Length > 50)
            {
                App.MessageBox(Properties.Resources.MaximumNumberOfCharactersAllowedAre50);
                e.Handled = true;
            }
            else
            {
                this.saveLocationList();
                this.AddLocationList();
                this.LocationList.Text = tempString;
                if (TabContainer.SelectedIndex == 2)
                {
                    this.CreateReport();
                }
                else if (TabContainer.SelectedIndex == 1)
                {
                    this.lblDescriptionOnCHart.Content = tempString;
                }
            }
        }

        private void LocationList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
        }
    }
}
