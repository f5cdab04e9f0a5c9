/*
 * Two xUnit facts check the resource texts against the column counts and index constants of the
 * two readings. The first ties each comma-separated header list to its reading's column count and
 * order. The second pins the literal texts and the texts used as CSV cells.
 */
using System.Linq;
using NorlaDor.Properties;
using Xunit;

namespace NorlaDor.Tests
{
    /// <summary>
    /// The texts whose form the code relies on: openFile tells an H2 file from an MMS file by the
    /// header row's count and compares some headings and captions as literals.
    /// </summary>
    public class ResourceFormTests
    {
        [Fact]
        public void ColumnHeadersHaveOneNamePerColumnOfTheirReading()
        {
            string[] mms = Resources.ColumnHeaders.Split(',');
            string[] h2 = Resources.ColumnHeadersH.Split(',');
            Assert.Equal(QuamerixData.NumberOfColumns, mms.Length);
            Assert.Equal(QuamerixDataH.NumberOfColumns, h2.Length);
            // Names are trimmed first, so a whitespace-only name such as the middle one in "a, ,b"
            // also fails.
            Assert.DoesNotContain(mms.Concat(h2), name => name.Trim().Length == 0);
            // The H2 list must be the MMS list with the RelIndex and WmeIndex entries removed, in
            // the same order. With distinct, in-range indexes, H2 therefore has two fewer names.
            Assert.Equal(mms.Where((name, i) => i != QuamerixData.RelIndex && i != QuamerixData.WmeIndex), h2);
        }

        [Fact]
        public void TextsComparedAsLiteralsAndCsvCellsKeepTheirForm()
        {
            Assert.Equal("Tair(DegC)", Resources.TaiDegCHeading);
            // The Fahrenheit heading must differ so that matching the Celsius literal picks out a
            // single unit.
            Assert.NotEqual(Resources.TaiDegCHeading, Resources.TaiDegFHeading);
            Assert.Equal("Device is connected to PC", Resources.DeviceConnectedTOPC);
            string[] csvTexts =
            {
                Resources.JobNumberHeading, Resources.DateTimeHeading, Resources.HeadingRH, Resources.SerialNoHeading,
                Resources.TaiDegCHeading, Resources.TdewDegCHeading, Resources.TsIRDegCHeading, Resources.TsDegCHeading,
                Resources.TdiffDegCHeading, Resources.TaiDegFHeading, Resources.TdewDegFHeading, Resources.TsIRDegFHeading,
                Resources.TsDegFHeading, Resources.TdiffDegFHeading, Resources.EnthalpykiloJouleskgHeading,
                Resources.EnthalpyBtuPerPoundHeading, Resources.ABSHumidityGramsPerkgHeading,
                Resources.ABSHumidityGramsPerPoundHeading, Resources.VapourPressureKiloPascalsHeading,
                Resources.VapourPressureInInchesOfMercury, Resources.InvalidDataRepresentation,
                Resources.InvalidRelDataRepresentation
            };
            // A comma in any of these texts would be read as a cell separator in comma-separated
            // output.
            Assert.DoesNotContain(csvTexts, text => text.Contains(","));
            double number;
            // Padding is trimmed away first. A marker that parsed as a number could not be told
            // apart from a real reading.
            Assert.False(double.TryParse(Resources.InvalidDataRepresentation.Trim(), out number));
            Assert.False(double.TryParse(Resources.InvalidRelDataRepresentation.Trim(), out number));
        }
    }
}
