/*
 * Builds a WPF page with three tabs: a hosted Windows Forms data grid, a chart and a report.
 * Switching tabs changes which toolbar buttons show, switches the parent window's menus, and
 * builds the graph or report with a method chosen from App flags. The constructor adds a chart
 * area and a legend, both named "Default", and InitChartCOnfiguration later finds them by that
 * name and by index. The fields hold binding lists for two record kinds and their selections, plus
 * header arrays split from comma-separated strings.
 */
using Microsoft.Reporting.WinForms;
using NorlaDor.Properties;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Charting = System.Windows.Forms.DataVisualization.Charting;
using DataGridView = System.Windows.Forms.DataGridView;

namespace NorlaDor
{
    internal partial class DataViewsPage : Page
    {
        string jobDescription = null;
        private Thread saveThread;
        private const char dataDelimiter = ',';
        private Charting.Series[] GraphSeries;

        private AutoResetEvent objeventSave = new AutoResetEvent(false);
        private AutoResetEvent objevent = new AutoResetEvent(false);
        /// <summary>
        /// String.Split on ',' gives one entry per column, so "A,B,C" yields three headers; two
        /// commas in a row leave an empty entry between them.
        /// </summary>
        private string[] columnsHeaders = QuamerixData.ColumnsHeaders.Split(new char[] { ',' });
        private string[] columnsHeadersH = QuamerixDataH.ColumnsHeadersH.Split(new char[] { ',' });
        /// <summary>
        /// Separate lists are kept for QuamerixData and QuamerixDataH records, because the two
        /// types have different header sets.
        /// </summary>
        internal DataGridBindingList<QuamerixData> QuamerixDataCollection = new DataGridBindingList<QuamerixData>();
        internal DataGridBindingList<QuamerixDataH> QuamerixDataCollectionH = new DataGridBindingList<QuamerixDataH>();
        internal DataGridBindingList<QuamerixData> selectedrecords = new DataGridBindingList<QuamerixData>();
        internal DataGridBindingList<QuamerixDataH> selectedrecordsH = new DataGridBindingList<QuamerixDataH>();
        internal DataGridBindingList<QuamerixDataH> bakupdata = new DataGridBindingList<QuamerixDataH>();

        internal DataViewsPage()
        {
            InitializeComponent();
            setGuiCaptions();

            // InitChartCOnfiguration reads Legends["Default"] and ChartAreas[0], so it depends on
            // this area and legend being added here under the name "Default".
            Charting.ChartArea chartArea = new Charting.ChartArea();
            chartArea.Name = "Default";
            MainChart.Legends.Add(new Charting.Legend("Default"));
            MainChart.ChartAreas.Add(chartArea);

            // With SkinStyle set to None the chart draws no border skin, so the colours, hatch,
            // gradient and border values below only take effect if SkinStyle is later changed.
            MainChart.BorderSkin.SkinStyle = Charting.BorderSkinStyle.None;
            MainChart.BorderSkin.BackColor = System.Drawing.Color.Red;
            MainChart.BorderSkin.BackSecondaryColor = System.Drawing.Color.Blue;
            MainChart.BorderSkin.BackHatchStyle = Charting.ChartHatchStyle.DarkVertical;
            MainChart.BorderSkin.BackGradientStyle = Charting.GradientStyle.DiagonalRight;
            MainChart.BorderSkin.BorderColor = System.Drawing.Color.Black;
            MainChart.BorderSkin.BorderDashStyle = Charting.ChartDashStyle.Solid;
            MainChart.BorderSkin.BorderWidth = 5;
        }

        /// <summary>
        /// Every caption and tooltip comes from the resource file. This must run after
        /// InitializeComponent, because the named controls are created there.
        /// </summary>
        private void setGuiCaptions()
        {
            HomeButton.ToolTip = Properties.Resources.Home;
            DataViewTabItem.Text = Properties.Resources.DataView;
            GraphViewTabItem.Text = Properties.Resources.GraphView;
            ReportViewTabItem.Text = Properties.Resources.ReportView;
            LocationCaption.Content = Properties.Resources.JobDescription;
            OKCaption.Text = Properties.Resources.OK;
            lblInfo.Content = Properties.Resources.AfterEnteringJobDescriptionPressEnterKeyOrOkbutton;
            CopyCaption.Text = Properties.Resources.Copy;
            SaveCaption.Text = Properties.Resources.Save;
            SaveAsCaption.Text = Properties.Resources.SaveAs;
            PrintCaption.Text = Properties.Resources.Print;
            DisplayCaption.Content = Properties.Resources.Display;
            xGridLineCheckBox.Content = Properties.Resources.XGridLines;
            y1GridLineCheckBox.Content = Properties.Resources.Y1GridLines;
            y2GridLineCheckBox.Content = Properties.Resources.Y2GridLines;
            ShowMarkersCheckBox.Content = Properties.Resources.ShowMarkers;
        }

        private void TabContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The copy button is enabled only while tab index 1 is selected; the branches below
            // also hide it on the data and report tabs.
            CopyButton.IsEnabled = TabContainer.SelectedIndex == 1;

            // The owning window is taken from Tag. If Tag is not a MainWindow, only the copy
            // button state changes; menus, button visibility and graph or report building are
            // skipped.
            MainWindow mainWindow = Tag as MainWindow;
            if (mainWindow == null)
            {
                return;
            }

            // The tab index is cast to Views. An index that matches no case reaches the default
            // branch, which only writes a trace line.
            switch ((Views)TabContainer.SelectedIndex)
            {
                case Views.DataView:
                    // The page and the hosted Windows Forms grid keep separate cursors, so the
                    // wait cursor is set on both.
                    Cursor = Cursors.Wait;
                    dataGrid.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    mainWindow.EnableMenus();
                    mainWindow.DisableGraphMenus();
                    PrintButton.Visibility = Visibility.Visible;
                    SaveAsButton.Visibility = Visibility.Visible;
                    CopyButton.Visibility = Visibility.Hidden;
                    // This blocks the UI thread for one second while the wait cursors are shown,
                    // then both cursors are restored.
                    Thread.Sleep(1000);
                    Cursor = Cursors.Arrow;
                    dataGrid.Cursor = System.Windows.Forms.Cursors.Arrow;
                    break;

                case Views.GraphView:
                    mainWindow.DisableMenuItems();
                    mainWindow.EnableGraphMenus();
                    CopyButton.Visibility = Visibility.Visible;
                    PrintButton.Visibility = Visibility.Hidden;
                    SaveAsButton.Visibility = Visibility.Hidden;
                    GraphPlotProgressText.Content = Properties.Resources.GrpahIsGettingPlotted;
                    GraphPlotProgressText.Visibility = Visibility.Visible;
                    GraphPlotProgressText.Refresh();
                    Cursor = Cursors.Wait;
                    try
                    {
                        // A CSV of type "MMS2CsvFile" uses createGraphMMS and "H2CsvFile" uses
                        // createGraphH. Any other type, or data not loaded from CSV, falls back to
                        // createGraph.
                        if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile")
                        {
                            createGraphMMS();
                        }
                        else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                        {
                            createGraphH();
                        }
                        else
                        {
                            createGraph();
                        }
                    }
                    catch (SystemException ex)
                    {
                        Trace.WriteLine(ex.Message);
                        MessageBox.Show(ex.Message);
                        GraphPlotProgressText.Visibility = Visibility.Hidden;
                        Cursor = Cursors.Arrow;
                    }
                    GraphPlotProgressText.Visibility = Visibility.Hidden;
                    Cursor = Cursors.Arrow;
                    break;

                case Views.ReportView:
                    GraphPlotProgressText.Content = Properties.Resources.ReportIsGettingGenerated;
                    GraphPlotProgressText.Visibility = Visibility.Visible;
                    GraphPlotProgressText.Refresh();
                    Cursor = Cursors.Wait;
                    mainWindow.DisableMenuItems();
                    mainWindow.DisableGraphMenus();
                    PrintButton.Visibility = Visibility.Hidden;
                    CopyButton.Visibility = Visibility.Hidden;
                    SaveAsButton.Visibility = Visibility.Hidden;
                    // For a new session a report is built only when a device is connected. Device
                    // "8800" or "9800" uses CreateReportMMS, "7750" uses CreateReportH, and any
                    // other number uses CreateReport. If no device is connected, no report is
                    // built and only the indicator is reset.
                    if (App.IsNew)
                    {
                        if (App.IsDeviceConnected)
                        {
                            if (App.deviceNo == "8800" || App.deviceNo == "9800")
                            {
                                CreateReportMMS();
                            }
                            else if (App.deviceNo == "7750")
                            {
                                CreateReportH();
                            }
                            else
                            {
                                CreateReport();
                            }
                        }
                    }
                    else
                    {
                        // For a session that is not new, the report builder is chosen by CSV type
                        // in the same way as the graph branch.
                        if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile")
                        {
                            CreateReportMMS();
                        }
                        else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                        {
                            CreateReportH();
                        }
                        else
                        {
                            CreateReport();
                        }
                    }
                    GraphPlotProgressText.Visibility = Visibility.Hidden;
                    Cursor = Cursors.Arrow;
                    break;

                default:
                    Trace.WriteLine("Logic Error, none of the views: Data, Graph and Report selected");
                    break;
            }
        }

        /// <summary>
        /// Sets the chart's legend and axes to automatic ranges and intervals. It uses the
        /// "Default" legend and the first chart area added in the constructor.
        /// </summary>
        internal void InitChartCOnfiguration()
        {
            MainChart.BackColor = System.Drawing.Color.Transparent;

            Charting.Legend legend = MainChart.Legends["Default"];
            legend.LegendStyle = Charting.LegendStyle.Table;
            legend.TableStyle = Charting.LegendTableStyle.Auto;
            legend.Docking = Charting.Docking.Right;
            legend.Enabled = true;

            Charting.ChartArea area = MainChart.ChartAreas[0];
            // VariableCount lets the number of axis intervals change with the plotted size instead
            // of staying fixed.
            area.AxisY2.LabelStyle.Enabled = true;
            area.AxisY2.IntervalAutoMode = Charting.IntervalAutoMode.VariableCount;
            area.AxisX.IntervalAutoMode = Charting.IntervalAutoMode.VariableCount;
            area.AxisY.LabelStyle.Enabled = true;
            area.AxisY.IntervalAutoMode = Charting.IntervalAutoMode.VariableCount;

            // NaN minimum and maximum make the chart work out the X range from the series data.
            area.AxisX.Minimum = double.NaN;
            area.AxisX.Maximum = double.NaN;
            area.AxisX.LabelStyle.Enabled = true;
            area.AxisX.LabelStyle.Angle = 90;
            area.AxisX.MinorGrid.Enabled = false;
            area.AxisX.MajorGrid.Enabled = true;
            area.AxisX.MinorTickMark.Enabled = false;
            // An interval and offset of 0 with Auto types leave the chart to choose the label
            // spacing.
            area.AxisX.Interval = 0d;
            area.AxisX.IntervalType = Charting.DateTimeIntervalType.Auto;
            area.AxisX.IntervalOffset = 0d;
            area.AxisX.IntervalOffsetType = Charting.DateTimeIntervalType.Auto;
            area.AxisX.IsLabelAutoFit = true;
            // The auto-fit flags are combined with bitwise OR, so the chart may enlarge or shrink
            // the label font, rotate labels in 90-degree steps, or wrap them to fit.
            area.AxisX.LabelAutoFitStyle = Charting.LabelAutoFitStyles.IncreaseFont
                | Charting.LabelAutoFitStyles.DecreaseFont
                | Charting.LabelAutoFitStyles.LabelsAngleStep90
                | Charting.LabelAutoFitStyles.WordWrap;
        }
    }
}
