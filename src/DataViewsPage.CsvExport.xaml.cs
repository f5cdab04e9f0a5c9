/*
 * Builds a CSV export of the page's recorded readings and writes it to a file the user picks in a
 * save dialog. exportToCsv picks one of eight export blocks using App.deviceNo and, for imported
 * CSV data, App.CsvFileType. Each block uses one of two pairings: QuamerixDataCollection with the
 * QuamerixData.ColumnsHeaders template, or QuamerixDataCollectionH with
 * QuamerixDataH.ColumnsHeadersH. Every block builds the whole text in memory first: a job
 * description line, then a header row relabelled from resources for the Celsius or Fahrenheit
 * setting, then one en-US formatted row per reading. Only after that does it open the chosen file.
 * Each block that runs reads the page member jobDescription and calls objevent.Set() in a finally,
 * whether the user saved, cancelled or hit an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.IO.Ports;
using NorlaDor.Properties;
using System.Globalization;
using System.Text;
using System.IO;
using NorlaDor;
using Microsoft.Win32;

namespace NorlaDor
{
    internal partial class DataViewsPage : Page
    { 
        /// <summary>
        /// Exports the readings shown on this page to a CSV file. The device number picks a group,
        /// and the imported file type picks a block within that group. All eight blocks run the
        /// same steps in the same order: dialog, header slots, header line, rows, file write,
        /// signal. They differ only in five things: the collection and template they read, which
        /// header indexes they overwrite, how far the header loop runs, and which cells each row
        /// holds.
        /// </summary>
        private void exportToCsv(object state) 
        {
            // "8800" and "9800" share one set of layouts. The comparison is an exact,
            // case-sensitive string match, so any other text falls through to the 7750 test or to
            // the last group.
            if (App.deviceNo == "8800" || App.deviceNo == "9800")
            {
                // This block runs only when the data came from a CSV import and App.CsvFileType is
                // exactly "MMS2CsvFile". When fromCsvFile is false the string is never compared,
                // and control passes to the last else of this group.
                if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile")
                {
                    // Everything from creating the dialog to closing the stream sits inside this
                    // try. A failure anywhere, such as a header template too short for the indexes
                    // below or a failing property read, ends in the message box and still reaches
                    // the finally.
                    try
                    {
                        // A fixed culture makes every value use a period as the decimal separator,
                        // whatever the user's regional settings. Under a culture that uses a comma
                        // for decimals, a reading of 21.5 would print as "21,5", split into two
                        // CSV cells and shift every later column one place right.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        // The dialog only collects a path. No file is created or changed until
                        // OpenFile is called, after the full text is built.
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        // DefaultExt adds the extension when the user types a bare name, so
                        // "job12" is saved as "job12.csv".
                        exportToCSV.DefaultExt = App.CSVFile;                   
                        // The filter string holds two pairs of display text and pattern, separated
                        // by bars: csv files first, then all files.
                        exportToCSV.Filter = App.CSVFormat;
                        // FilterIndex counts from 1, so 1 preselects the csv pair rather than "All
                        // files".
                        exportToCSV.FilterIndex = 1;

                        // ShowDialog returns a nullable bool. Cancel or closing the window gives
                        // false, so no copy, build or write happens, but the finally below still
                        // calls objevent.Set().
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixData.ColumnsHeaders.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixData[] itemsDataCollection = new List<QuamerixData>(QuamerixDataCollection).ToArray();
                            // The capacity is only a starting guess of 14 cells of about 5
                            // characters per row; 100 readings reserve 7000 characters. The
                            // builder grows past it when needed, and an empty collection starts at
                            // zero without error, producing just the description and header lines.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 14 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the description line before the header row. AppendLine adds
                            // Environment.NewLine, which is CRLF on Windows. A null jobDescription
                            // appends nothing, so the second cell of that line stays empty.
                            sb.AppendLine();
                            // headers starts as the template text split at commas, and only some
                            // slots are replaced with resource strings. Slots 2 and 3 are never
                            // assigned in this block, so they keep their template text.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            // Here the Rh heading goes to slot 4, two places after the date. Slots
                            // 2 and 3 are left between them.
                            headers[4] = Properties.Resources.HeadingRH;


                            // Slot 13 gets the same resource text in both unit modes, so it is set
                            // outside the Celsius/Fahrenheit branch. Writing index 13 needs a
                            // template of at least 14 entries; a shorter one throws
                            // IndexOutOfRangeException into the catch, and nothing is saved.
                            headers[13] = Properties.Resources.SerialNoHeading;
                            // Only the heading text depends on this setting. The row values below
                            // are written exactly as the data objects return them, with no unit
                            // conversion in this method. The headings therefore only match if
                            // those properties already hold values in the chosen units.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Slots 5 to 12 get the eight Celsius-mode headings in a fixed
                                // order: Tai, Tdew, TsIR, Ts, enthalpy, absolute humidity, vapour
                                // pressure, Tdiff. The Fahrenheit branch fills the same slots in
                                // the same order.
                                headers[5] = Properties.Resources.TaiDegCHeading;
                                headers[6] = Properties.Resources.TdewDegCHeading;
                                headers[7] = Properties.Resources.TsIRDegCHeading;
                                headers[8] = Properties.Resources.TsDegCHeading;
                                // Slots 9 to 11 also switch resources between modes, so the
                                // non-temperature headings change with the setting too.
                                headers[9] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[11] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[12] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Same eight slots as the Celsius branch, with Fahrenheit-mode
                                // resource strings. No slot outside 5 to 12 changes here.
                                headers[5] = Properties.Resources.TaiDegFHeading;
                                headers[6] = Properties.Resources.TdewDegFHeading;
                                headers[7] = Properties.Resources.TsIRDegFHeading;
                                headers[8] = Properties.Resources.TsDegFHeading;
                                // The enthalpy, absolute humidity and vapour pressure slots take
                                // their own Fahrenheit-mode strings, mirroring slots 9 to 11
                                // above.
                                headers[9] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[11] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[12] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length - 1; i++)
                            {
                                // The loop bound stops one short of the array length, so the last
                                // template entry is not written in this layout. Each heading
                                // written is followed by a comma, so the header line ends with a
                                // trailing comma.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line; the first data row follows directly.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Each row has fourteen cells in fixed order: job number, date
                                // text, Rel, Wme, Rh, Tair, Tdew, TsIR, Ts, Enthalpy, AbsHumidity,
                                // VapourPressure, Tdiff, SerialNo. JobNumber is read through
                                // Value; if that read throws, the exception reaches the catch
                                // before any file is opened. ','.ToString(ci) always yields a
                                // plain comma, because formatting a char ignores culture.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A missing date still gets its comma from the line after this
                                // block, so the cell stays empty instead of shifting later values
                                // left. Job 12 with no date starts its row as "12,," and then the
                                // Rel value.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    // The date property is text already prepared by the data
                                    // object; the culture argument does not reformat it here.
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }
                                // This separator is written on both paths, so every row keeps the
                                // same cell count whether or not it has a date.
                                sb.Append(','.ToString(ci));
                                // From here each measured value gets its own comma; Rel is cell 2
                                // in this layout, as in the header row.
                                sb.Append((itemsDataCollection[i].Rel.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Wme.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                // Tdiff is cell 12, and its comma leaves room for the serial
                                // number that ends the row.
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));
                                // SerialNo closes the row with a line break and no trailing comma,
                                // unlike the header line.
                                sb.AppendLine(itemsDataCollection[i].SerialNo.ToString(ci));
                            }

                            // OpenFile opens the chosen path for writing and replaces anything
                            // already in it. Because it is called only now, an exception while
                            // building the text leaves an existing file unchanged.
                            Stream stream = exportToCSV.OpenFile();
                            // StreamWriter uses UTF-8 by default. Disposing it at the end of the
                            // using block flushes the text and closes the stream it wraps.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                // The whole export goes out in one Write of the prebuilt string,
                                // so memory use grows with the number of readings.
                                wr.Write(sb.ToString());
                            }
                            // The writer's disposal has already closed this stream; the second
                            // Close has no further effect.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every exception from the dialog, the header slots, row building or file
                        // writing ends here, and only ex.Message is shown. MessageBox.Show blocks
                        // until the user closes the box, so the finally runs after that.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Reached after a save, a cancel or an error alike. On the error path it
                        // runs only once the error box has been dismissed.
                        objevent.Set();
                    }
                }
                else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                {
                    // Runs for 8800/9800 when the imported file type is exactly "H2CsvFile". It
                    // exports QuamerixDataCollectionH using the QuamerixDataH.ColumnsHeadersH
                    // template, and its rows have no Rel or Wme cells.
                    try
                    {
                        // Same fixed en-US formatting as the other layouts, so decimal points
                        // never collide with the comma separator.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        // A fresh dialog is built for each export, so no earlier path or filter
                        // choice carries over.
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        exportToCSV.DefaultExt = App.CSVFile;
                        exportToCSV.Filter = App.CSVFormat;
                        exportToCSV.FilterIndex = 1;

                        // Cancel returns false here too. The H collection is then not copied and
                        // no file is touched, but the finally still signals.
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixDataH.ColumnsHeadersH.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixDataH[] itemsDataCollection = new List<QuamerixDataH>(QuamerixDataCollectionH).ToArray();
                            // The capacity guess is 12 cells of about 5 characters per row,
                            // matching the twelve cells written below; 50 readings reserve 3000
                            // characters.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 12 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the description line. The label and the description are the
                            // only two cells on it.
                            sb.AppendLine();
                            // In this template, slots 0, 1, 2 and 11 get fixed headings, and every
                            // slot up to 11 is overwritten. Index 11 needs at least 12 template
                            // entries; a shorter template throws into the catch.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            // Rh sits in slot 2, directly after the date, matching the row below,
                            // which has no Rel or Wme cells before Rh.
                            headers[2] = Properties.Resources.HeadingRH;
                            headers[11] = Properties.Resources.SerialNoHeading;
                            // The unit-dependent headings fill slots 3 to 10, two places earlier
                            // than in the QuamerixData layouts, and in the same order.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Celsius-mode resource strings for slots 3 to 10; the Fahrenheit
                                // branch below uses the same slot order.
                                headers[3] = Properties.Resources.TaiDegCHeading;
                                headers[4] = Properties.Resources.TdewDegCHeading;
                                headers[5] = Properties.Resources.TsIRDegCHeading;
                                headers[6] = Properties.Resources.TsDegCHeading;
                                headers[7] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[9] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[10] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Fahrenheit-mode resource strings for the same slots 3 to 10.
                                // Nothing else in the array depends on the setting.
                                headers[3] = Properties.Resources.TaiDegFHeading;
                                headers[4] = Properties.Resources.TdewDegFHeading;
                                headers[5] = Properties.Resources.TsIRDegFHeading;
                                headers[6] = Properties.Resources.TsDegFHeading;
                                headers[7] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[9] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[10] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length - 1; i++)
                            {
                                // As in the other 8800/9800 blocks, the loop stops before the last
                                // template entry. Each heading is still followed by a comma.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line before the rows.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Twelve cells per row, in the same order as the 8800/9800 MMS2
                                // import: job number, date, Rh through Tdiff, then SerialNo.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A null date leaves an empty cell rather than dropping it, so Rh
                                // stays in cell 2.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    // Date text is appended as the data object supplies it; no
                                    // date parsing or formatting happens here.
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }

                                // The separator after the date cell is written whether or not a
                                // date was present.
                                sb.Append(','.ToString(ci));
                                // Rh is cell 2 and lines up with headers[2] set above.
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                // Tdiff is cell 10, the last of the unit-dependent cells, under
                                // headers[10].
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));
                                // SerialNo is cell 11 and ends the row with a line break and no
                                // trailing comma.
                                sb.AppendLine((itemsDataCollection[i].SerialNo.ToString(ci)));
                            }

                            // The file is opened only after all rows are built, so a build failure
                            // never truncates an existing file.
                            Stream stream = exportToCSV.OpenFile();
                            // Disposing the writer flushes the UTF-8 text and closes the stream.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                // A single Write sends the whole prebuilt export.
                                wr.Write(sb.ToString());
                            }
                            // Already closed by the writer's disposal; this call changes nothing.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Shows the exception text in a blocking box, and nothing is saved if the
                        // failure came before OpenFile.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Always reached for this block, on success, cancel or error, after any
                        // error box closes.
                        objevent.Set();
                    }
                }
                else
                {
                    // Runs for 8800/9800 when the data did not come from a CSV import, or when the
                    // import type matches neither string. It uses the QuamerixData collection and
                    // writes fourteen-cell rows that include Rel and Wme.
                    try
                    {
                        // Same en-US formatting rule as the other blocks.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        exportToCSV.DefaultExt = App.CSVFile;
                        exportToCSV.Filter = App.CSVFormat;
                        exportToCSV.FilterIndex = 1;

                        // A cancelled dialog skips all of the export except the finally.
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixData.ColumnsHeaders.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixData[] itemsDataCollection = new List<QuamerixData>(QuamerixDataCollection).ToArray();
                            // Fourteen cells of about five characters per row matches the fourteen
                            // cells written below; 20 readings reserve 1400 characters.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 14 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the job description line.
                            sb.AppendLine();
                            // In this layout the header slots line up with the row cells: slots 2
                            // and 3 keep their template text and sit above the Rel and Wme cells.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            // Rh in slot 4 matches the row, where Rh is the fifth cell after job
                            // number, date, Rel and Wme.
                            headers[4] = Properties.Resources.HeadingRH;


                            // Slot 13 matches the SerialNo cell position; this needs at least 14
                            // template entries.
                            headers[13] = Properties.Resources.SerialNoHeading;
                            // Only the heading text for slots 5 to 12 depends on the setting; the
                            // values are not converted here.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Celsius-mode headings for slots 5 to 12, above the cells Tair
                                // through Tdiff.
                                headers[5] = Properties.Resources.TaiDegCHeading;
                                headers[6] = Properties.Resources.TdewDegCHeading;
                                headers[7] = Properties.Resources.TsIRDegCHeading;
                                headers[8] = Properties.Resources.TsDegCHeading;
                                headers[9] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[11] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[12] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Fahrenheit-mode headings for the same slots 5 to 12.
                                headers[5] = Properties.Resources.TaiDegFHeading;
                                headers[6] = Properties.Resources.TdewDegFHeading;
                                headers[7] = Properties.Resources.TsIRDegFHeading;
                                headers[8] = Properties.Resources.TsDegFHeading;
                                headers[9] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[11] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[12] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length - 1; i++)
                            {
                                // The loop stops one short of the array end and puts a comma after
                                // each heading written.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Fourteen cells per row: job number, date, Rel, Wme, Rh, Tair,
                                // Tdew, TsIR, Ts, Enthalpy, AbsHumidity, VapourPressure, Tdiff,
                                // SerialNo. A throwing JobNumber read aborts the build before any
                                // file is opened.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A null date still leaves an empty cell, so Rel stays in cell 2.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    // Date text is written unchanged.
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }
                                // The date separator is written on both paths.
                                sb.Append(','.ToString(ci));
                                // Rel and Wme fill cells 2 and 3, under the template headings left
                                // in slots 2 and 3. Rh then moves to cell 4, matching headers[4].
                                sb.Append((itemsDataCollection[i].Rel.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Wme.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                // Tair is cell 5, under the unit-dependent headers[5].
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                // Tdiff is cell 12, under headers[12].
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));
                                // SerialNo is cell 13 and ends the row without a trailing comma.
                                sb.AppendLine((itemsDataCollection[i].SerialNo.ToString(ci)));
                            }

                            // The file is opened only now, after the text is complete.
                            Stream stream = exportToCSV.OpenFile();
                            // The writer's disposal flushes and closes the stream.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                // Writes the whole export at once.
                                wr.Write(sb.ToString());
                            }
                            // This second close has no further effect.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure shows its message; the finally still runs afterwards.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Signals on every path through this block.
                        objevent.Set();
                    }
                }
            }
            else if (App.deviceNo == "7750")
            {
                // For 7750 with an MMS2CsvFile import, the block uses the fourteen-cell
                // QuamerixData layout with Rel and Wme, the same as the 8800/9800 non-import case.
                if (App.fromCsvFile && App.CsvFileType == "MMS2CsvFile")
                {
                    // As in every block, the try covers the dialog through the file close.
                    try
                    {
                        // The fixed en-US culture keeps decimal points out of the comma
                        // separator's way.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        exportToCSV.DefaultExt = App.CSVFile;
                        exportToCSV.Filter = App.CSVFormat;
                        exportToCSV.FilterIndex = 1;

                        // Cancelling here skips the export; objevent is still set in the finally.
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixData.ColumnsHeaders.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixData[] itemsDataCollection = new List<QuamerixData>(QuamerixDataCollection).ToArray();
                            // Capacity guess of 14 cells per row, matching this layout's rows.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 14 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the description line.
                            sb.AppendLine();
                            // Slots 0, 1, 4 and 13 get fixed headings; slots 2 and 3 keep their
                            // template text above Rel and Wme.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            headers[4] = Properties.Resources.HeadingRH;


                            // Needs a template of at least 14 entries, or the export ends in the
                            // error box.
                            headers[13] = Properties.Resources.SerialNoHeading;
                            // This branch only selects heading text; the row values are not
                            // converted.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Celsius headings in slots 5 to 12.
                                headers[5] = Properties.Resources.TaiDegCHeading;
                                headers[6] = Properties.Resources.TdewDegCHeading;
                                headers[7] = Properties.Resources.TsIRDegCHeading;
                                headers[8] = Properties.Resources.TsDegCHeading;
                                headers[9] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[11] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[12] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Fahrenheit headings in the same slots.
                                headers[5] = Properties.Resources.TaiDegFHeading;
                                headers[6] = Properties.Resources.TdewDegFHeading;
                                headers[7] = Properties.Resources.TsIRDegFHeading;
                                headers[8] = Properties.Resources.TsDegFHeading;
                                headers[9] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[11] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[12] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length - 1; i++)
                            {
                                // This 7750 layout also stops the header loop before the last
                                // template entry.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Same fourteen-cell order as the 8800/9800 fallback block: job
                                // number, date, Rel, Wme, then Rh through Tdiff, then SerialNo.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A null date leaves the cell empty but keeps its separator.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }
                                sb.Append(','.ToString(ci));
                                // Rel and Wme are cells 2 and 3 and are present only in the
                                // QuamerixData layouts.
                                sb.Append((itemsDataCollection[i].Rel.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Wme.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));
                                // The serial number ends the row with a line break.
                                sb.AppendLine(itemsDataCollection[i].SerialNo.ToString(ci));
                            }

                            // The file is opened and emptied only after a successful build.
                            Stream stream = exportToCSV.OpenFile();
                            // Disposing the writer writes out the buffered text.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                wr.Write(sb.ToString());
                            }
                            // Has no further effect after the writer's disposal.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reports the exception; nothing is saved if it happened before OpenFile.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Signals after save, cancel or error.
                        objevent.Set();
                    }
                }
                else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                {
                    // For 7750 with an H2CsvFile import, the block uses QuamerixDataCollectionH and
                    // the H template, with twelve cells per row.
                    try
                    {
                        // Same culture rule as all the other blocks.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        exportToCSV.DefaultExt = App.CSVFile;
                        exportToCSV.Filter = App.CSVFormat;
                        exportToCSV.FilterIndex = 1;

                        // A cancelled dialog means nothing is copied or written.
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixDataH.ColumnsHeadersH.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixDataH[] itemsDataCollection = new List<QuamerixDataH>(QuamerixDataCollectionH).ToArray();
                            // Twelve cells of about five characters per row as the starting
                            // capacity.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 12 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the description line.
                            sb.AppendLine();
                            // Fixed headings go to slots 0, 1, 2 and 11, as in the other H
                            // layouts.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            headers[2] = Properties.Resources.HeadingRH;
                            // With a 12-entry template, index 11 is the last entry. This block's
                            // header loop reaches it, unlike the 8800/9800 H block.
                            headers[11] = Properties.Resources.SerialNoHeading;
                            // Only the text in slots 3 to 10 depends on the setting.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Celsius headings in slots 3 to 10.
                                headers[3] = Properties.Resources.TaiDegCHeading;
                                headers[4] = Properties.Resources.TdewDegCHeading;
                                headers[5] = Properties.Resources.TsIRDegCHeading;
                                headers[6] = Properties.Resources.TsDegCHeading;
                                headers[7] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[9] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[10] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Fahrenheit headings in slots 3 to 10.
                                headers[3] = Properties.Resources.TaiDegFHeading;
                                headers[4] = Properties.Resources.TdewDegFHeading;
                                headers[5] = Properties.Resources.TsIRDegFHeading;
                                headers[6] = Properties.Resources.TsDegFHeading;
                                headers[7] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[9] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[10] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length; i++)
                            {
                                // This loop runs to headers.Length, so every template entry,
                                // including the last, is written, each followed by a comma. This
                                // differs from the 8800/9800 blocks, which stop one entry earlier.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Twelve cells per row, with no Rel or Wme.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A missing date gives an empty cell and keeps the column
                                // positions.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }

                                // The separator after the date cell is always written.
                                sb.Append(','.ToString(ci));
                                // Rh is cell 2, under headers[2].
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                // Tdiff is cell 10, under headers[10].
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));
                               
                                // SerialNo is cell 11 and ends the row.
                                sb.AppendLine((itemsDataCollection[i].SerialNo.ToString(ci)));
                            }

                            // OpenFile replaces the chosen file's contents, and only after the
                            // build succeeded.
                            Stream stream = exportToCSV.OpenFile();
                            // Disposing the writer flushes and closes the stream.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                wr.Write(sb.ToString());
                            }
                            // A redundant close after disposal; it has no effect.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Shows the exception message in a blocking box.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Signals on every outcome of this block.
                        objevent.Set();
                    }
                }
                else
                {
                    // A 7750 without a recognised CSV import also uses the H layout. The 8800/9800
                    // fallback instead uses QuamerixData with Rel and Wme.
                    try
                    {
                        // Same fixed en-US formatting.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        exportToCSV.DefaultExt = App.CSVFile;
                        exportToCSV.Filter = App.CSVFormat;
                        exportToCSV.FilterIndex = 1;

                        // Cancelling skips everything but the finally.
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixDataH.ColumnsHeadersH.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixDataH[] itemsDataCollection = new List<QuamerixDataH>(QuamerixDataCollectionH).ToArray();
                            // Capacity guess of twelve cells per row.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 12 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the description line.
                            sb.AppendLine();
                            // Same slot assignments as the 7750 H2CsvFile block: fixed slots 0, 1,
                            // 2 and 11, unit slots 3 to 10.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            headers[2] = Properties.Resources.HeadingRH;
                            // Needs at least 12 template entries.
                            headers[11] = Properties.Resources.SerialNoHeading;
                            // Chooses the heading text only; no values are converted.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Celsius headings in slots 3 to 10.
                                headers[3] = Properties.Resources.TaiDegCHeading;
                                headers[4] = Properties.Resources.TdewDegCHeading;
                                headers[5] = Properties.Resources.TsIRDegCHeading;
                                headers[6] = Properties.Resources.TsDegCHeading;
                                headers[7] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[9] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[10] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Fahrenheit headings in slots 3 to 10.
                                headers[3] = Properties.Resources.TaiDegFHeading;
                                headers[4] = Properties.Resources.TdewDegFHeading;
                                headers[5] = Properties.Resources.TsIRDegFHeading;
                                headers[6] = Properties.Resources.TsDegFHeading;
                                headers[7] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[9] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[10] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length; i++)
                            {
                                // Writes every template entry, including the last, as in the other
                                // 7750 H block.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Twelve cells per row, from job number to SerialNo.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A null date leaves an empty cell.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }
                                // The date separator is always written.
                                sb.Append(','.ToString(ci));
                                // Rh is cell 2, directly after the date.
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));
                                // SerialNo ends the row without a trailing comma.
                                sb.AppendLine((itemsDataCollection[i].SerialNo.ToString(ci)));
                            }

                            // The file is opened only after the full text exists.
                            Stream stream = exportToCSV.OpenFile();
                            // The writer's disposal flushes and closes the stream.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                wr.Write(sb.ToString());
                            }
                            // Has no further effect after disposal.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reports any failure from this block.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Signals after save, cancel or error.
                        objevent.Set();
                    }
                }
            }
            else
            {
                // Every device number other than 8800, 9800 or 7750 ends up in this group. An
                // H2CsvFile import takes the H2 export below; every other document, including
                // one that did not come from a CSV file, takes the MMS export, so objevent is
                // always set.
                if (!(App.fromCsvFile && App.CsvFileType == "H2CsvFile"))
                {
                    // The try covers the dialog through the file close.
                    try
                    {
                        // Fixed en-US formatting, as in every block.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        exportToCSV.DefaultExt = App.CSVFile;
                        exportToCSV.Filter = App.CSVFormat;
                        exportToCSV.FilterIndex = 1;

                        // Cancel skips the export but still reaches the finally.
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixData.ColumnsHeaders.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixData[] itemsDataCollection = new List<QuamerixData>(QuamerixDataCollection).ToArray();
                            // Capacity guess of fourteen cells per row, matching the Rel/Wme rows
                            // below.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 14 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the description line.
                            sb.AppendLine();
                            // Same QuamerixData slot layout as the 7750 MMS2 block: fixed slots 0,
                            // 1, 4 and 13, with slots 2 and 3 left as template text.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            headers[4] = Properties.Resources.HeadingRH;


                            // Needs a template of at least 14 entries.
                            headers[13] = Properties.Resources.SerialNoHeading;
                            // Only heading text depends on this setting.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Celsius headings in slots 5 to 12.
                                headers[5] = Properties.Resources.TaiDegCHeading;
                                headers[6] = Properties.Resources.TdewDegCHeading;
                                headers[7] = Properties.Resources.TsIRDegCHeading;
                                headers[8] = Properties.Resources.TsDegCHeading;
                                headers[9] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[11] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[12] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Fahrenheit headings in slots 5 to 12.
                                headers[5] = Properties.Resources.TaiDegFHeading;
                                headers[6] = Properties.Resources.TdewDegFHeading;
                                headers[7] = Properties.Resources.TsIRDegFHeading;
                                headers[8] = Properties.Resources.TsDegFHeading;
                                headers[9] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[10] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[11] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[12] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length - 1; i++)
                            {
                                // The header loop stops before the last template entry, as in the
                                // other QuamerixData blocks.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Fourteen cells per row, including Rel and Wme.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A null date keeps an empty cell in place.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }
                                // The date separator is always written.
                                sb.Append(','.ToString(ci));
                                // Rel and Wme fill cells 2 and 3.
                                sb.Append((itemsDataCollection[i].Rel.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Wme.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));
                                // SerialNo is cell 13 and ends the row.
                                sb.AppendLine(itemsDataCollection[i].SerialNo.ToString(ci));
                            }

                            // The file is opened only after a complete build.
                            Stream stream = exportToCSV.OpenFile();
                            // Disposal flushes and closes the stream.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                wr.Write(sb.ToString());
                            }
                            // This second close has no effect.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Shows the failure message.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Signals on every outcome of this block.
                        objevent.Set();
                    }
                }
                else if (App.fromCsvFile && App.CsvFileType == "H2CsvFile")
                {
                    // Any other device with an H2CsvFile import: the QuamerixDataH collection and
                    // template, with twelve cells per row.
                    try
                    {
                        // Same fixed culture.
                        CultureInfo ci = new CultureInfo("en-US");
                        //save file dialog box 
                        SaveFileDialog exportToCSV = new SaveFileDialog();
                        exportToCSV.DefaultExt = App.CSVFile;
                        exportToCSV.Filter = App.CSVFormat;
                        exportToCSV.FilterIndex = 1;

                        // Cancel skips the export but still signals.
                        if (exportToCSV.ShowDialog().Value)
                        {
                            //for headers of csv file
                            string[] headers = QuamerixDataH.ColumnsHeadersH.Split(',');
                            //cloning quamerix data collection to prevent error 
                            QuamerixDataH[] itemsDataCollection = new List<QuamerixDataH>(QuamerixDataCollectionH).ToArray();
                            // Capacity guess of twelve cells per row.
                            StringBuilder sb = new StringBuilder(itemsDataCollection.Length * 12 * 5);
                            //for job descrition 
                            sb.Append("Job Description:").Append(',').Append(jobDescription);
                            // Ends the description line.
                            sb.AppendLine();
                            // Fixed headings go to slots 0, 1, 2 and 11.
                            headers[0] = Properties.Resources.JobNumberHeading;
                            headers[1] = Properties.Resources.DateTimeHeading;
                            headers[2] = Properties.Resources.HeadingRH;
                            // Needs at least 12 template entries.
                            headers[11] = Properties.Resources.SerialNoHeading;
                            // Selects heading text for slots 3 to 10 only.
                            if (Properties.Settings.Default.TemperatureInCelsius == true)
                            {
                                // Celsius headings in slots 3 to 10.
                                headers[3] = Properties.Resources.TaiDegCHeading;
                                headers[4] = Properties.Resources.TdewDegCHeading;
                                headers[5] = Properties.Resources.TsIRDegCHeading;
                                headers[6] = Properties.Resources.TsDegCHeading;
                                headers[7] = Properties.Resources.EnthalpykiloJouleskgHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerkgHeading;
                                headers[9] = Properties.Resources.VapourPressureKiloPascalsHeading;
                                headers[10] = Properties.Resources.TdiffDegCHeading;
                            }
                            else
                            {
                                // Fahrenheit headings in slots 3 to 10.
                                headers[3] = Properties.Resources.TaiDegFHeading;
                                headers[4] = Properties.Resources.TdewDegFHeading;
                                headers[5] = Properties.Resources.TsIRDegFHeading;
                                headers[6] = Properties.Resources.TsDegFHeading;
                                headers[7] = Properties.Resources.EnthalpyBtuPerPoundHeading;
                                headers[8] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
                                headers[9] = Properties.Resources.VapourPressureInInchesOfMercury;
                                headers[10] = Properties.Resources.TdiffDegFHeading;
                            }
                            //it adds headers
                            for (int i = 0; i < headers.Length; i++)
                            {
                                // Runs over the full array, as in the 7750 H blocks, so the last
                                // template entry is written too.
                                sb.Append(headers[i]).Append(',');
                            }
                            // Closes the header line.
                            sb.AppendLine();
                            //for the data point itself
                            for (int i = 0; i < itemsDataCollection.Length; i++)
                            {
                                // Twelve cells per row, with no Rel or Wme.
                                sb.Append((itemsDataCollection[i].JobNumber.Value).ToString(ci)).Append(','.ToString(ci));
                                // A null date leaves an empty cell.
                                if (itemsDataCollection[i].DATETIMEInStringFormat != null)
                                {
                                    sb.Append(itemsDataCollection[i].DATETIMEInStringFormat.ToString(ci));
                                }

                                // The date separator is always written.
                                sb.Append(','.ToString(ci));
                                // Rh is cell 2.
                                sb.Append((itemsDataCollection[i].Rh.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tair.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdew.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].TsIR.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Ts.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Enthalpy.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].AbsHumidity.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].VapourPressure.ToString(ci))).Append(','.ToString(ci));
                                sb.Append((itemsDataCollection[i].Tdiff.ToString(ci))).Append(','.ToString(ci));

                                // SerialNo is cell 11 and ends the row.
                                sb.AppendLine((itemsDataCollection[i].SerialNo.ToString(ci)));
                            }

                            // The file is opened only now, after the build.
                            Stream stream = exportToCSV.OpenFile();
                            // The writer's disposal flushes the text and closes the stream.
                            using (System.IO.StreamWriter wr = new System.IO.StreamWriter(stream))
                            {
                                wr.Write(sb.ToString());
                            }
                            // Has no effect after disposal.
                            stream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reports any exception from this block.
                        MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        // Signals after save, cancel or error; this is the last block that sets
                        // objevent.
                        objevent.Set();
                    }
                }
            }
           
        }
        
    }
    
}
