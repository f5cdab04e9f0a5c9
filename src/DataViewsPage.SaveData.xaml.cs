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
			Thread.CurrentThread.CurrentCulture = invariant;

			var arrDtst = QuamerixData.ColumnsHeaders.Split(',');
			var cmData = new List<QuamerixData>(QuamerixDataCollection).ToArray();

			var objRdr = new StringBuilder(cmData.Length * 14 * 5);

			objRdr.Append("Job Description:").Append(",").Append(LocationList.Text);
			objRdr.AppendLine();

			arrDtst[0] = Properties.Resources.JobNumberHeading;
			arrDtst[1] = Properties.Resources.DateTimeHeading;
			arrDtst[4] = Properties.Resources.HeadingRH;
			if (Settings.Default.TemperatureInCelsius)
			{
				arrDtst[5] = Properties.Resources.TaiDegCHeading;
				arrDtst[6] = Properties.Resources.TdewDegCHeading;
				arrDtst[7] = Properties.Resources.TsIRDegCHeading;
				arrDtst[8] = Properties.Resources.TsDegCHeading;
				arrDtst[9] = Properties.Resources.EnthalpykiloJouleskgHeading;
				arrDtst[10] = Properties.Resources.ABSHumidityGramsPerkgHeading;
				arrDtst[11] = Properties.Resources.VapourPressureKiloPascalsHeading;
				arrDtst[12] = Properties.Resources.TdiffDegCHeading;
			}
			else
			{
				arrDtst[5] = Properties.Resources.TaiDegFHeading;
				arrDtst[6] = Properties.Resources.TdewDegFHeading;
				arrDtst[7] = Properties.Resources.TsIRDegFHeading;
				arrDtst[8] = Properties.Resources.TsDegFHeading;
				arrDtst[9] = Properties.Resources.EnthalpyBtuPerPoundHeading;
				arrDtst[10] = Properties.Resources.ABSHumidityGramsPerPoundHeading;
				arrDtst[11] = Properties.Resources.VapourPressureInInchesOfMercury;
				arrDtst[12] = Properties.Resources.TdiffDegFHeading;
			}

			for (int i = 0; i < arrDtst.Length; i++)
			{
				objRdr.Append(arrDtst[i]).Append(",");
			}
			objRdr.AppendLine();
			for (int i = 0; i < cmData.Length; i++)
			{
				objRdr.Append(cmData[i].JobNumber).Append(",");
				if (cmData[i].DATETIMEInStringFormat != null)
					objRdr.Append(cmData[i].DATETIMEInStringFormat);
				objRdr.Append(",");
				objRdr.Append(cmData[i].Rel).Append(",");
				objRdr.Append(cmData[i].Wme).Append(",");
				objRdr.Append(cmData[i].Rh).Append(",");
				objRdr.Append(cmData[i].Tair).Append(",");
				objRdr.Append(cmData[i].Tdew).Append(",");
				objRdr.Append(cmData[i].TsIR).Append(",");
				objRdr.Append(cmData[i].Ts).Append(",");
				objRdr.Append(cmData[i].Enthalpy).Append(",");
				objRdr.Append(cmData[i].AbsHumidity).Append(",");
				objRdr.Append(cmData[i].VapourPressure).Append(",");
				objRdr.Append(cmData[i].Tdiff).Append(",");
				objRdr.AppendLine(cmData[i].SerialNo.ToString());
			}
			Thread.CurrentThread.CurrentCulture = userCulture;
			return objRdr.ToString();
		}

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
		private void threadcall(object dd)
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

				if (csvSaveFileDialog.ShowDialog().GetValueOrDefault() == true)
				{
					var arrDtst = QuamerixData.ColumnsHeaders.Split(',');
					var cmData = new List<QuamerixData>(QuamerixDataCollection).ToArray();

					var objRdr = new StringBuilder(cmData.Length * 14 * 5);

					objRdr.Append("Job Description:").Append(",").Append(jobDescription);
					objRdr.AppendLine();

					arrDtst[0] = Properties.Resources.ResourceManager.GetString("JobNumberHeading");
					arrDtst[1] = Properties.Resources.ResourceManager.GetString("DateTimeHeading");
					arrDtst[4] = Properties.Resources.ResourceManager.GetString("HeadingRH");
					arrDtst[13] = Properties.Resources.ResourceManager.GetString("SerialNoHeading");
					if (Settings.Default.TemperatureInCelsius)
					{
						arrDtst[5] = Properties.Resources.ResourceManager.GetString("TaiDegCHeading");
						arrDtst[6] = Properties.Resources.ResourceManager.GetString("TdewDegCHeading");
						arrDtst[7] = Properties.Resources.ResourceManager.GetString("TsIRDegCHeading");
						arrDtst[8] = Properties.Resources.ResourceManager.GetString("TsDegCHeading");
						arrDtst[9] = Properties.Resources.ResourceManager.GetString("EnthalpykiloJouleskgHeading");
						arrDtst[10] = Properties.Resources.ResourceManager.GetString("ABSHumidityGramsPerkgHeading");
						arrDtst[11] = Properties.Resources.ResourceManager.GetString("VapourPressureKiloPascalsHeading");
						arrDtst[12] = Properties.Resources.ResourceManager.GetString("TdiffDegCHeading");
					}
					else
					{
						arrDtst[5] = Properties.Resources.ResourceManager.GetString("TaiDegFHeading");
						arrDtst[6] = Properties.Resources.ResourceManager.GetString("TdewDegFHeading");
						arrDtst[7] = Properties.Resources.ResourceManager.GetString("TsIRDegFHeading");
						arrDtst[8] = Properties.Resources.ResourceManager.GetString("TsDegFHeading");
						arrDtst[9] = Properties.Resources.ResourceManager.GetString("EnthalpyBtuPerPoundHeading");
						arrDtst[10] = Properties.Resources.ResourceManager.GetString("ABSHumidityGramsPerPoundHeading");
						arrDtst[11] = Properties.Resources.ResourceManager.GetString("VapourPressureInInchesOfMercury");
						arrDtst[12] = Properties.Resources.ResourceManager.GetString("TdiffDegFHeading");
					}

					for (int i = 0; i < arrDtst.Length - 1; i++)
					{
						objRdr.Append(arrDtst[i]).Append(",");
					}
					objRdr.AppendLine();
					for (int i = 0; i < cmData.Length; i++)
					{
						objRdr.Append(cmData[i].JobNumber.Value.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						if (cmData[i].DATETIMEInStringFormat != null)
							objRdr.Append(cmData[i].DATETIMEInStringFormat.ToString(enUSCulture));
						objRdr.Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Rel.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Wme.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Rh.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Tair.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Tdew.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].TsIR.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Ts.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Enthalpy.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].AbsHumidity.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].VapourPressure.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.Append(cmData[i].Tdiff.ToString(enUSCulture)).Append(','.ToString(enUSCulture));
						objRdr.AppendLine(cmData[i].SerialNo.ToString(enUSCulture));
					}

					System.IO.Stream objStream = csvSaveFileDialog.OpenFile();
					using (StreamWriter objWrt = new StreamWriter(objStream))
					{
						objWrt.Write(objRdr.ToString());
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
				objevent.Set();
			}
		}
	}
}
