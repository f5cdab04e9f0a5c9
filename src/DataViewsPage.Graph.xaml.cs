/*
 * Builds the graph tab's chart from the cells selected in dataGrid, using one of two column
 * layouts chosen by App.deviceNo: "7750" uses QuamerixDataH, while "8800" or "9800" uses
 * QuamerixData. Valid selected cells are counted per column, and each column with more than one
 * valid value becomes a Series of (time from column 1, parsed value) points, added in row order.
 * The series are styled, added to MainChart in the same order as GraphSeries, and routed to the
 * primary Y axis for humidity or the secondary axis otherwise. CheckBoxList gets one checkbox per
 * series in that order, and toggleGraphLines depends on that match to switch series on and off by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Media.Imaging;



namespace NorlaDor
{
    internal partial class DataViewsPage : Page
    {
        /// <summary>
        /// Y-axis group for each grid column, looked up by column index through the yAxis arrays in
        /// createGraph. Only Humiditiy changes the outcome: those series go to the primary axis,
        /// while Temperature and None both end up on the secondary axis.
        /// </summary>
        private enum GraphYAxis
        {
            None = 0,
            Humiditiy = 1,
            Temperature = 2
        }


        /// <summary>
        /// Rebuilds columnsHeaders, GraphSeries, MainChart.Series and CheckBoxList on every call,
        /// then refreshes the company name, logo, description and date labels. If App.deviceNo
        /// matches neither branch, no series are built, numGraphLines stays 0 and only the labels
        /// and the emptied checkbox list change.
        /// </summary>
        internal void createGraph()
        {
            // Parsed values at or below this threshold are plotted as 0.0 instead of their raw
            // value.
            const double InvalidMeasurement = (int)ERROR_VALUES.CALC_ERR_CHK;
            string xseries;
            List<string> headers = new List<string>();
            List<int> indices = new List<int>();

            // Indexed by grid column for the QuamerixDataH layout: column 2 is humidity, columns 3
            // to 11 use the temperature group, and columns 0, 1 and 12 are None. The "8800"/"9800"
            // branch replaces this with a 14-entry array.
            GraphYAxis[] yAxis = new[] { GraphYAxis.None, GraphYAxis.None, GraphYAxis.Humiditiy, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.None };
            // Counts the columns that qualify for a series; it equals headers.Count once a branch
            // has run.
            int numGraphLines = 0;
            if (App.deviceNo == "7750")
            {
                // cols counts valid selected cells per grid column, and sIndices maps a grid
                // column to its series slot. For example, if only columns 2 and 5 qualify,
                // sIndices[2] is 0 and sIndices[5] is 1.
                int[] cols = new int[QuamerixDataH.NumberOfColumns];
                int[] sIndices = new int[QuamerixDataH.NumberOfColumns];
                int si = 0;
                // The header array is replaced on each call. Column 2 becomes "%RH", and columns 3
                // to 10 get unit-specific headings from resources according to the Celsius
                // setting.
                columnsHeaders = QuamerixDataH.ColumnsHeadersH.Split(',');
                columnsHeaders[2] = "%RH";
                // Clearing here keeps MainChart.Series index i aligned with GraphSeries[i] when
                // the series are added later.
                MainChart.Series.Clear();
                InitChartCOnfiguration();

                if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                {
                    columnsHeaders[3] = NorlaDor.Properties.Resources.TaiDegCHeading;
                    columnsHeaders[4] = NorlaDor.Properties.Resources.TdewDegCHeading;
                    columnsHeaders[5] = NorlaDor.Properties.Resources.TsIRDegCHeading;
                    columnsHeaders[6] = NorlaDor.Properties.Resources.TsDegCHeading;
                    columnsHeaders[7] = NorlaDor.Properties.Resources.EnthalpykiloJouleskgHeading;
                    columnsHeaders[8] = NorlaDor.Properties.Resources.ABSHumidityGramsPerkgHeading;
                    columnsHeaders[9] = NorlaDor.Properties.Resources.VapourPressureKiloPascalsHeading;
                    columnsHeaders[10] = NorlaDor.Properties.Resources.TdiffDegCHeading;


                }
                else
                {
                    columnsHeaders[3] = NorlaDor.Properties.Resources.TaiDegFHeading;
                    columnsHeaders[4] = NorlaDor.Properties.Resources.TdewDegFHeading;
                    columnsHeaders[5] = NorlaDor.Properties.Resources.TsIRDegFHeading;
                    columnsHeaders[6] = NorlaDor.Properties.Resources.TsDegFHeading;
                    columnsHeaders[7] = NorlaDor.Properties.Resources.EnthalpyBtuPerPoundHeading;
                    columnsHeaders[8] = NorlaDor.Properties.Resources.ABSHumidityGramsPerPoundHeading;
                    columnsHeaders[9] = NorlaDor.Properties.Resources.VapourPressureInInchesOfMercury;
                    columnsHeaders[10] = NorlaDor.Properties.Resources.TdiffDegFHeading;

                }



                // With fewer than two selected cells, the whole grid is selected. Otherwise no
                // column could reach the two values needed for a series.
                if (dataGrid.SelectedCells.Count < 2)
                {
                    dataGrid.SelectAll();
                }
                for (int j = 0; j < cols.Length; j++)
                {
                    cols[j] = 0;
                }

                string tempString = string.Empty;
                // Cells whose trimmed text is empty or equals either invalid-data marker are left
                // out of both the count and the plot.
                string invalidRep = NorlaDor.Properties.Resources.InvalidDataRepresentation.Trim();
                string relDataRep = NorlaDor.Properties.Resources.InvalidRelDataRepresentation.Trim();
                //get no of sample in each column
                int i;
                // Counts valid cells per column. Every selected cell's ColumnIndex must be below
                // QuamerixDataH.NumberOfColumns, because cols is sized by it.
                for (i = 0; i < dataGrid.SelectedCells.Count; i++)
                {
                    if (dataGrid.SelectedCells[i].Value != null)
                    {
                        tempString = dataGrid.SelectedCells[i].Value.ToString().Trim();

                        //valid data
                        if ((tempString != "") && (tempString != invalidRep) && (tempString != relDataRep))
                        {
                            int cindex = dataGrid.SelectedCells[i].ColumnIndex;
                            //this is not a date and time
                            if ((cindex != 1) && (cindex != 11) && (cindex != 0))
                                cols[cindex]++;
                        }
                    }
                }

                // A column needs at least two valid values. Qualifying columns get consecutive
                // slots from left to right, and headers and indices are appended in the same
                // order, so headers[k] and indices[k] both describe GraphSeries[k].
                for (i = 0; i < QuamerixDataH.NumberOfColumns; i++)
                {
                    if (cols[i] > 1)
                    {
                        headers.Add(columnsHeaders[i]);
                        indices.Add(i);
                        sIndices[i] = si++;
                    }
                }

                for (i = 0; i < QuamerixDataH.NumberOfColumns; i++)
                {
                    if (cols[i] > 1)
                    {
                        numGraphLines++;
                    }
                }
                GraphSeries = new Series[numGraphLines];

                // Each series is named after its header. The "Default" chart area and legend names
                // must exist on MainChart.
                for (i = 0; i < numGraphLines; i++)
                {
                    GraphSeries[i] = new Series();
                    GraphSeries[i].AxisLabel = headers[i];
                    GraphSeries[i].ChartArea = "Default";
                    GraphSeries[i].Legend = "Default";
                    GraphSeries[i].Name = headers[i];
                }

                for (int c = 0; c < QuamerixDataH.NumberOfColumns; c++)
                {
                    double dblValue;
                    // sIndices[c] is only set for qualifying columns; for the others it stays 0
                    // and is not read, because of the check that follows.
                    int cIndex = sIndices[c];
                    if (cols[c] > 1)
                    {
                        // Walks the rows in grid order and re-checks each cell's selection, so
                        // points are added in row order rather than in SelectedCells order.
                        for (int r = 0; r < dataGrid.Rows.Count; r++)
                        {
                            if (dataGrid.Rows[r].Cells[c].Selected)
                            {
                                object value = dataGrid.Rows[r].Cells[c].Value;
                                if (value != null)
                                {
                                    if ((value.ToString().Trim() != "") && (value.ToString().Trim() != NorlaDor.Properties.Resources.InvalidDataRepresentation.Trim()) && (value.ToString().Trim() != NorlaDor.Properties.Resources.InvalidRelDataRepresentation.Trim()))
                                    {
                                        // Parses with the current culture. A non-numeric text that
                                        // passes the marker checks throws FormatException out of
                                        // createGraph.
                                        dblValue = Double.Parse(value.ToString(), NumberFormatInfo.CurrentInfo);
                                        if (dblValue <= InvalidMeasurement)
                                            dblValue = 0.0;

                                        DateTime dt;
                                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                                        {
                                            // The time in column 1 must match the format chosen by
                                            // the Celsius setting; otherwise ParseExact throws.
                                            dt = DateTime.ParseExact(dataGrid.Rows[r].Cells[1].Value.ToString(), NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric,
                                                    CultureInfo.CurrentCulture);
                                        }
                                        else
                                        {
                                            dt = DateTime.ParseExact(dataGrid.Rows[r].Cells[1].Value.ToString(), NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds,
                                                    CultureInfo.CurrentCulture);
                                        }

                                        // The parsed time is formatted back with the same pattern,
                                        // and that string becomes the point's x value.
                                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                                        {
                                            xseries = dt.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                                        }
                                        else
                                        {
                                            xseries = dt.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                                        }




                                        // cIndex selects the series slot of grid column c. For
                                        // example, with qualifying columns 2 and 5, values from
                                        // column 5 go to GraphSeries[1].
                                        GraphSeries[cIndex].Points.AddXY(xseries, dblValue);
                                    }
                                    else
                                    {
                                        dblValue = 0.0;
                                    }
                                }
                            }
                        }


                    }
                }
            }
            // A separate if rather than else-if, but App.deviceNo can equal only one of these
            // strings, so at most one branch runs per call.
            if (App.deviceNo == "8800" || App.deviceNo == "9800")
            {
                int[] cols = new int[QuamerixData.NumberOfColumns];
                int[] sIndices = new int[QuamerixData.NumberOfColumns];
                int si = 0;
                columnsHeaders = QuamerixData.ColumnsHeaders.Split(',');
                // Layout for QuamerixData: columns 2 and 3 use the temperature group, column 4 is
                // humidity, columns 5 to 12 use the temperature group, and columns 0, 1 and 13 are
                // None.
                yAxis = new[] { GraphYAxis.None, GraphYAxis.None, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Humiditiy, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.Temperature, GraphYAxis.None };
                // Column 4 is renamed "%RH", and columns 5 to 12 take the unit-specific headings.
                columnsHeaders[4] = "%RH";
                MainChart.Series.Clear();
                InitChartCOnfiguration();

                if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                {
                    columnsHeaders[5] = NorlaDor.Properties.Resources.TaiDegCHeading;
                    columnsHeaders[6] = NorlaDor.Properties.Resources.TdewDegCHeading;
                    columnsHeaders[7] = NorlaDor.Properties.Resources.TsIRDegCHeading;
                    columnsHeaders[8] = NorlaDor.Properties.Resources.TsDegCHeading;
                    columnsHeaders[9] = NorlaDor.Properties.Resources.EnthalpykiloJouleskgHeading;
                    columnsHeaders[10] = NorlaDor.Properties.Resources.ABSHumidityGramsPerkgHeading;
                    columnsHeaders[11] = NorlaDor.Properties.Resources.VapourPressureKiloPascalsHeading;
                    columnsHeaders[12] = NorlaDor.Properties.Resources.TdiffDegCHeading;


                }
                else
                {
                    columnsHeaders[5] = NorlaDor.Properties.Resources.TaiDegFHeading;
                    columnsHeaders[6] = NorlaDor.Properties.Resources.TdewDegFHeading;
                    columnsHeaders[7] = NorlaDor.Properties.Resources.TsIRDegFHeading;
                    columnsHeaders[8] = NorlaDor.Properties.Resources.TsDegFHeading;
                    columnsHeaders[9] = NorlaDor.Properties.Resources.EnthalpyBtuPerPoundHeading;
                    columnsHeaders[10] = NorlaDor.Properties.Resources.ABSHumidityGramsPerPoundHeading;
                    columnsHeaders[11] = NorlaDor.Properties.Resources.VapourPressureInInchesOfMercury;
                    columnsHeaders[12] = NorlaDor.Properties.Resources.TdiffDegFHeading;

                }



                if (dataGrid.SelectedCells.Count < 2)
                {
                    dataGrid.SelectAll();
                }
                for (int j = 0; j < cols.Length; j++)
                {
                    cols[j] = 0;
                }

                string tempString = string.Empty;
                string invalidRep = NorlaDor.Properties.Resources.InvalidDataRepresentation.Trim();
                string relDataRep = NorlaDor.Properties.Resources.InvalidRelDataRepresentation.Trim();
                //get no of sample in each column
                int i;
                // Same counting as the branch above, but over QuamerixData.NumberOfColumns
                // columns.
                for (i = 0; i < dataGrid.SelectedCells.Count; i++)
                {
                    if (dataGrid.SelectedCells[i].Value != null)
                    {
                        tempString = dataGrid.SelectedCells[i].Value.ToString().Trim();

                        //valid data
                        if ((tempString != "") && (tempString != invalidRep) && (tempString != relDataRep))
                        {
                            int cindex = dataGrid.SelectedCells[i].ColumnIndex;
                            //this is not a date and time
                            if ((cindex != 1) && (cindex != 13) && (cindex != 0))
                                cols[cindex]++;
                        }
                    }
                }

                // Same slot assignment as above: headers, indices and sIndices stay in
                // left-to-right column order.
                for (i = 0; i < QuamerixData.NumberOfColumns; i++)
                {
                    if (cols[i] > 1)
                    {
                        headers.Add(columnsHeaders[i]);
                        indices.Add(i);
                        sIndices[i] = si++;
                    }
                }

                for (i = 0; i < QuamerixData.NumberOfColumns; i++)
                {
                    if (cols[i] > 1)
                    {
                        numGraphLines++;
                    }
                }
                GraphSeries = new Series[numGraphLines];
                for (i = 0; i < numGraphLines; i++)
                {
                    GraphSeries[i] = new Series();
                    GraphSeries[i].AxisLabel = headers[i];
                    GraphSeries[i].ChartArea = "Default";
                    GraphSeries[i].Legend = "Default";
                    GraphSeries[i].Name = headers[i];
                }

                // Same per-column plotting as the branch above, writing to
                // GraphSeries[sIndices[c]].
                for (int c = 0; c < QuamerixData.NumberOfColumns; c++)
                {
                    double dblValue;
                    int cIndex = sIndices[c];
                    if (cols[c] > 1)
                    {
                        for (int r = 0; r < dataGrid.Rows.Count; r++)
                        {
                            if (dataGrid.Rows[r].Cells[c].Selected)
                            {
                                object value = dataGrid.Rows[r].Cells[c].Value;
                                if (value != null)
                                {
                                    if ((value.ToString().Trim() != "") && (value.ToString().Trim() != NorlaDor.Properties.Resources.InvalidDataRepresentation.Trim()) && (value.ToString().Trim() != NorlaDor.Properties.Resources.InvalidRelDataRepresentation.Trim()))
                                    {
                                        dblValue = Double.Parse(value.ToString(), NumberFormatInfo.CurrentInfo);
                                        if (dblValue <= InvalidMeasurement)
                                            dblValue = 0.0;

                                        DateTime dt;
                                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                                        {
                                            dt = DateTime.ParseExact(dataGrid.Rows[r].Cells[1].Value.ToString(), NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric,
                                                    CultureInfo.CurrentCulture);
                                        }
                                        else
                                        {
                                            dt = DateTime.ParseExact(dataGrid.Rows[r].Cells[1].Value.ToString(), NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds,
                                                    CultureInfo.CurrentCulture);
                                        }

                                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                                        {
                                            xseries = dt.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                                        }
                                        else
                                        {
                                            xseries = dt.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                                        }



                                        GraphSeries[cIndex].Points.AddXY(xseries, dblValue);
                                    }
                                    else
                                    {
                                        dblValue = 0.0;
                                    }
                                }
                            }
                        }


                    }
                }
            }


            // The logo is shown only when the display setting is on, the path is non-empty and the
            // file exists; in every other case the image is cleared.
            CompanyNameOnGraph.Text = NorlaDor.Properties.Settings.Default.CompanyName;
            if (NorlaDor.Properties.Settings.Default.IsCompanyLogoDisplay)
            {

                string imgPath = NorlaDor.Properties.Settings.Default.CompanyLogo;
                if (!String.IsNullOrEmpty(imgPath))
                {
                    if (System.IO.File.Exists(imgPath))
                    {
                        try
                        {
                            BitmapImage bi = new BitmapImage();
                            bi.BeginInit();
                            // OnLoad reads the whole image during EndInit, so the file is not held
                            // open afterwards.
                            bi.CacheOption = BitmapCacheOption.OnLoad;
                            // new Uri needs an absolute path. A relative one throws
                            // UriFormatException, which is a SystemException and is caught below.
                            bi.UriSource = new Uri(imgPath);
                            bi.EndInit();
                            ChartImage.Source = bi;
                        }
                        catch (SystemException ex)
                        {
                            // On failure, ChartImage keeps whatever source it had before.
                            Trace.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        ChartImage.Source = null;
                    }
                }
                else
                {
                    ChartImage.Source = null;
                }
            }

            else
            {
                ChartImage.Source = null;
            }



            // The location text typed on the page becomes the chart description.
            lblDescriptionOnCHart.Content = LocationList.Text;

            if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
            {
                // The printed date is the current time, not the time of the data, formatted with
                // the pattern chosen by the Celsius setting.
                lblDateOnGraph.Content = DateTime.Now.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
            }
            else
            {
                lblDateOnGraph.Content = DateTime.Now.ToString(NorlaDor.Properties.Resources.DateTimeCustomFormatWithoutSeconds);
            }


            int headerIndex = 0;

            // Styles each series and adds it to MainChart. seriesColors must have at least
            // numGraphLines entries.
            for (int i = 0; i < numGraphLines; i++)
            {
                GraphSeries[i].ChartType = SeriesChartType.Line;

                GraphSeries[i].Color = seriesColors[i];
                GraphSeries[i].BorderWidth = 1;
                GraphSeries[i].ShadowOffset = 1;
                GraphSeries[i].XValueType = ChartValueType.DateTime;

                // Empty points are drawn dashed with a cross marker in the series colour.
                GraphSeries[i].EmptyPointStyle.Color = seriesColors[i];
                GraphSeries[i].EmptyPointStyle.BorderWidth = 2;
                GraphSeries[i].EmptyPointStyle.BorderDashStyle = ChartDashStyle.Dash;
                GraphSeries[i].EmptyPointStyle.MarkerSize = 10;
                GraphSeries[i].EmptyPointStyle.MarkerStyle = MarkerStyle.Cross;
                GraphSeries[i].EmptyPointStyle.MarkerBorderColor = System.Drawing.Color.Black;
                GraphSeries[i].EmptyPointStyle.MarkerColor = seriesColors[i];
                GraphSeries[i].EmptyPointStyle.IsVisibleInLegend = true;

                // Added in slot order, and the collection was cleared earlier, so
                // MainChart.Series[i] is GraphSeries[i].
                MainChart.Series.Add(GraphSeries[i]);

                MainChart.Series[i].MarkerStyle = MarkerStyle.Circle;
                MainChart.Series[i].MarkerSize = 5;
                MainChart.Series[i].MarkerColor = seriesColors[i];
                MainChart.Series[i].MarkerBorderColor = seriesColors[i];
                MainChart.Series[i].MarkerBorderWidth = 1;

                // headerIndex always equals i here, and indices maps the series back to its grid
                // column to look up its axis. For example, in the "7750" layout, if only columns 2
                // and 3 qualify, series 0 (column 2) goes to the primary axis and series 1 (column
                // 3) to the secondary axis.
                if (yAxis[indices[headerIndex]] != GraphYAxis.Humiditiy) // Temperature.
                {
                    MainChart.Series[i].YAxisType = AxisType.Secondary;
                    MainChart.Series[i].ChartType = SeriesChartType.Line;
                }
                else // Humidity.
                {
                    MainChart.Series[i].YAxisType = AxisType.Primary;
                    MainChart.Series[i].ChartType = SeriesChartType.Line;
                }
                MainChart.Series[i].Legend = "Default";

                headerIndex++;
            }


            // One checked box per series, built in headers order, so item i controls
            // MainChart.Series[i].
            CheckBoxList.Items.Clear();
            for (int i = 0; i < headers.Count; i++)
            {
                CheckBox headerCheckBox = new CheckBox();
                headerCheckBox.Content = headers[i];
                headerCheckBox.IsChecked = true;
                headerCheckBox.Click += new RoutedEventHandler(toggleGraphLines);
                headerCheckBox.Margin = new Thickness(0.0, 4.0, 0.0, 0.0);
                CheckBoxList.Items.Add(headerCheckBox);
            }
        }

        /// <summary>
        /// Finds the checkbox whose Content equals the clicked one's and enables or disables the
        /// series at the same position. This works because the checkboxes and the series were both
        /// created from headers in the same order.
        /// </summary>
        private void toggleGraphLines(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < CheckBoxList.Items.Count; i++)
            {
                CheckBox headerCheckBox = (CheckBox)CheckBoxList.Items[i];
                if (headerCheckBox.Content == ((CheckBox)sender).Content)
                {
                    // For a two-state checkbox, IsChecked is never null, so .Value does not throw.
                    if (headerCheckBox.IsChecked.Value == true)
                    {
                        (MainChart.Series[i]).Enabled = true;
                    }
                    else
                    {
                        (MainChart.Series[i]).Enabled = false;
                    }
                }
            }
        }

    }
}
