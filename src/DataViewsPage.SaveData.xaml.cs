/*
 * Turns the readings in QuamerixDataCollection into comma-separated text made of a job-description
 * line, a header line, and one line per reading with thirteen values each followed by a comma,
 * then the serial number. getData returns that text and switches the thread culture to en-US while
 * building it. exportReadingsToCsv asks for a file itself, writes the same layout to it and
 * signals objevent whatever the outcome. Both start from the names in QuamerixData.ColumnsHeaders
 * and swap in resource headings, choosing Celsius or Fahrenheit ones from
 * Settings.Default.TemperatureInCelsius. saveLocationList keeps recently used job descriptions in
 * the user settings.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using NorlaDor.Properties;
using System.Drawing.Printing;
using Microsoft.Reporting.WinForms;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;

namespace NorlaDor
{
	internal partial class DataViewsPage : Page
	{
		String getData()
		{
			var invariant = new CultureInfo("en-US");
			// Numbers and dates are written as the save threads write them, in en-US.
			var userCulture = Thread.CurrentThread.CurrentCulture;
			// Anything formatted with the current culture while the text is built gets a '.'
			// decimal point. A decimal comma would split one value into two fields: in de-DE, 1.5
			// is written 1,5. The caller's culture is put back just before returning.
			Thread.CurrentThread.CurrentCulture = invariant;

			var colHeaders = QuamerixData.ColumnsHeaders.Split(',');
			var readings = new List<QuamerixData>(QuamerixDataCollection).ToArray();

			// The capacity guesses 14 fields of about 5 characters per reading, so 100 readings
			// reserve 7000 characters. The builder grows past this if needed, so the figure only
			// saves reallocations.
			var strBuilder = new StringBuilder(readings.Length * 14 * 5);

			strBuilder.Append("Job Description:").Append(",").Append(LocationList.Text);
			strBuilder.AppendLine();

			// Entries 0, 1, 4 and 5 to 12 are replaced by resource headings, while entries 2, 3
			// and any past 12 keep the text from ColumnsHeaders.
			colHeaders[0] = Properties.Resources.JobNumberHeading;
			colHeaders[1] = Properties.Resources.DateTimeHeading;
			colHeaders[4] = Properties.Resources.HeadingRH;
			if (Settings.Default.TemperatureInCelsius)
			{
				colHeaders[5] = Properties.Resources.TaiDegCHeading;
				colHeaders[6] = Properties.Resources.TdewDegCHeading;
				colHeaders[7] = Properties.Resources.TsIRDegCHeading;
				colHeaders[8] = Properties.Resources.TsDegCHeading;
				colHeaders[9] = Properties.Resources.EnthalpykiloJouleskgHeading;
				colHeaders[10] = Properties.Resources.ABSHumidityGramsPerkgHeading;
				colHeaders[11] = Properties.Resources.VapourPressureKiloPascalsHeading;
				colHeaders[12] = Properties.Resources.TdiffDegCHeading;
			}
			else
			{
				colHeaders[5] = Properties.Resources.TaiDegFHeading;
				colHeaders[6] = Properties.Resources.TdewDegFHeading;
				colHeaders[7] = Properties.Resources.TsIRDegFHeading;
				colHeaders[8] = Properties.Resources.TsDegFHeading;
				colHeaders[9] = Properties.Resources.EnthalpyBtuPerPoundHeading;
				colHeaders[10] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
				colHeaders[11] = Properties.Resources.VapourPressureInInchesOfMercury;
				colHeaders[12] = Properties.Resources.TdiffDegFHeading;
			}

			// Every header, the last one included, is followed by a comma, so the header line ends
			// in an empty field.
			for (int i = 0; i < colHeaders.Length; i++)
			{
				strBuilder.Append(colHeaders[i]).Append(",");
			}
			strBuilder.AppendLine();
			for (int i = 0; i < readings.Length; i++)
			{
				strBuilder.Append(readings[i].JobNumber).Append(",");
				// A null date still gets its separator on the next line, so the empty field keeps
				// the later values under their headers.
				if (readings[i].DATETIMEInStringFormat != null)
					strBuilder.Append(readings[i].DATETIMEInStringFormat);
				strBuilder.Append(",");
				strBuilder.Append(readings[i].Rel).Append(",");
				strBuilder.Append(readings[i].Wme).Append(",");
				strBuilder.Append(readings[i].Rh).Append(",");
				strBuilder.Append(readings[i].Tair).Append(",");
				strBuilder.Append(readings[i].Tdew).Append(",");
				strBuilder.Append(readings[i].TsIR).Append(",");
				strBuilder.Append(readings[i].Ts).Append(",");
				strBuilder.Append(readings[i].Enthalpy).Append(",");
				strBuilder.Append(readings[i].AbsHumidity).Append(",");
				strBuilder.Append(readings[i].VapourPressure).Append(",");
				strBuilder.Append(readings[i].Tdiff).Append(",");
				strBuilder.AppendLine(readings[i].SerialNo.ToString());
			}
			Thread.CurrentThread.CurrentCulture = userCulture;
			return strBuilder.ToString();
		}

		/// <summary>
		/// Keeps a most-recently-used list of job descriptions capped at ten. With ten entries, a
		/// new description is inserted at position 0, making eleven, and the last one is dropped. A
		/// description already listed is removed and reinserted at the front, so the count stays at
		/// ten. Save writes the list to the user settings.
		/// </summary>
		private void saveLocationList()
		{
			if (Settings.Default.LocationList == null)
				Settings.Default.LocationList = new StringCollection { LocationList.Text };
			else
			{
				Settings.Default.LocationList.Remove(LocationList.Text);
				Settings.Default.LocationList.Insert(0, LocationList.Text);
				if (Settings.Default.LocationList.Count > 10)
					Settings.Default.LocationList.RemoveAt(Settings.Default.LocationList.Count - 1);
			}
			Settings.Default.Save();
		}
		private void SaveAsButton_Click(object sender, RoutedEventArgs e)
		{
			SaveAsFile();
		}
		/// <summary>
		/// The object parameter fits a thread callback and is never read. Unlike getData, this
		/// method leaves the thread culture alone and passes en-US to each ToString call.
		/// </summary>
		private void exportReadingsToCsv(object state)
		{
			try
			{
				var enUSCulture = new CultureInfo("en-US");

				SaveFileDialog csvSaveFileDialog = new SaveFileDialog
				{
					DefaultExt = App.CSVFile,
					Filter = App.CSVFormat,
					FilterIndex = 1
				};

				// ShowDialog returns a nullable bool, and GetValueOrDefault turns null into false.
				// Only an explicit confirmation leads to a write; a cancel goes straight to
				// finally.
				if (csvSaveFileDialog.ShowDialog().GetValueOrDefault() == true)
				{
					var colHeaders = QuamerixData.ColumnsHeaders.Split(',');
					var readings = new List<QuamerixData>(QuamerixDataCollection).ToArray();

					var strBuilder = new StringBuilder(readings.Length * 14 * 5);

					// The description comes from the jobDescription field, not from the
					// LocationList box that getData reads.
					strBuilder.Append("Job Description:").Append(",").Append(jobDescription);
					strBuilder.AppendLine();

					// Headings are looked up by name. GetString returns null for a name the
					// resources lack, and appending null adds nothing, so that header is left
					// empty.
					colHeaders[0] = Properties.Resources.ResourceManager.GetString("JobNumberHeading");
					colHeaders[1] = Properties.Resources.ResourceManager.GetString("DateTimeHeading");
					colHeaders[4] = Properties.Resources.ResourceManager.GetString("HeadingRH");
					colHeaders[13] = Properties.Resources.ResourceManager.GetString("SerialNoHeading");
					if (Settings.Default.TemperatureInCelsius)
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

					for (int i = 0; i < colHeaders.Length - 1; i++)
					{
						strBuilder.Append(colHeaders[i]).Append(",");
					}
					strBuilder.AppendLine();
					for (int i = 0; i < readings.Length; i++)
					{
						// JobNumber is read through Value, so a reading without a job number
						// throws InvalidOperationException. The catch below reports it before any
						// file has been opened.
						strBuilder.Append(readings[i].JobNumber.Value.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						if (readings[i].DATETIMEInStringFormat != null)
							strBuilder.Append(readings[i].DATETIMEInStringFormat.ToString(enUSCulture));
						strBuilder.Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Rel.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Wme.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Rh.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Tair.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Tdew.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].TsIR.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Ts.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Enthalpy.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].AbsHumidity.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].VapourPressure.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.Append(readings[i].Tdiff.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						strBuilder.AppendLine(readings[i].SerialNo.ToString(enUSCulture));
					}

					// The file is opened only after the whole text is built. Disposing the writer
					// flushes the text and closes the underlying stream as well.
					System.IO.Stream objStream = csvSaveFileDialog.OpenFile();
					using (StreamWriter objWrt = new StreamWriter(objStream))
					{
						objWrt.Write(strBuilder.ToString());
						objWrt.Close();
					}
					objStream.Close();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Properties.Resources.MessageCaption, MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
			finally
			{
				// objevent is set on every path (confirmed, cancelled or failed), so whatever
				// waits on it is released once the export is over.
				objevent.Set();
			}
		}
	}
}
