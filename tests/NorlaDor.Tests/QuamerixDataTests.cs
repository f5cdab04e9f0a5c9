/*
 * Pins how QuamerixData and QuamerixDataH turn readings into text: the date layout for each unit
 * setting and its round trip, the invalid markers the properties take and give back, which columns
 * count as temperatures, and which meter values become the marker. The unit setting and the thread
 * culture are process-wide. Each test therefore starts in en-US, and Dispose puts both back; xUnit
 * makes and disposes a new instance for each test.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using NorlaDor.Properties;
using Xunit;

namespace NorlaDor.Tests
{
    public class QuamerixDataTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the caller's
        /// setting and culture before the switch to en-US.
        /// </summary>
        private readonly bool celsius = Settings.Default.TemperatureInCelsius;
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

        public QuamerixDataTests()
        {
            // App.setCulture sets the culture from App.config the same way.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        /// <summary>
        /// Restoring the values in memory is enough, since nothing here calls Save.
        /// </summary>
        public void Dispose()
        {
            Settings.Default.TemperatureInCelsius = celsius;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Day 5 and month 3 differ and the hour is past noon. The expected strings therefore show
        /// which field comes first and whether a 12-hour clock is used.
        /// </summary>
        private static readonly DateTime Reading = new DateTime(2024, 3, 5, 14, 7, 0);

        [Fact]
        public void DateTextIsDayFirstWith24HoursInMetricAndMonthFirstWithAmPmInImperial()
        {
            Settings.Default.TemperatureInCelsius = true;
            // QuamerixDataH takes two fewer leading numbers but formats the date the same way.
            Assert.Equal("05/03/2024 14:07", new QuamerixData(1, Reading, 0, 0, 50, 20, 9, 19, 19, 39, null, 7, 1.2, 1, "S1").DATETIMEInStringFormat);
            Assert.Equal("05/03/2024 14:07", new QuamerixDataH(1, Reading, 50, 20, 9, 19, 19, 39, null, 7, 1.2, 1, "S1").DATETIMEInStringFormat);

            Settings.Default.TemperatureInCelsius = false;
            Assert.Equal("03/05/2024 02:07 PM", new QuamerixData(1, Reading, 0, 0, 50, 68, 48, 66, 66, 17, null, 50, 0.4, 2, "S1").DATETIMEInStringFormat);
            Assert.Equal("03/05/2024 02:07 PM", new QuamerixDataH(1, Reading, 50, 68, 48, 66, 66, 17, null, 50, 0.4, 2, "S1").DATETIMEInStringFormat);
        }

        [Fact]
        public void DateTextRoundTripsThroughTheFormatThatParsesItBack()
        {
            Settings.Default.TemperatureInCelsius = true;
            string metric = new QuamerixData(1, Reading, 0, 0, 50, 20, 9, 19, 19, 39, null, 7, 1.2, 1, "S1").DATETIMEInStringFormat;
            // The reading's seconds are zero, so a format without seconds still parses back to
            // exactly the same DateTime.
            Assert.Equal(Reading, DateTime.ParseExact(metric, Resources.DateTimeCustomFormatWithoutSeconds_Metric, CultureInfo.CurrentCulture));

            Settings.Default.TemperatureInCelsius = false;
            string imperial = new QuamerixData(1, Reading, 0, 0, 50, 20, 9, 19, 19, 39, null, 7, 1.2, 1, "S1").DATETIMEInStringFormat;
            Assert.Equal(Reading, DateTime.ParseExact(imperial, Resources.DateTimeCustomFormatWithoutSeconds, CultureInfo.CurrentCulture));
        }

        [Fact]
        public void EveryReadingTakesAndGivesBackTheInvalidMarker()
        {
            // The resource marker is trimmed before use, and every setter must give back exactly
            // that trimmed text.
            string invalid = Resources.InvalidDataRepresentation.Trim();
            var data = new QuamerixData();
            data.Wme = invalid;
            data.Rh = invalid;
            data.Tair = invalid;
            data.Tdew = invalid;
            data.TsIR = invalid;
            data.Ts = invalid;
            data.Enthalpy = invalid;
            data.AbsHumidity = invalid;
            data.VapourPressure = invalid;
            data.Tdiff = invalid;
            Assert.All(new[] { data.Wme, data.Rh, data.Tair, data.Tdew, data.TsIR, data.Ts, data.Enthalpy, data.AbsHumidity, data.VapourPressure, data.Tdiff },
                text => Assert.Equal(invalid, text));

            var dataH = new QuamerixDataH();
            dataH.Rh = invalid;
            dataH.Tair = invalid;
            dataH.Tdew = invalid;
            dataH.TsIR = invalid;
            dataH.Ts = invalid;
            dataH.Enthalpy = invalid;
            dataH.AbsHumidity = invalid;
            dataH.VapourPressure = invalid;
            dataH.Tdiff = invalid;
            Assert.All(new[] { dataH.Rh, dataH.Tair, dataH.Tdew, dataH.TsIR, dataH.Ts, dataH.Enthalpy, dataH.AbsHumidity, dataH.VapourPressure, dataH.Tdiff },
                text => Assert.Equal(invalid, text));
        }

        [Fact]
        public void RelHasItsOwnInvalidMarker()
        {
            var data = new QuamerixData();
            data.Rel = Resources.InvalidRelDataRepresentation.Trim();
            Assert.Equal(Resources.InvalidRelDataRepresentation.Trim(), data.Rel);
            // Rel rejects the general marker with FormatException. It takes numbers and its own
            // marker, not arbitrary text.
            Assert.Throws<FormatException>(() => data.Rel = Resources.InvalidDataRepresentation.Trim());
        }

        [Fact]
        public void TemperatureColumnsAreTheTemperaturesOfEachLayoutDewPointIncluded()
        {
            int[] mms = Enumerable.Range(0, QuamerixData.NumberOfColumns).Where(QuamerixData.IsTemperatureColumn).ToArray();
            int[] h2 = Enumerable.Range(0, QuamerixDataH.NumberOfColumns).Where(QuamerixDataH.IsTemperatureColumn).ToArray();
            // Assert.Equal compares sequences in order, so the five indices must also rise in the
            // order Tair, Tdew, TsIR, Ts, Tdiff.
            Assert.Equal(new[] { QuamerixData.TairIndex, QuamerixData.TdewIndex, QuamerixData.TsIRIndex, QuamerixData.TsIndex, QuamerixData.TdiffIndex }, mms);
            Assert.Equal(new[] { QuamerixDataH.TairIndex, QuamerixDataH.TdewIndex, QuamerixDataH.TsIRIndex, QuamerixDataH.TsIndex, QuamerixDataH.TdiffIndex }, h2);
        }

        [Fact]
        public void ValidReadingsAndFaultCodesFromTheMeter()
        {
            // By position, Rel is 12.5, Rh is -32767, Tair is 21.5, Tdew is -32758 and TsIR is
            // -32757. Rh and Tdew come back as the invalid marker, while -32757 stays a number.
            // Under en-US, 12.5 prints as 12.5.
            var data = new QuamerixData(1, Reading, 12.5, 30, -32767, 21.5, -32758, -32757, 19, 39, null, 7, 1.2, 1, "S1");
            Assert.Equal(12.5.ToString(), data.Rel);
            Assert.Equal(Resources.InvalidDataRepresentation.Trim(), data.Rh);
            Assert.Equal(21.5.ToString(), data.Tair);
            Assert.Equal(Resources.InvalidDataRepresentation.Trim(), data.Tdew);
            Assert.Equal((-32757).ToString(), data.TsIR);
        }
    }
}
