/*
 * Builds the printable report, copies the chart to the clipboard and writes captured readings to
 * CSV for the data views page. CreateReport points the ReportViewer at Content\Report.rdlc, fills
 * caption and logo parameters, picks a column layout by device number or grid column count, and
 * binds either the selected rows or the whole collection as the QuamerixDataSet source. The Save
 * button runs saveReadings or saveReadingsH on a dedicated STA thread, depending on which
 * collection backs the grid. Both share objeventSave, which is reset before the thread starts and
 * set when it ends, and App.IsNew, which decides between a save dialog and overwriting the file
 * remembered in settings. SaveFile follows the same file rule on the calling thread but writes the
 * text returned by getData.
 */
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

using System.IO;
using System.Text;
using System.Reflection;
using Microsoft.Win32;
using NorlaDor.Properties;


namespace NorlaDor
{
    /// <summary>
    /// Interaction logic for DataViewsPage.xaml
    /// </summary>
    partial class DataViewsPage : Page
    {
        /// <summary>
        /// Fills the ReportViewer from the current grid: shared captions are built first, then one
        /// of two layouts maps grid column headers to report parameters and binds data. Any
        /// exception is swallowed, so a failure leaves the viewer as it was without a message.
        /// </summary>
        internal void CreateReport()
        {
            try
            {
                // The report definition is loaded from the Content folder next to the entry
                // assembly, not from the working directory, so it resolves the same wherever the
                // program is started from.
                ReportViewer.LocalReport.ReportPath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\Content\\Report.rdlc";

                ReportParameter ImgFile = new ReportParameter();
                // Must be on before rendering because the logo reaches the report as a file path
                // rather than as embedded image data.
                ReportViewer.LocalReport.EnableExternalImages = true;

                ImgFile.Name = "imageFile";

                string fileName = Properties.Settings.Default.CompanyLogo;
                // A logo path in settings that no longer points to an existing file falls back to
                // NoLogo.png beside the executable, so the imageFile parameter always gets exactly
                // one value.
                if (File.Exists(Properties.Settings.Default.CompanyLogo))
                {
                    Uri filePath = new Uri(fileName);
                    // AbsolutePath turns a local path into URI form, e.g. C:\Logos\My Logo.png
                    // becomes C:/Logos/My%20Logo.png, with forward slashes and escaped spaces.
                    ImgFile.Values.Add(filePath.AbsolutePath.ToString());
                }
                else
                {
                    fileName = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\NoLogo.png";
                    Uri filePath = new Uri(fileName);
                    ImgFile.Values.Add(filePath.AbsolutePath.ToString());
                }

                ReportParameter TxtDate;
                // The date stamp format follows the temperature unit setting: the metric format
                // when Celsius is chosen, the other format otherwise. Neither includes seconds.
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    TxtDate = new ReportParameter("TxtDate", DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric));
                }
                else
                {
                    TxtDate = new ReportParameter("TxtDate", DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds));
                }
                // These caption parameters are built once and reused by both layouts below.
                ReportParameter Title = new ReportParameter("Title", Properties.Resources.ReportString);
                ReportParameter CompanyName = new ReportParameter("CompanyName", Properties.Settings.Default.CompanyName);
                ReportParameter Location = new ReportParameter("Location", LocationList.Text);
                ReportParameter CompanyNameCaption = new ReportParameter("CompanyNameCaption", Properties.Resources.CompanyName);
                ReportParameter LocationCaption = new ReportParameter("LocationCaption", Properties.Resources.JobDescription);
                ReportParameter CapturedDataCaption = new ReportParameter("CapturedDataCaption", Properties.Resources.CapturedData);


                // Layout for the wider grid: 14 columns, where column 2 is Rel, 3 is H2WM, 4 is
                // RhPer and 5 to 12 hold the temperature and psychrometric values.
                if (App.deviceNo == "8800" || App.deviceNo == "9800" || dataGrid.Columns.Count == 14)
                {
                    // Removing the old source before adding a new one keeps a single
                    // QuamerixDataSet entry when the report is rebuilt.
                    ReportViewer.LocalReport.DataSources.Clear();
                    ReportViewer.RefreshReport();

                    // The report shows the grid's own header text, so unit labels already chosen
                    // for the grid carry into the report.
                    ReportParameter TairName = new ReportParameter("TairName", dataGrid.Columns[5].HeaderText);
                    ReportParameter TdewName = new ReportParameter("TdewName", dataGrid.Columns[6].HeaderText);
                    ReportParameter TsIRName = new ReportParameter("TsIRName", dataGrid.Columns[7].HeaderText);
                    ReportParameter TsName = new ReportParameter("TsName", dataGrid.Columns[8].HeaderText);
                    ReportParameter EnthalpyName = new ReportParameter("EnthalpyName", dataGrid.Columns[9].HeaderText);
                    ReportParameter AbsName = new ReportParameter("AbsName", dataGrid.Columns[10].HeaderText);
                    ReportParameter VapourPressureName = new ReportParameter("VapourPressureName", dataGrid.Columns[11].HeaderText);
                    ReportParameter TdiffName = new ReportParameter("TdiffName", dataGrid.Columns[12].HeaderText);
                    ReportParameter SerialNoName = new ReportParameter("SerialNoName", Properties.Resources.SerialNumber);
                    ReportParameter DateTimeCaption = new ReportParameter("DateTimeCaption", Properties.Resources.DateTime);
                    ReportParameter CultureInfo = new ReportParameter("CultureInfo", System.Globalization.CultureInfo.CurrentCulture.ToString());
                    ReportParameter jobNo = new ReportParameter("jobNo", NorlaDor.Properties.Resources.JobNumberDataViewHeading);
                    ReportParameter Rel = new ReportParameter("Rel", dataGrid.Columns[2].HeaderText);
                    ReportParameter H2WM = new ReportParameter("H2WM", dataGrid.Columns[3].HeaderText);
                    ReportParameter RhPer = new ReportParameter("RhPer", dataGrid.Columns[4].HeaderText);


                    // Every parameter goes in one call, so the report sees a complete set at once.
                    this.ReportViewer.LocalReport.SetParameters(new ReportParameter[] {
                    ImgFile,TxtDate, Title, CompanyName, Location, CompanyNameCaption,
                    LocationCaption, CapturedDataCaption,
                    TairName, TdewName, TsIRName, TsName, EnthalpyName, AbsName, VapourPressureName, TdiffName, SerialNoName,
                    DateTimeCaption, CultureInfo, jobNo, Rel, H2WM, RhPer
                    });
                    // This later call replaces the Rel and H2WM values set just above, so the
                    // report receives the literal texts Rel and Wme rather than the grid headers
                    // for those two.
                    this.ReportViewer.LocalReport.SetParameters(new ReportParameter[] {
                        new ReportParameter("Rel","Rel"),
                        new ReportParameter("H2WM","Wme")
                    });

                    
                    ReportViewer.LocalReport.EnableExternalImages = true;

                    // Cleared on every build so rows from an earlier report do not accumulate.
                    selectedrecords.Clear();
                    if (dataGrid.SelectedCells.Count > 0)
                    {
                        // A row counts as selected if any of its 14 cells is selected; the inner
                        // break adds that row once. Example: cells selected in rows 2 and 5, two
                        // cells in row 5, give two records in grid order.
                        for (int i = 0; i < dataGrid.Rows.Count; i++)
                        {
                            for (int j = 0; j < 14; j++)
                            {
                                if (dataGrid.Rows[i].Cells[j].Selected)
                                {

                                    // The grid row index is used directly as the index into
                                    // QuamerixDataCollection, so grid rows must appear in the same
                                    // order as the collection.
                                    selectedrecords.Add(QuamerixDataCollection[i]);
                                    break;
                                }
                            }
                        }

                        this.ReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("QuamerixDataSet", selectedrecords));
                    }
                    else
                    {
                        // With no selection the whole grid is highlighted and the entire
                        // collection is bound, so the report then matches what the grid shows as
                        // selected.
                        dataGrid.SelectAll();
                        this.ReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("QuamerixDataSet", QuamerixDataCollection));

                    }

                    // Estimate lets the viewer show pages without first paginating the whole
                    // report to get an exact count.
                    this.ReportViewer.PageCountMode = Microsoft.Reporting.WinForms.PageCountMode.Estimate;
                    this.ReportViewer.RefreshReport();
                }
                // Layout for the narrower grid: 12 columns, RhPer in column 2 and the temperature
                // and psychrometric values shifted two places left to columns 3 to 10. This test
                // is a separate if, not an else of the one above.
                if (App.deviceNo == "7750" || dataGrid.Columns.Count == 12)
                {
                    ReportViewer.LocalReport.DataSources.Clear();
                    ReportViewer.RefreshReport();

                    // Same parameter names as the 14-column layout, so one report definition
                    // serves both; only the source column indices differ.
                    ReportParameter TairName = new ReportParameter("TairName", dataGrid.Columns[3].HeaderText);
                    ReportParameter TdewName = new ReportParameter("TdewName", dataGrid.Columns[4].HeaderText);
                    ReportParameter TsIRName = new ReportParameter("TsIRName", dataGrid.Columns[5].HeaderText);
                    ReportParameter TsName = new ReportParameter("TsName", dataGrid.Columns[6].HeaderText);
                    ReportParameter EnthalpyName = new ReportParameter("EnthalpyName", dataGrid.Columns[7].HeaderText);
                    ReportParameter AbsName = new ReportParameter("AbsName", dataGrid.Columns[8].HeaderText);
                    ReportParameter VapourPressureName = new ReportParameter("VapourPressureName", dataGrid.Columns[9].HeaderText);
                    ReportParameter TdiffName = new ReportParameter("TdiffName", dataGrid.Columns[10].HeaderText);
                    ReportParameter SerialNoName = new ReportParameter("SerialNoName", Properties.Resources.SerialNumber);
                    ReportParameter DateTimeCaption = new ReportParameter("DateTimeCaption", Properties.Resources.DateTime);
                    ReportParameter CultureInfo = new ReportParameter("CultureInfo", System.Globalization.CultureInfo.CurrentCulture.ToString());
                    ReportParameter jobNo = new ReportParameter("jobNo", NorlaDor.Properties.Resources.JobNumberDataViewHeading);
                    ReportParameter RhPer = new ReportParameter("RhPer", dataGrid.Columns[2].HeaderText);

                    this.ReportViewer.LocalReport.SetParameters(new ReportParameter[] {
                    ImgFile,TxtDate, Title, CompanyName, Location, CompanyNameCaption,
                    LocationCaption, CapturedDataCaption,
                    TairName, TdewName, TsIRName, TsName, EnthalpyName, AbsName, VapourPressureName, TdiffName, SerialNoName,
                    DateTimeCaption, CultureInfo, jobNo, RhPer
                    });
                    // This grid has no Rel or H2WM columns, so both parameters are sent the text
                    // False.
                    this.ReportViewer.LocalReport.SetParameters(new ReportParameter[] {
                        new ReportParameter("Rel","False"),
                        new ReportParameter("H2WM","False")
                    });

                    
                    ReportViewer.LocalReport.EnableExternalImages = true;

                    // Uses selectedrecordsH and QuamerixDataCollectionH, the record lists matching
                    // this 12-column layout, under the same data set name.
                    selectedrecordsH.Clear();
                    if (dataGrid.SelectedCells.Count > 0)
                    {
                        for (int i = 0; i < dataGrid.Rows.Count; i++)
                        {
                            // Only the 12 cells this grid has are checked per row; the first
                            // selected one adds the row and stops the scan.
                            for (int j = 0; j < 12; j++)
                            {
                                if (dataGrid.Rows[i].Cells[j].Selected)
                                {

                                    selectedrecordsH.Add(QuamerixDataCollectionH[i]);
                                    break;
                                }
                            }
                        }

                        this.ReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("QuamerixDataSet", selectedrecordsH));
                    }
                    else
                    {
                        dataGrid.SelectAll();
                        this.ReportViewer.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("QuamerixDataSet", QuamerixDataCollectionH));
                    }

                    this.ReportViewer.PageCountMode = Microsoft.Reporting.WinForms.PageCountMode.Estimate;
                    this.ReportViewer.RefreshReport();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copy button handler; all work is in CopyGraph so it can also be called from elsewhere.
        /// </summary>
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            CopyGraph();
        }

        /// <summary>
        /// Puts a bitmap of MainChart on the clipboard. System exceptions are only traced, so a
        /// failed copy shows nothing to the user.
        /// </summary>
        internal void CopyGraph()
        {
            try
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                // The chart is drawn on a white background for the copy, then set back to
                // transparent for the on-screen view.
                MainChart.BackColor = Color.White;
                // BMP has no alpha channel, which is one more reason the white background is used
                // for the image.
                MainChart.SaveImage(stream, ImageFormat.Bmp);
                MainChart.BackColor = Color.Transparent;
                // SaveImage leaves the position at the end of the stream; rewinding lets the
                // Bitmap read the image from its start.
                stream.Position = 0;

                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream);
                System.Windows.Clipboard.SetDataObject(bitmap);
            }
            catch (SystemException se)
            {
                System.Diagnostics.Trace.WriteLine(se.Message);
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text is read here on the UI thread because WPF controls cannot be read from
                // the save thread; the worker reads jobDescription instead.
                jobDescription = LocationList.Text;

                // Reset before the thread starts so anything waiting on objeventSave blocks until
                // this save ends; the worker sets it in its finally block.
                objeventSave.Reset();

                // The grid's bound collection decides the CSV layout: the 12-column writer for
                // QuamerixDataCollectionH, the 14-column writer otherwise.
                if (dataGrid.DataSource == QuamerixDataCollectionH)
                {
                    saveThread = new Thread(new ParameterizedThreadStart(saveReadingsH));
                }
                else
                {
                    saveThread = new Thread(new ParameterizedThreadStart(saveReadings));
                }
                // en-US culture on the worker gives a period as the decimal separator, so numbers
                // cannot clash with the commas that separate CSV fields.
                saveThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                saveThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                // STA is required because the worker may open a SaveFileDialog and show message
                // boxes.
                saveThread.SetApartmentState(ApartmentState.STA);
                saveThread.Priority = ThreadPriority.Highest;
                // The handler does not wait for the thread; the location list below is saved while
                // the file is being written.
                saveThread.Start();

                // Only a non-empty location is added to the stored location list.
                if (!String.IsNullOrEmpty(LocationList.Text))
                {
                    saveLocationList();
                }

            }
            catch (Exception se)
            {
                MessageBox.Show(se.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs on the save thread and writes the 14-column records of QuamerixDataCollection as
        /// CSV. The state argument is not used. Errors are shown in a message box, and objeventSave
        /// is always set at the end.
        /// </summary>
        private void saveReadings(Object state)
        {
            try
            {
                // local  variables
                CultureInfo culture = new CultureInfo("en-US");
                // local variables
                System.IO.Stream myStream = null; string defFile = Properties.Settings.Default.docName;
                // For a document that already has a file, the stored name is reused without
                // asking. If that file no longer exists, myStream stays null and nothing is
                // written.
                if (!App.IsNew)
                {
                    if (!String.IsNullOrEmpty(defFile))
                    {
                        if (System.IO.File.Exists(defFile))
                        {
                            try
                            {
                                // The old file is deleted and recreated; if either step fails the
                                // error is shown and myStream stays null, so the write is skipped.
                                System.IO.File.Delete(defFile);
                                myStream = new FileStream(defFile, System.IO.FileMode.Create);
                            }
                            catch (SystemException exc)
                            {
                                Trace.WriteLine(exc.Message);
                                MessageBox.Show(exc.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
                else if (App.IsNew)
                {
                    // A new document asks for a target, using the CSV extension and filter from
                    // App.
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                    saveFileDialog1.DefaultExt = App.CSVFile;
                    saveFileDialog1.Filter = App.CSVFormat;
                    saveFileDialog1.FilterIndex = 1;

                    // ShowDialog returns a nullable bool, so the comparison with true also covers
                    // a cancelled dialog, which leaves myStream null.
                    if (saveFileDialog1.ShowDialog() == true)
                    {
                        myStream = saveFileDialog1.OpenFile();
                        // Storing the chosen name and clearing App.IsNew makes the next save
                        // overwrite this file without a dialog.
                        Properties.Settings.Default.docName = defFile = saveFileDialog1.FileName;
                        App.IsNew = false;
                    }
                }
                if (myStream != null)
                {
                    // The default header list is split and then chosen positions are replaced with
                    // localized texts; the others keep the default names.
                    string[] colHeaders = QuamerixData.ColumnsHeaders.Split(',');
                    // Records are copied into an array, so the loop below walks a fixed snapshot
                    // of the collection.
                    QuamerixData[] Quamerixdata = new List<QuamerixData>(QuamerixDataCollection).ToArray();
                    //Initailise StringBuilder length as (quamerixdata.length X 14[no_of_columns] X 5 [max_col_width in Chars])
                    StringBuilder strBuilder = new StringBuilder(Quamerixdata.Length * 14 * 5);
                    // First line of the file holds the job description, e.g. Job
                    // Description:,Warehouse A.
                    strBuilder.Append("Job Description:" + ',' + jobDescription);
                    strBuilder.AppendLine();
                    colHeaders[0] = Properties.Resources.ResourceManager.GetString("JobNumberHeading");
                    colHeaders[1] = Properties.Resources.ResourceManager.GetString("DateTimeHeading");
                    colHeaders[4] = Properties.Resources.ResourceManager.GetString("HeadingRH");
                    colHeaders[13] = Properties.Resources.ResourceManager.GetString("SerialNoHeading");
                    // Unit-dependent headers follow the temperature setting: degrees C, kJ/kg and
                    // kPa when Celsius is set, degrees F, Btu per pound and inches of mercury
                    // otherwise.
                    if (Properties.Settings.Default.TemperatureInCelsius)
                    {
                        colHeaders[5] = Properties.Resources.ResourceManager.GetString("TaiDegCHeading");
                        colHeaders[6] = Properties.Resources.ResourceManager.GetString("TdewDegCHeading");
                        colHeaders[7] = Properties.Resources.ResourceManager.GetString("TsIRDegCHeading");
                        colHeaders[8] = Properties.Resources.ResourceManager.GetString("TsDegCHeading");
                        colHeaders[9] = Properties.Resources.ResourceManager.GetString("EnthalpykiloJouleskgHeading");
                        colHeaders[10] = Properties.Resources.ResourceManager.GetString("ABSHumidityGramsPerkgHeading");
                        colHeaders[11] = Properties.Resources.ResourceManager.GetString("VapourPressureKiloPascalsHeading");
                        colHeaders[12] = Properties.Resources.ResourceManager.GetString("TdiffDegCHeading");
                    }
                    else
                    {
                        colHeaders[5] = Properties.Resources.ResourceManager.GetString("TaiDegFHeading");
                        colHeaders[6] = Properties.Resources.ResourceManager.GetString("TdewDegFHeading");
                        colHeaders[7] = Properties.Resources.ResourceManager.GetString("TsIRDegFHeading");
                        colHeaders[8] = Properties.Resources.ResourceManager.GetString("TsDegFHeading");
                        colHeaders[9] = Properties.Resources.ResourceManager.GetString("EnthalpyBtuPerPoundHeading");
                        colHeaders[10] = Properties.Resources.ResourceManager.GetString("ABSHumidityGramsPerPoundHeading");
                        colHeaders[11] = Properties.Resources.ResourceManager.GetString("VapourPressureInInchesOfMercury");
                        colHeaders[12] = Properties.Resources.ResourceManager.GetString("TdiffDegFHeading");
                    }
                    // Each header written is followed by a comma.
                    for (int i = 0; i < colHeaders.Length - 1; i++)
                    {
                        strBuilder.Append(colHeaders[i]).Append(','); 
                    }
                    strBuilder.AppendLine();

                    // One CSV line per record, with fields in the same order as the header
                    // positions set above.
                    for (int count = 0; count < Quamerixdata.Length; count++)
                    {
                        // JobNumber is read through Value, so each record needs a job number; a
                        // missing one raises an exception that ends the save in the message box
                        // below.
                        strBuilder.Append(Quamerixdata[count].JobNumber.Value.ToString(culture)).Append(','.ToString(culture));

                        // A record without a date string gets an empty field, but the comma after
                        // it is still written so later fields stay in their columns.
                        if (Quamerixdata[count].DATETIMEInStringFormat != null)
                        {
                            strBuilder.Append(Quamerixdata[count].DATETIMEInStringFormat.ToString(culture));
                        }
                        strBuilder.Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Rel.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Wme.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Rh.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Tair.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Tdew.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].TsIR.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Ts.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Enthalpy.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].AbsHumidity.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].VapourPressure.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Tdiff.ToString(culture)).Append(','.ToString(culture));
                        // The serial number ends the line with a line break instead of a comma.
                        strBuilder.AppendLine(Quamerixdata[count].SerialNo.ToString(culture));
                    }
                    // Disposing the writer flushes the text into myStream and closes it.
                    using (StreamWriter writer = new StreamWriter(myStream))
                    {
                        writer.Write(strBuilder.ToString());
                    }

                    // The stream is already closed by the writer; a second Close on it does
                    // nothing.
                    myStream.Close();
                }
            }
            catch (Exception se)
            {
                // This runs on the save thread, so the message box is shown from there rather than
                // from the UI thread.
                MessageBox.Show(se.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Set in finally so a waiter on objeventSave is released even when saving fails or
                // the dialog is cancelled.
                objeventSave.Set();
            }
        }

        /// <summary>
        /// Same flow as saveReadings, for the 12-column records of QuamerixDataCollectionH: choose
        /// or reuse the file, build the CSV, write it, then signal objeventSave.
        /// </summary>
        private void saveReadingsH(Object state)
        {
            try {
                // local  variables
                CultureInfo culture = new CultureInfo("en-US");
                // local variables
                System.IO.Stream myStream = null; string defFile = Properties.Settings.Default.docName;
                if (!App.IsNew)
                {
                    if (!String.IsNullOrEmpty(defFile))
                    {
                        if (System.IO.File.Exists(defFile))
                        {
                            try
                            {
                                System.IO.File.Delete(defFile);
                                myStream = new FileStream(defFile, System.IO.FileMode.Create);
                            }
                            catch (SystemException exc)
                            {
                                Trace.WriteLine(exc.Message);
                                MessageBox.Show(exc.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
                else if (App.IsNew)
                {
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                    saveFileDialog1.DefaultExt = App.CSVFile;
                    saveFileDialog1.Filter = App.CSVFormat;
                    saveFileDialog1.FilterIndex = 1;

                    if (saveFileDialog1.ShowDialog() == true)
                    {
                        myStream = saveFileDialog1.OpenFile();
                        Properties.Settings.Default.docName = defFile = saveFileDialog1.FileName;
                        App.IsNew = false;
                    }
                }
                if (myStream != null)
                {
                    // The default header list comes from QuamerixDataH; position 2 is relative
                    // humidity here, since this record type has no Rel or Wme fields.
                    string[] colHeaders = QuamerixDataH.ColumnsHeadersH.Split(',');
                    QuamerixDataH[] Quamerixdata = new List<QuamerixDataH>(QuamerixDataCollectionH).ToArray();
                    //Initailise StringBuilder length as (quamerixdata.length X 12[no_of_columns] X 5 [max_col_width in Chars])
                    StringBuilder strBuilder = new StringBuilder(Quamerixdata.Length * 12 * 5);
                    strBuilder.Append("Job Description:" + ',' + jobDescription);
                    strBuilder.AppendLine();
                    colHeaders[0] = Properties.Resources.ResourceManager.GetString("JobNumberHeading");
                    colHeaders[1] = Properties.Resources.ResourceManager.GetString("DateTimeHeading");
                    colHeaders[2] = Properties.Resources.ResourceManager.GetString("HeadingRH");
                    colHeaders[11] = Properties.Resources.ResourceManager.GetString("SerialNoHeading");
                    if (Properties.Settings.Default.TemperatureInCelsius)
                    {
                        colHeaders[3] = Properties.Resources.ResourceManager.GetString("TaiDegCHeading");
                        colHeaders[4] = Properties.Resources.ResourceManager.GetString("TdewDegCHeading");
                        colHeaders[5] = Properties.Resources.ResourceManager.GetString("TsIRDegCHeading");
                        colHeaders[6] = Properties.Resources.ResourceManager.GetString("TsDegCHeading");
                        colHeaders[7] = Properties.Resources.ResourceManager.GetString("EnthalpykiloJouleskgHeading");
                        colHeaders[8] = Properties.Resources.ResourceManager.GetString("ABSHumidityGramsPerkgHeading");
                        colHeaders[9] = Properties.Resources.ResourceManager.GetString("VapourPressureKiloPascalsHeading");
                        colHeaders[10] = Properties.Resources.ResourceManager.GetString("TdiffDegCHeading");
                    }
                    else
                    {
                        colHeaders[3] = Properties.Resources.ResourceManager.GetString("TaiDegFHeading");
                        colHeaders[4] = Properties.Resources.ResourceManager.GetString("TdewDegFHeading");
                        colHeaders[5] = Properties.Resources.ResourceManager.GetString("TsIRDegFHeading");
                        colHeaders[6] = Properties.Resources.ResourceManager.GetString("TsDegFHeading");
                        colHeaders[7] = Properties.Resources.ResourceManager.GetString("EnthalpyBtuPerPoundHeading");
                        colHeaders[8] = Properties.Resources.ResourceManager.GetString("ABSHumidityGramsPerPoundHeading");
                        colHeaders[9] = Properties.Resources.ResourceManager.GetString("VapourPressureInInchesOfMercury");
                        colHeaders[10] = Properties.Resources.ResourceManager.GetString("TdiffDegFHeading");
                    }
                    // This loop runs through every header position, each followed by a comma.
                    for (int i = 0; i <= colHeaders.Length - 1; i++)
                    {
                        strBuilder.Append(colHeaders[i]).Append(',');
                    }
                    strBuilder.AppendLine();

                    // Each line holds job number, date, Rh, then the eight measured and derived
                    // values, and ends with the serial number.
                    for (int count = 0; count < Quamerixdata.Length; count++)
                    {
                        strBuilder.Append(Quamerixdata[count].JobNumber.Value.ToString(culture)).Append(','.ToString(culture));

                        if (Quamerixdata[count].DATETIMEInStringFormat != null)
                        {
                            strBuilder.Append(Quamerixdata[count].DATETIMEInStringFormat.ToString(culture));
                        }
                        strBuilder.Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Rh.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Tair.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Tdew.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].TsIR.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Ts.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Enthalpy.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].AbsHumidity.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].VapourPressure.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.Append(Quamerixdata[count].Tdiff.ToString(culture)).Append(','.ToString(culture));
                        strBuilder.AppendLine(Quamerixdata[count].SerialNo.ToString(culture));
                    }

                    using (StreamWriter writer = new StreamWriter(myStream))
                    {
                        writer.Write(strBuilder.ToString());
                    }

                    myStream.Close();
                }
            }
            catch (Exception se)
            {
                MessageBox.Show(se.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Always set, matching the Reset done by SaveButton_Click before this thread
                // started.
                objeventSave.Set();
            }
        }

        /// <summary>
        /// Saves on the calling thread using the same reuse-or-ask rule as the background writers,
        /// but writes the text from getData. Unlike them it does not write the chosen name back to
        /// settings; the name goes to App.SaveDocumentDetails instead.
        /// </summary>
        internal void SaveFile()
        {
            System.IO.Stream myStream = null; string defFile = Properties.Settings.Default.docName;
            // An existing document whose stored file is missing leaves myStream null, so nothing
            // below runs, including the location list and document details.
            if (!App.IsNew)
            {
                if (!String.IsNullOrEmpty(defFile))
                {
                    if (System.IO.File.Exists(defFile))
                    {
                        try
                        {
                            System.IO.File.Delete(defFile);
                            // FileMode.Create after the delete gives an empty file to write into.
                            myStream = new FileStream(defFile, System.IO.FileMode.Create);
                        }
                        catch (SystemException exc)
                        {
                            Trace.WriteLine(exc.Message);
                            MessageBox.Show(exc.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            else if (App.IsNew)
            {
                SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                saveFileDialog1.DefaultExt = App.CSVFile;
                saveFileDialog1.Filter = App.CSVFormat;
                saveFileDialog1.FilterIndex = 1;

                // A cancelled dialog leaves App.IsNew true, so the next save asks again.
                if (saveFileDialog1.ShowDialog() == true)
                {
                    myStream = saveFileDialog1.OpenFile();
                    // Only the local name is updated; App.SaveDocumentDetails below receives it.
                    defFile = saveFileDialog1.FileName;
                    App.IsNew = false;
                }
            }
            if (myStream != null)
            {
                // Disposing the writer flushes the getData text and closes the stream.
                using (StreamWriter writer = new StreamWriter(myStream))
                {
                    writer.Write(getData());
                }

                myStream.Close();
                // The location list and document details are saved only after the file has been
                // written.
                if (!String.IsNullOrEmpty(LocationList.Text))
                {
                    saveLocationList();
                }

                // Receives the path just written: the stored name, or the one picked in the
                // dialog.
                App.SaveDocumentDetails(defFile);
            }
        }

    }
}
