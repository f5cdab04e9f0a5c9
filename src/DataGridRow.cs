/*
 * Draws one page of tabular data straight onto a WPF drawing context: a row of column headers, a
 * thick horizontal rule, then a fixed number of data rows from a string grid. OnRender picks a
 * 14-column or 12-column layout from App.deviceNo, App.fromCsvFile and App.CsvFileType. Before
 * drawing, it rewrites some header labels to match the temperature unit setting. RowsPerPage uses
 * the same header and line heights as OnRender, so the row count given to the constructor can be
 * chosen to fit a given height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Size = System.Windows.Size;
using Point = System.Windows.Point;

namespace NorlaDor
{
   
    /// <summary>
    /// Holds the page slice and draws it itself in OnRender rather than through child elements.
    /// </summary>
    class DataGridRow : UserControl
    {
        /// <summary>
        /// Index into data of the first row this page draws. Together with rows it must stay within
        /// data.Length.
        /// </summary>
        private int currentRow;
        /// <summary>
        /// Layout constants in device-independent units, shared by RowsPerPage and OnRender.
        /// headerHeight 45 equals the 35 units of header band plus the 10 units below the rule that
        /// OnRender leaves before the first data row.
        /// </summary>
        const int pageMargin = 0;
        const int headerHeight = 45;
        const int lineHeight = 20;
        private int rows;
        /// <summary>
        /// Cell text by row. Each drawn row needs at least 14 cells in the 14-column layouts and 12
        /// in the 12-column ones. No cell may be null, because MakeText calls ToString on it.
        /// </summary>
        private string[][] data;

        /// <summary>
        /// Split once per instance, so the header rewrites in OnRender change only this instance's
        /// array. It needs at least 14 entries.
        /// </summary>
        private string[] columnNames = QuamerixData.ColumnsHeaders.Split(',');
        /// <summary>
        /// Header set for the 12-column layouts; it needs at least 12 entries.
        /// </summary>
        private string[] columnNamesH = QuamerixDataH.ColumnsHeadersH.Split(',');
        /// <summary>
        /// Column widths in device-independent units. Each column moves X on by its width plus a
        /// 10-unit gap, so column 0 starts at 0, column 1 at 44 and column 2 at 154. The 12-column
        /// layouts use only the first 12 entries.
        /// </summary>
        private double[] headerWidth = new double[] { 34, 100, 34, 43, 31, 37, 45, 45, 31, 40, 48, 49, 37, 67 };
        internal DataGridRow( int currentRow, int rows, string[][] data)
        {
            // Only stores the page slice; nothing is drawn until WPF calls OnRender.
            this.currentRow = currentRow;
            this.data = data;
            this.rows = rows;
            // Ten units of margin on each side; drawing coordinates start at X = 0 inside it.
            this.Margin = new System.Windows.Thickness(10, 0, 10, 0);
        }

        /// <summary>
        /// Every header and cell uses the same 8-unit black Tahoma text laid out left to right in
        /// the current culture.
        /// </summary>
        private static System.Windows.Media.FormattedText MakeText(string text)
        {
            return new System.Windows.Media.FormattedText(text.ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface("Tahoma"), 8, System.Windows.Media.Brushes.Black);
        }



        /// <summary>
        /// Number of whole data rows that fit below the header. For height 1000 it is (1000 - 0 -
        /// 45) / 20 = 47.75, floored to 47. A height under 45 gives a negative count, for example
        /// 30 gives -1.
        /// </summary>
        internal static int RowsPerPage( double height)
        {
            return (int)Math.Floor((height - pageMargin * 2 - headerHeight) / lineHeight);
        }

        /// <summary>
        /// Chooses a layout from the device number and the CSV source, then draws headers, a 2-unit
        /// black rule and the data rows. Devices 8800 and 9800 share one block and 7750 has its
        /// own. Any other device draws only for the two known CSV types.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            // Plain string comparison on the device number; 8800 and 9800 get identical output.
            if (App.deviceNo == "8800" || App.deviceNo == "9800")
            {
                // MMS2 CSV data uses the 14-column header set. 13 + 1 is the column count, so each
                // data row needs 14 cells.
                if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile")
                {
                    System.Windows.Point pt = new System.Windows.Point(0, 0);
                    pt.X = 0;
                    // Header pass: every header sits at Y = 0, and X steps across using
                    // headerWidth.
                    for (int i = 0; i < 13 + 1; ++i)
                    {
                        // The setting is read during each draw, so changing the unit relabels
                        // columns 9, 10 and 11 on the next render. Headers other than 0, 9, 10 and
                        // 11 keep the text split from the header string.
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                // Column 0 gets the same text in both unit branches. The embedded
                                // newlines make headers span several lines inside the 35-unit band
                                // above the rule.
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        // Text is placed with its top-left corner at pt.
                        dc.DrawText(MakeText(columnNames[i]), pt);
                        // Moves to the next column start: the previous X plus that column's width
                        // plus a 10-unit gap.
                        pt.X += headerWidth[i] + 10;
                        
                    }
                    // Back to the left edge. The rule sits 35 units below the header top and data
                    // starts 10 units below it, 45 in all, which is the headerHeight that
                    // RowsPerPage subtracts.
                    pt.X = 0;
                    pt.Y += 35;
                    // The rule's length comes from the control's Width property, not from its
                    // rendered width.
                    dc.DrawRectangle(Brushes.Black, null, new Rect(pt, new Size(this.Width, 2)));
                    pt.Y += 10;

                    // Draws rows currentRow through currentRow + rows - 1. Row k of the page sits
                    // at Y = 45 + 20k, so k = 2 is drawn at Y = 85.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 13 + 1; ++i)
                        {
                            // Throws IndexOutOfRangeException if the page runs past the end of
                            // data or a row has fewer than 14 cells.
                            dc.DrawText(MakeText(data[row][i]), pt);
                            pt.X += headerWidth[i] + 10;
                        }
                        pt.Y += lineHeight;
                        // X goes back to the left edge so the next row starts again at column 0.
                        pt.X = 0;
                    }

                }
                else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                {
                    System.Windows.Point p1 = new System.Windows.Point(0, 0);
                    p1.X = 0;
                    for (int i = 0; i < 11 + 1; ++i)
                    {
                        // Same unit-dependent relabelling, shifted two columns left to match the
                        // 12-column layout.
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        dc.DrawText(MakeText(columnNamesH[i]), p1);
                        p1.X += headerWidth[i] + 10;
                    }
                    // Same 35 plus 10 header spacing as the 14-column layout, so RowsPerPage holds
                    // for both.
                    p1.X = 0;
                    p1.Y += 35;
                    dc.DrawRectangle(Brushes.Black, null, new Rect(p1, new Size(this.Width, 2)));
                    p1.Y += 10;

                    // Same row loop over 12 cells, so H2 rows need only 12 entries. Cells past
                    // index 11 are not drawn.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 11 + 1; ++i)
                        {
                            dc.DrawText(MakeText(data[row][i]), p1);
                            p1.X += headerWidth[i] + 10;

                        }
                        p1.Y += lineHeight;
                        p1.X = 0;
                    }
                }
                else
                {
                    System.Windows.Point ph = new System.Windows.Point(0, 0);
                    ph.X = 0;
                    for (int i = 0; i < 13 + 1; ++i)
                    {
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        dc.DrawText(MakeText(columnNames[i]), ph);
                        ph.X += headerWidth[i] + 10;
                    }
                    ph.X = 0;
                    ph.Y += 35;
                    dc.DrawRectangle(Brushes.Black, null, new Rect(ph, new Size(this.Width, 2)));
                    ph.Y += 10;

                    // Fallback rows need 14 cells, the same as MMS2 rows.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 13 + 1; ++i)
                        {
                            dc.DrawText(MakeText(data[row][i]), ph);
                            ph.X += headerWidth[i] + 10;
                        }
                        ph.Y += lineHeight;
                        ph.X = 0;
                    }
                }

            }
            else if (App.deviceNo == "7750")
            {
                if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile")
                {
                    System.Windows.Point pt = new System.Windows.Point(0, 0);
                    pt.X = 0;
                    for (int i = 0; i < 13 + 1; ++i)
                    {
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        dc.DrawText(MakeText(columnNames[i]), pt);
                        pt.X += headerWidth[i] + 10;
                    }
                    pt.X = 0;
                    pt.Y += 35;
                    dc.DrawRectangle(Brushes.Black, null, new Rect(pt, new Size(this.Width, 2)));
                    pt.Y += 10;

                    // Rows from currentRow on, 14 cells each, at the same positions as the 8800
                    // and 9800 MMS2 layout.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 13 + 1; ++i)
                        {
                            dc.DrawText(MakeText(data[row][i]), pt);
                            pt.X += headerWidth[i] + 10;
                        }
                        pt.Y += lineHeight;
                        pt.X = 0;
                    }

                }
                else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                {
                    System.Windows.Point p1 = new System.Windows.Point(0, 0);
                    p1.X = 0;
                    for (int i = 0; i < 11 + 1; ++i)
                    {
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        dc.DrawText(MakeText(columnNamesH[i]), p1);
                        p1.X += headerWidth[i] + 10;
                    }
                    p1.X = 0;
                    p1.Y += 35;
                    dc.DrawRectangle(Brushes.Black, null, new Rect(p1, new Size(this.Width, 2)));
                    p1.Y += 10;

                    // 12 cells per row at the same positions as the H2 layouts of the other
                    // devices.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 11 + 1; ++i)
                        {
                            dc.DrawText(MakeText(data[row][i]), p1);
                            p1.X += headerWidth[i] + 10;

                        }
                        p1.Y += lineHeight;
                        p1.X = 0;
                    }
                }
                else
                {
                    System.Windows.Point ph = new System.Windows.Point(0, 0);
                    ph.X = 0;
                    for (int i = 0; i < 11 + 1; ++i)
                    {
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        dc.DrawText(MakeText(columnNamesH[i]), ph);
                        ph.X += headerWidth[i] + 10;
                    }
                    ph.X = 0;
                    ph.Y += 35;
                    dc.DrawRectangle(Brushes.Black, null, new Rect(ph, new Size(this.Width, 2)));
                    ph.Y += 10;

                    // Fallback rows: each needs 12 cells, drawn 20 units apart from Y = 45 down.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 11 + 1; ++i)
                        {
                            dc.DrawText(MakeText(data[row][i]), ph);
                            ph.X += headerWidth[i] + 10;
                        }
                        ph.Y += lineHeight;
                        ph.X = 0;
                    }
                }
            }
            else
            {
                if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile")
                {
                    System.Windows.Point pt = new System.Windows.Point(0, 0);
                    pt.X = 0;
                    for (int i = 0; i < 13 + 1; ++i)
                    {
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNames[i] = "Job\nNumber"; break; }
                                case 9: { columnNames[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 10: { columnNames[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 11: { columnNames[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        dc.DrawText(MakeText(columnNames[i]), pt);
                        pt.X += headerWidth[i] + 10;

                    }
                    pt.X = 0;
                    pt.Y += 35;
                    dc.DrawRectangle(Brushes.Black, null, new Rect(pt, new Size(this.Width, 2)));
                    pt.Y += 10;

                    // Same 14-cell row loop as the matching layouts above, from currentRow for
                    // rows rows.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 13 + 1; ++i)
                        {
                            dc.DrawText(MakeText(data[row][i]), pt);
                            pt.X += headerWidth[i] + 10;
                        }
                        pt.Y += lineHeight;
                        pt.X = 0;
                    }

                }
                else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                {
                    System.Windows.Point p1 = new System.Windows.Point(0, 0);
                    p1.X = 0;
                    for (int i = 0; i < 11 + 1; ++i)
                    {
                        if (NorlaDor.Properties.Settings.Default.TemperatureInCelsius)
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(kJ/kg)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(g/kg)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(kPa)"; break; }
                            }
                        }
                        else
                        {
                            switch (i)
                            {
                                case 0: { columnNamesH[i] = "Job\nNumber"; break; }
                                case 7: { columnNamesH[i] = "Enthalpy\n(Btu/lb)"; break; }
                                case 8: { columnNamesH[i] = "Specific\nHumidity\n(GPP)"; break; }
                                case 9: { columnNamesH[i] = "Vapour\nPressure\n(inHg)"; break; }
                            }
                        }
                        dc.DrawText(MakeText(columnNamesH[i]), p1);
                        p1.X += headerWidth[i] + 10;

                    }
                    p1.X = 0;
                    p1.Y += 35;
                    dc.DrawRectangle(Brushes.Black, null, new Rect(p1, new Size(this.Width, 2)));
                    p1.Y += 10;

                    // Each row moves down 20 units, and X resets to 0 after the row's 12 cells.
                    for (int row = currentRow; row < currentRow + rows; ++row)
                    {
                        for (int i = 0; i < 11 + 1; ++i)
                        {
                            dc.DrawText(MakeText(data[row][i]), p1);
                            p1.X += headerWidth[i] + 10;

                        }
                        p1.Y += lineHeight;
                        p1.X = 0;
                    }
                }
            }
    }
    }

    
}
