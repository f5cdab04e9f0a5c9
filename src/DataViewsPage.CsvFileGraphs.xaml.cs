/*
 * Builds the line chart on the data-views page from the cells selected in dataGrid, in two
 * near-identical variants: createGraphMMS for the QuamerixData column layout and createGraphH for
 * the QuamerixDataH layout. Each method overwrites the shared columnsHeaders field with
 * unit-dependent headings and counts the valid selected cells in each column. Each column with
 * more than one valid cell becomes a Series whose points pair the row's date text with the parsed
 * value. The series are then styled and added to MainChart, the caption labels and logo are filled
 * in, and CheckBoxList is rebuilt with one checked box per series, in series order. The
 * TemperatureInCelsius setting chooses both the headings and the date format used to read and
 * write column 1.
 */
namespace NorlaDor {
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Media;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;


    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Forms.DataVisualization.Charting;

    /// <summary>
    /// Interaction logic for DataViewsPage.xaml
    /// </summary>
    internal partial class DataViewsPage : Page {

        /// <summary>
        /// Rebuilds MainChart for the QuamerixData layout, where column 0 is the row number, column
        /// 1 the date text, and column 13 is left out of the count. Only columns with at least two
        /// valid selected cells are plotted; everything else in the selection is ignored.
        /// </summary>
        internal void
          createGraphMMS() {
            // Threshold read from the error enum; any parsed value at or below it is plotted as 0
            // rather than at its raw value.
            double
                  InvalidMeasurement = (int)ERROR_VALUES.CALC_ERR_CHK;
            const int MaxNumberOfColumns = QuamerixData.NumberOfColumns;
            int ii, jj;
            int cellsIndex;
            String cellData = "", InvalidDataRepresentation, InvalidRelDataRepresentation;

            List<String> labels = new List<String>();
            List<int> newSelection = new List<int>();
            // Indexed by grid column index, not by series index. The only entry that changes the
            // output is Humiditiy, which puts that column's series on the primary Y axis; every
            // other column goes on the secondary axis.
            GraphYAxis[] graphAxesOptions = { GraphYAxis.None,  // Row number  
	GraphYAxis.None,  // Date 
	GraphYAxis.Temperature, // Rel
	GraphYAxis.Temperature, // Wme
	GraphYAxis.Humiditiy, // RH
	GraphYAxis.Temperature, // Ta
	GraphYAxis.Temperature, // Tdew
	GraphYAxis.Temperature, // TsIR
	GraphYAxis.Temperature, // Ts
	GraphYAxis.Temperature, // enthalpy
	GraphYAxis.Temperature, // abs hum
	GraphYAxis.Temperature, // Vap.Press
	GraphYAxis.Temperature, // Tdiff
	GraphYAxis.Temperature,
	GraphYAxis.None}; // remarsk
            int sizeSelected = 0;
            // Both arrays are indexed by grid column index, so every counted ColumnIndex must be
            // below MaxNumberOfColumns.
            int[] countNonEmptyCellsInColumn = new int[MaxNumberOfColumns];
            // Maps a grid column index to its position in GraphSeries; only entries for columns
            // added to newSelection are ever written or read.
            int[] indexConvert = new int[MaxNumberOfColumns];
            int updateIndexConvert = 0;
            // columnsHeaders is a field, so each call replaces the whole array and the fixed
            // positions below must match the column order of the split header string.
            columnsHeaders = QuamerixData.ColumnsHeaders.Split(',');
            columnsHeaders[4] = "%RH";

            // The series collection is emptied before the new series are added, so the positional
            // MainChart.Series[jj] lookups further down line up with GraphSeries[jj].
            MainChart.Series.Clear();
            InitChartCOnfiguration();
            // The same TemperatureInCelsius flag later picks the date format, so headings, units
            // and date text always follow one setting.
            if (Properties.Settings.Default.TemperatureInCelsius)//Metric option selected
              {
                columnsHeaders[5] = Properties.Resources.TaiDegCHeading;
                columnsHeaders[6] = Properties.Resources.TdewDegCHeading;
                columnsHeaders[7] = Properties.Resources.TsIRDegCHeading;
                columnsHeaders[8] = Properties.Resources.TsDegCHeading;
                columnsHeaders[9] = Properties.Resources.EnthalpykiloJouleskgHeading;
                columnsHeaders[10] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                columnsHeaders[11] = Properties.Resources.VapourPressureKiloPascalsHeading;
                columnsHeaders[12] = Properties.Resources.TdiffDegCHeading;
              } else//ENG option selected
              {
                columnsHeaders[5] = Properties.Resources.TaiDegFHeading;
                columnsHeaders[6] = Properties.Resources.TdewDegFHeading;
                columnsHeaders[7] = Properties.Resources.TsIRDegFHeading;
                columnsHeaders[8] = Properties.Resources.TsDegFHeading;
                columnsHeaders[9] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                columnsHeaders[10] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                columnsHeaders[11] = Properties.Resources.VapourPressureInInchesOfMercury;
                columnsHeaders[12] = Properties.Resources.TdiffDegFHeading;
              }
            // With zero or one selected cell no column could reach the two-cell minimum, so the
            // whole grid is selected and graphed instead.
            if (dataGrid.SelectedCells.Count < 2) // No selection made, select all cells
            {
                dataGrid.SelectAll(); // Graph all cells
            }
            // Test number of every columns selected, once
            for (jj = 0; jj < MaxNumberOfColumns; jj++) {
                countNonEmptyCellsInColumn[jj] = 0;
            }

            cellData = string.Empty;
            // The markers are trimmed once here because cell text is trimmed before it is compared
            // with them.
            InvalidDataRepresentation = Properties.Resources.InvalidDataRepresentation.Trim();
            InvalidRelDataRepresentation = Properties.Resources.InvalidRelDataRepresentation.Trim();

            // Counts only cells that hold a value and are neither blank nor one of the two
            // invalid-data markers, so a column made only of markers or blanks is never plotted.
            for (cellsIndex = 0; cellsIndex < dataGrid.SelectedCells.Count; cellsIndex++) {
                if (dataGrid.SelectedCells[cellsIndex].Value != null) {
                    cellData = dataGrid.SelectedCells[cellsIndex].Value.ToString().Trim();
                    if (cellData != "" && cellData != InvalidDataRepresentation && cellData != InvalidRelDataRepresentation) {
                        int selectedCellsIndex = dataGrid.SelectedCells[cellsIndex].ColumnIndex;

                        // Row number, date and column 13 are never counted and so never become
                        // series, even when selected.
                        if (
                            selectedCellsIndex != 1
                            && selectedCellsIndex != 13
                            && selectedCellsIndex != 0
                            ) {
                            countNonEmptyCellsInColumn[selectedCellsIndex]++;
                        }
                    }
                }
            }
            // Example: if columns 2, 4 and 5 have counts 3, 1 and 4, then labels holds the
            // headings of 2 and 5, newSelection is [2, 5], indexConvert[2] is 0 and
            // indexConvert[5] is 1; column 4 is dropped.
            for (jj = 0; jj < MaxNumberOfColumns; jj++) {
                if (countNonEmptyCellsInColumn[jj] > 1) // Has a value to graph
                {
                    labels.Add(columnsHeaders[jj]);
                    newSelection.Add(jj);
                    indexConvert[jj] = updateIndexConvert++;
                }
            }
            // Repeats the same test as the loop above, so sizeSelected always ends equal to
            // labels.Count and newSelection.Count.
            for (jj = 0; jj < MaxNumberOfColumns; jj++) {
                if (countNonEmptyCellsInColumn[jj] > 1) // Has a graphable value
                {
                    sizeSelected++;
                }
            }
            // GraphSeries is a field, so it keeps the series from the last call until the next one
            // replaces it.
            GraphSeries = new System.Windows.Forms.
                DataVisualization.Charting.Series[sizeSelected];


            for (int kk = 0; kk < sizeSelected; kk++) {
                // Set up chart style
                GraphSeries[kk] = new System.Windows.Forms.DataVisualization.Charting.Series();
                // Name and AxisLabel share the heading text, so two columns with the same heading
                // would yield two series with the same name.
                GraphSeries[kk].AxisLabel = labels[kk];
                GraphSeries[kk].ChartArea = "Default";
                GraphSeries[kk].Legend = "Default";
                GraphSeries[kk].Name = labels[kk];
            }
            // Series are filled column by column in ascending column order, and indexConvert gives
            // each column's slot in GraphSeries.
            foreach (var isSelectedCol in newSelection) {
                double readValue;
                int indexFromColumn = indexConvert[isSelectedCol];

                if (countNonEmptyCellsInColumn[isSelectedCol] > 1) // Has a graphable value
                {
                    // Loop over each measurement

                    foreach (System.Windows.Forms.DataGridViewRow selectedRow in dataGrid.Rows) {
                        // Rows are walked in grid order, not selection order, so each series gets
                        // its points in the order the rows appear in the grid.
                        if (selectedRow.Cells[isSelectedCol].Selected == true) // determined to be included into graph values
                        {
                            if (selectedRow.Cells[isSelectedCol].Value != null) {
                                if ((selectedRow.Cells[isSelectedCol].Value.ToString().Trim() != "")
                                    && (selectedRow.Cells[isSelectedCol].Value.ToString().Trim() != Properties.Resources.InvalidDataRepresentation.Trim())
                                    && (selectedRow.Cells[isSelectedCol].Value.ToString().Trim() != Properties.Resources.InvalidRelDataRepresentation.Trim())) {
                                    // The cell text is parsed with the current culture's number
                                    // format, so it has to match that culture's decimal separator
                                    // to be read.
                                    readValue = Double.Parse(selectedRow.Cells[isSelectedCol].Value.ToString(), NumberFormatInfo.CurrentInfo);

                                    // Example: with a threshold of T, a cell reading T or anything
                                    // lower is plotted at 0.
                                    if (readValue <= InvalidMeasurement)
                                        readValue = 0;

                                    DateTime TimeRead;

                                    string strTimeRead;
                                    if (Properties.Settings.Default.TemperatureInCelsius) {
                                        // The date in column 1 must match the format chosen by the
                                        // unit setting exactly, without seconds; ParseExact throws
                                        // on any other shape.
                                        TimeRead = DateTime.ParseExact(selectedRow.Cells[1].Value.ToString(), Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric, CultureInfo.CurrentCulture);

                                    } else {
                                        TimeRead = DateTime.ParseExact(selectedRow.Cells[1].Value.ToString(), Properties.Resources.DateTimeCustomFormatWithoutSeconds, CultureInfo.CurrentCulture);
                                    }

                                    if (Properties.Settings.Default.TemperatureInCelsius)//Metric option selected
                                      {
                                        // The parsed date is written back out in the same format,
                                        // so the X value is a string, normalized to that format.
                                        strTimeRead = TimeRead.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                                      } else {
                                        strTimeRead = TimeRead.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                                    }

                                    // Only cells that passed the blank and marker checks add a
                                    // point, so a series can hold fewer points than the grid has
                                    // selected rows.
                                    GraphSeries[indexFromColumn].Points.AddXY(strTimeRead, readValue);
                                } else {
                                    readValue = 0;
                                }
                            }
                        }
                    }
                }
            }
            // Caption, logo and date labels are set whether or not any series was built.
            this.CompanyNameOnGraph.Text = Properties.Settings.Default.CompanyName;

            // The logo is shown only if it is enabled, its path setting is non-empty and a file
            // exists there; in every other case the image is cleared.
            if (Properties.Settings.Default.IsCompanyLogoDisplay) {
                var logoAddr = Properties.Settings.Default.CompanyLogo;
                if (!string.IsNullOrEmpty(logoAddr) && File.Exists(logoAddr)) {

                    try {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // OnLoad reads the whole image during EndInit, so the bitmap no longer
                        // depends on the file after this block.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.UriSource = new Uri(logoAddr);
                        bitmap.EndInit();
                        this.ChartImage.Source = bitmap;
                    } catch (SystemException sErr) {
                        // On a SystemException the message goes to the trace output and ChartImage
                        // keeps whatever source it already had.
                        Trace.WriteLine(sErr.Message);
                    }
                } else {
                    this.ChartImage.Source = null;
                }
            } else {
                this.ChartImage.Source = null;
            }

            // The description shows the current text of LocationList.
            this.lblDescriptionOnCHart.Content = LocationList.Text;
            if (Properties.Settings.Default.TemperatureInCelsius) {
                // The date label shows the moment the chart was built, formatted the same way as
                // the X values.
                this.lblDateOnGraph.Content = System.DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);

            } else {
                this.lblDateOnGraph.Content = System.DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
            }

            int rowI = 0;

            // rowI advances in step with jj, so newSelection[rowI] is the grid column behind
            // series jj.
            for (jj = 0; jj < sizeSelected; ++jj) {
                GraphSeries[jj].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                // seriesColors is indexed by series position, so it needs at least as many entries
                // as there are series.
                GraphSeries[jj].Color = seriesColors[jj];
                GraphSeries[jj].BorderWidth = 1;
                GraphSeries[jj].ShadowOffset = 1;
                GraphSeries[jj].XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime;

                // Sets how the chart draws empty points: a dashed, thicker line in the series
                // colour with a black-bordered cross marker.
                GraphSeries[jj].EmptyPointStyle.Color = seriesColors[jj];
                GraphSeries[jj].EmptyPointStyle.BorderWidth = 2;
                GraphSeries[jj].EmptyPointStyle.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
                GraphSeries[jj].EmptyPointStyle.MarkerSize = 10;
                GraphSeries[jj].EmptyPointStyle.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Cross;
                GraphSeries[jj].EmptyPointStyle.MarkerBorderColor = System.Drawing.Color.Black;
                GraphSeries[jj].EmptyPointStyle.MarkerColor = seriesColors[jj];
                GraphSeries[jj].EmptyPointStyle.IsVisibleInLegend = true;

                // MainChart.Series[jj] below is looked up by position and matches GraphSeries[jj]
                // only while the collection holds just the series added here, in order.
                MainChart.Series.Add(GraphSeries[jj]);

                MainChart.Series[jj].MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                MainChart.Series[jj].MarkerSize = 5;
                MainChart.Series[jj].MarkerColor = seriesColors[jj];
                MainChart.Series[jj].MarkerBorderColor = seriesColors[jj];
                MainChart.Series[jj].MarkerBorderWidth = 1;
                // Humidity goes on the left-hand primary axis, and all other quantities share the
                // right-hand secondary axis, because their value ranges differ.
                if (graphAxesOptions[newSelection[rowI]] != GraphYAxis.Humiditiy)
                  {
                    //set the axis as the secondary so they appear on the right and don't cover data
                    MainChart.Series[jj].YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
                    MainChart.Series[jj].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                }
                else
                  {
                    //rh uses primary axis on the left
                    MainChart.Series[jj].YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Primary;
                    MainChart.Series[jj].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                }
                MainChart.Series[jj].Legend = "Default";

                rowI++;
            }

            // populate checkboxes on right
            CheckBoxList.Items.Clear();

            // Boxes are created in labels order, which is also series order, so the nth box
            // corresponds to the nth series.
            for (ii = 0; ii < newSelection.Count; ii++) {
                var itemCheckBox = new System.Windows.Controls.CheckBox();
                itemCheckBox.Content = labels[ii];
                itemCheckBox.IsChecked = true;
                // Every box starts checked and is wired to toggleGraphLines, which receives the
                // clicked box as sender.
                itemCheckBox.Click += toggleGraphLines;
                itemCheckBox.Margin = new Thickness(0, 4, 0, 0);
                CheckBoxList.Items.Add(itemCheckBox);
            }
        }

        /// <summary>
        /// Rebuilds MainChart for the QuamerixDataH layout in the same steps as createGraphMMS.
        /// Here RH is column 2, the unit-dependent headings sit at positions 3 to 10, and column 11
        /// is left out of the count.
        /// </summary>
        internal void
          createGraphH() {
            double
                  InvalidMeasurement = (int)ERROR_VALUES.CALC_ERR_CHK;
            // Sizes the count and index arrays for the QuamerixDataH layout, so every counted
            // ColumnIndex must be below this value.
            const int MaxNumberOfColumns = QuamerixDataH.NumberOfColumns;
            int ii, jj;
            int cellsIndex;
            String cellData = "", InvalidDataRepresentation, InvalidRelDataRepresentation;

            List<String> labels = new List<String>();
            List<int> newSelection = new List<int>();
            // Indexed by QuamerixDataH grid column index; only the RH entry at index 2 marks a
            // series for the primary axis.
            GraphYAxis[] graphAxesOptions = { GraphYAxis.None,  // Row number  
	GraphYAxis.None,  // Date 
	GraphYAxis.Humiditiy, // RH
	GraphYAxis.Temperature, // Ta
	GraphYAxis.Temperature, // Tdew
	GraphYAxis.Temperature, // Ts
	GraphYAxis.Temperature, // Tp
	GraphYAxis.Temperature, // enthalpy
	GraphYAxis.Temperature, // abs hum
	GraphYAxis.Temperature,  // Vap.Press
	GraphYAxis.Temperature, // Tp.Diff
	GraphYAxis.Temperature,
	GraphYAxis.None}; // remarks
            int sizeSelected = 0;
            int[] countNonEmptyCellsInColumn = new int[MaxNumberOfColumns];
            int[] indexConvert = new int[MaxNumberOfColumns];
            int updateIndexConvert = 0;
            // Replaces the shared columnsHeaders field with the H headers, overwriting any array
            // left by a createGraphMMS call.
            columnsHeaders = QuamerixDataH.ColumnsHeadersH.Split(',');
            columnsHeaders[2] = "%RH";

            MainChart.Series.Clear();
            InitChartCOnfiguration();
            // Same unit-dependent headings as the MMS layout, shifted two positions left to fit
            // this column order.
            if (Properties.Settings.Default.TemperatureInCelsius)//Metric option selected
              {
                columnsHeaders[3] = Properties.Resources.TaiDegCHeading;
                columnsHeaders[4] = Properties.Resources.TdewDegCHeading;
                columnsHeaders[5] = Properties.Resources.TsIRDegCHeading;
                columnsHeaders[6] = Properties.Resources.TsDegCHeading;
                columnsHeaders[7] = Properties.Resources.EnthalpykiloJouleskgHeading;
                columnsHeaders[8] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                columnsHeaders[9] = Properties.Resources.VapourPressureKiloPascalsHeading;
                columnsHeaders[10] = Properties.Resources.TdiffDegCHeading;
              } else//ENG option selected
              {
                columnsHeaders[3] = Properties.Resources.TaiDegFHeading;
                columnsHeaders[4] = Properties.Resources.TdewDegFHeading;
                columnsHeaders[5] = Properties.Resources.TsIRDegFHeading;
                columnsHeaders[6] = Properties.Resources.TsDegFHeading;
                columnsHeaders[7] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                columnsHeaders[8] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                columnsHeaders[9] = Properties.Resources.VapourPressureInInchesOfMercury;
                columnsHeaders[10] = Properties.Resources.TdiffDegFHeading;
              }
            if (dataGrid.SelectedCells.Count < 2) // No selection made, select all cells
            {
                dataGrid.SelectAll(); // Graph all cells
            }
            // Test number of every columns selected, once
            for (jj = 0; jj < MaxNumberOfColumns; jj++) {
                countNonEmptyCellsInColumn[jj] = 0;
            }

            cellData = string.Empty;
            InvalidDataRepresentation = Properties.Resources.InvalidDataRepresentation.Trim();
            InvalidRelDataRepresentation = Properties.Resources.InvalidRelDataRepresentation.Trim();

            for (cellsIndex = 0; cellsIndex < dataGrid.SelectedCells.Count; cellsIndex++) {
                if (dataGrid.SelectedCells[cellsIndex].Value != null) {
                    cellData = dataGrid.SelectedCells[cellsIndex].Value.ToString().Trim();
                    if (cellData != "" && cellData != InvalidDataRepresentation && cellData != InvalidRelDataRepresentation) {
                        int selectedCellsIndex = dataGrid.SelectedCells[cellsIndex].ColumnIndex;

                        // Row number, date and column 11 are never counted in this layout and
                        // never become series.
                        if (
                            selectedCellsIndex != 1
                            && selectedCellsIndex != 11
                            && selectedCellsIndex != 0
                            ) {
                            countNonEmptyCellsInColumn[selectedCellsIndex]++;
                        }
                    }
                }
            }



            // Same selection rule as createGraphMMS: a column needs more than one valid selected
            // cell to get a series and an indexConvert slot.
            for (jj = 0; jj < MaxNumberOfColumns; jj++) {
                if (countNonEmptyCellsInColumn[jj] > 1) // Has a value to graph
                {
                    labels.Add(columnsHeaders[jj]);
                    newSelection.Add(jj);
                    indexConvert[jj] = updateIndexConvert++;
                }
            }
            for (jj = 0; jj < MaxNumberOfColumns; jj++) {
                if (countNonEmptyCellsInColumn[jj] > 1) // Has a graphable value
                {
                    sizeSelected++;
                }
            }
            GraphSeries = new System.Windows.Forms.
                DataVisualization.Charting.Series[sizeSelected];


            for (int kk = 0; kk < sizeSelected; kk++) {
                // Set up chart style
                GraphSeries[kk] = new System.Windows.Forms.DataVisualization.Charting.Series();
                GraphSeries[kk].AxisLabel = labels[kk];
                GraphSeries[kk].ChartArea = "Default";
                GraphSeries[kk].Legend = "Default";
                GraphSeries[kk].Name = labels[kk];
            }
            // Fills each series in ascending column order, walking the grid rows in display order,
            // with indexConvert giving the series slot.
            foreach (var isSelectedCol in newSelection) {
                double readValue;
                int indexFromColumn = indexConvert[isSelectedCol];

                if (countNonEmptyCellsInColumn[isSelectedCol] > 1) // Has a graphable value
                {
                    // Loop over each measurement

                    foreach (System.Windows.Forms.DataGridViewRow selectedRow in dataGrid.Rows) {
                        if (selectedRow.Cells[isSelectedCol].Selected == true) // determined to be included into graph values
                        {
                            if (selectedRow.Cells[isSelectedCol].Value != null) {
                                if ((selectedRow.Cells[isSelectedCol].Value.ToString().Trim() != "")
                                    && (selectedRow.Cells[isSelectedCol].Value.ToString().Trim() != Properties.Resources.InvalidDataRepresentation.Trim())
                                    && (selectedRow.Cells[isSelectedCol].Value.ToString().Trim() != Properties.Resources.InvalidRelDataRepresentation.Trim())) {
                                    // Culture-dependent number parse, with values at or below
                                    // InvalidMeasurement replaced by 0 on the next line.
                                    readValue = Double.Parse(selectedRow.Cells[isSelectedCol].Value.ToString(), NumberFormatInfo.CurrentInfo);

                                    if (readValue <= InvalidMeasurement)
                                        readValue = 0;

                                    DateTime TimeRead;

                                    string strTimeRead;
                                    if (Properties.Settings.Default.TemperatureInCelsius) {
                                        // Column 1 must hold the date in the exact unit-dependent
                                        // format, which is then reformatted as the string X value.
                                        TimeRead = DateTime.ParseExact(selectedRow.Cells[1].Value.ToString(), Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric, CultureInfo.CurrentCulture);

                                    } else {
                                        TimeRead = DateTime.ParseExact(selectedRow.Cells[1].Value.ToString(), Properties.Resources.DateTimeCustomFormatWithoutSeconds, CultureInfo.CurrentCulture);
                                    }

                                    if (Properties.Settings.Default.TemperatureInCelsius)//Metric option selected
                                      {
                                        strTimeRead = TimeRead.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                                      } else {
                                        strTimeRead = TimeRead.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                                    }

                                    GraphSeries[indexFromColumn].Points.AddXY(strTimeRead, readValue);
                                } else {
                                    readValue = 0;
                                }
                            }
                        }
                    }
                }
            }
            this.CompanyNameOnGraph.Text = Properties.Settings.Default.CompanyName;

            if (Properties.Settings.Default.IsCompanyLogoDisplay) {
                var logoAddr = Properties.Settings.Default.CompanyLogo;
                // Same logo rule as in createGraphMMS: a non-empty path to an existing file is
                // loaded, otherwise the image is cleared.
                if (!string.IsNullOrEmpty(logoAddr) && File.Exists(logoAddr)) {

                    try {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.UriSource = new Uri(logoAddr);
                        bitmap.EndInit();
                        this.ChartImage.Source = bitmap;
                    } catch (SystemException sErr) {
                        Trace.WriteLine(sErr.Message);
                    }
                } else {
                    this.ChartImage.Source = null;
                }
            } else {
                this.ChartImage.Source = null;
            }

            this.lblDescriptionOnCHart.Content = LocationList.Text;
            if (Properties.Settings.Default.TemperatureInCelsius) {
                this.lblDateOnGraph.Content = System.DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);

            } else {
                this.lblDateOnGraph.Content = System.DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
            }

            int rowI = 0;

            // Styles each series and adds it to MainChart in GraphSeries order; the positional
            // Series[jj] lookups depend on the Clear at the top.
            for (jj = 0; jj < sizeSelected; ++jj) {
                GraphSeries[jj].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                GraphSeries[jj].Color = seriesColors[jj];
                GraphSeries[jj].BorderWidth = 1;
                GraphSeries[jj].ShadowOffset = 1;
                GraphSeries[jj].XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime;

                GraphSeries[jj].EmptyPointStyle.Color = seriesColors[jj];
                GraphSeries[jj].EmptyPointStyle.BorderWidth = 2;
                GraphSeries[jj].EmptyPointStyle.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
                GraphSeries[jj].EmptyPointStyle.MarkerSize = 10;
                GraphSeries[jj].EmptyPointStyle.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Cross;
                GraphSeries[jj].EmptyPointStyle.MarkerBorderColor = System.Drawing.Color.Black;
                GraphSeries[jj].EmptyPointStyle.MarkerColor = seriesColors[jj];
                GraphSeries[jj].EmptyPointStyle.IsVisibleInLegend = true;

                MainChart.Series.Add(GraphSeries[jj]);

                MainChart.Series[jj].MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
                MainChart.Series[jj].MarkerSize = 5;
                MainChart.Series[jj].MarkerColor = seriesColors[jj];
                MainChart.Series[jj].MarkerBorderColor = seriesColors[jj];
                MainChart.Series[jj].MarkerBorderWidth = 1;
                // Only the RH column, at grid index 2 here, goes on the primary axis; all other
                // series use the secondary axis.
                if (graphAxesOptions[newSelection[rowI]] != GraphYAxis.Humiditiy)
                  {
                    //set the axis as the secondary so they appear on the right and don't cover data
                    MainChart.Series[jj].YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
                    MainChart.Series[jj].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                }
                else
                  {
                    //rh uses primary axis on the left
                    MainChart.Series[jj].YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Primary;
                    MainChart.Series[jj].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                }
                MainChart.Series[jj].Legend = "Default";

                rowI++;
            }

            // populate checkboxes on right
            CheckBoxList.Items.Clear();

            // Rebuilds the checkbox list with one checked box per series, in series order, each
            // wired to toggleGraphLines.
            for (ii = 0; ii < newSelection.Count; ii++) {
                var itemCheckBox = new System.Windows.Controls.CheckBox();
                itemCheckBox.Content = labels[ii];
                itemCheckBox.IsChecked = true;
                itemCheckBox.Click += toggleGraphLines;
                itemCheckBox.Margin = new Thickness(0, 4, 0, 0);
                CheckBoxList.Items.Add(itemCheckBox);
            }
        }
    }
}
