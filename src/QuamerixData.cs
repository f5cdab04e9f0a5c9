/*
 * Holds one record of fourteen columns: a job number, a date, eleven nullable numeric readings and
 * a serial number string, with constants giving each column's position in a row. Records are built
 * from separate values, from a row array read through those constants, or by copying another
 * record. Every constructor also fixes a date display string, in a format chosen by the
 * TemperatureInCelsius setting, using the current time when no date is given. Readings are read
 * and written as strings: a stored value at or below ERROR_VALUES.CALC_ERR_CHK reads back as
 * invalid-data resource text, and writing that text stores a negative sentinel.
 */
using System;

namespace NorlaDor
{
    /// <summary>
    /// Quamerix record creation
    /// </summary>
    internal class QuamerixData
    {
        /// <summary>
        /// Number of columns 14 including SerialNo
        /// rel=2,wme=3,Rh=4,Tair=5,Tdew=6,TsIR=7,Ts=8,Enthalpy=9,AbsHumidity=10,V.Pressure=11,Tdiff=12,SerialNo=13 
        /// </summary>
        internal const int NumberOfColumns = 14;

        /// <summary>
        /// Jobnumber index is 0
        /// </summary>
		internal const int JobNumberIndex = 0;
        /// <summary>
        /// Date index is 1
        /// </summary>
		internal const int DateIndex = 1;
        /// <summary>
        /// Rel index is 2
        /// </summary>
		internal const int RelIndex = 2;
        /// <summary>
        /// WME index is 3
        /// </summary>
		internal const int WmeIndex = 3;
        /// <summary>
        /// Rh index is 4
        /// </summary>
        internal const int RhIndex = 4;
        /// <summary>
        /// Tair index is 5
        /// </summary>
		internal const int TairIndex = 5;
        /// <summary>
        /// Tdew index is 6
        /// </summary>
		internal const int TdewIndex = 6;
        /// <summary>
        /// TsIR index is 7
        /// </summary>
		internal const int TsIRIndex = 7;
        /// <summary>
        /// Ts indes is 8
        /// </summary>
		internal const int TsIndex = 8;
        /// <summary>
        /// Enthalpy index is 9
        /// </summary>
		internal const int EnthalpyIndex = 9;
        /// <summary>
        /// AbsHumidity index is 10
        /// </summary>
		internal const int AbsHumidityIndex = 10;
        /// <summary>
        /// VApourpressure index is 11
        /// </summary>
		internal const int VapourPressureIndex = 11;
        /// <summary>
        /// Tdiff index is 12
        /// </summary>
		internal const int TdiffIndex = 12;
        /// <summary>
        /// Serialno index is 13
        /// </summary>
		internal const int SerialNoIndex = 13;

        /// <summary>
        /// jobnumber
        /// </summary>
        private double? jobNumber;

        /// <summary>
        /// datetime in string format
        /// </summary>
		private string DateTimeInStringFormat;

        /// <summary>
        /// RH
        /// </summary>
        private double? rel;

        /// <summary>
        /// WME
        /// </summary>
        private double? wme;

        /// <summary>
        /// RH
        /// </summary>
        private double? rh;

        /// <summary>
        /// Tair
        /// </summary>
        private double? tair;

        /// <summary>
        /// Tdew
        /// </summary>
        private double? tdew;

        /// <summary>
        /// TsIR
        /// </summary>
        private double? tsIR;

        /// <summary>
        /// Ts
        /// </summary>
        private double? ts;

        /// <summary>
        /// Enthalpy
        /// </summary>
        private double? enthalpy;

        /// <summary>
        /// Abs. Humidity
        /// </summary>
        private double? absHumidity;

        /// <summary>
        /// vapourpressure
        /// </summary>
        private double? vapourpressure;

        /// <summary>
        /// Tdiff
        /// </summary>
        private double? tdiff;

        /// <summary>
        /// serialno
        /// </summary>
        private string serialno;

        /// <summary>
        /// datetime in datetime format
        /// </summary>
        private DateTime? date;

        /// <summary>
        /// Columns Headers As String
        /// rel=2,wme=3,Rh=4,Tair=5,Tdew=6,TsIR=7,Ts=8,Enthalpy=9,AbsHumidity=10,V.Pressure=11,Tdiff=12,SerialNo=13 
        /// </summary>
        internal static string ColumnsHeaders = Properties.Resources.ColumnHeaders;

        /// <summary>
        /// Default Constructor
        /// </summary>
        internal QuamerixData()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal QuamerixData(double? jobNumber, DateTime? date, double? rel, double? wme, double? rh, double? tair, double? tdew, double? tsIR, double? ts, double? enthalpy, double? twetBulb,
            double? absHumidity, double? vapourpressure, double? tdiff, string serialno)
        {
            // Stores each argument in its matching field with no range or sentinel checks, so a
            // value at or below ERROR_VALUES.CALC_ERR_CHK passed here later reads back as the
            // invalid-data text through the string properties.
            this.jobNumber = jobNumber;
            this.date = date;
            this.rel = rel;
            this.wme = wme;
            this.rh = rh;
            this.tair = tair;
            this.tdew = tdew;
            this.tsIR = tsIR;
            this.ts = ts;
            this.serialno = serialno;
            this.enthalpy = enthalpy;
            this.absHumidity = absHumidity;
            this.tdiff = tdiff;
            this.vapourpressure = vapourpressure;

            // The date display string is built once here, and afterwards only the
            // DATETIMEInStringFormat setter changes it. When TemperatureInCelsius is set, the
            // resource format with the _Metric suffix is used, otherwise the plain one, so the
            // same date can print differently depending on that setting.
            if (date.HasValue)
            {
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    DateTimeInStringFormat = date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                }
                else
                {
                    DateTimeInStringFormat = date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                }
            }
            else
            {
                // With no date, the string holds the local time at construction while the date
                // field stays null, so the display string and the stored date do not agree.
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    DateTimeInStringFormat = DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                }
                else
                {
                    DateTimeInStringFormat = DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
		internal QuamerixData(DateTime? date, string serialNo, double?[] data)
        {
            // Fills fields from a row laid out by the index constants; positions DateIndex and
            // SerialNoIndex are not read, because the date and serial come from the other
            // arguments. The highest index read is TdiffIndex, 12, so the array needs at least 13
            // entries: a shorter one throws IndexOutOfRangeException and a null one throws
            // NullReferenceException. Example: data[5] = 21.4 becomes Tair, read back as "21.4"
            // under a culture with a dot decimal separator.
            this.date = date;
            this.rel = data[RelIndex];
            this.wme = data[WmeIndex];
            this.rh = data[RhIndex];
            this.tair = data[TairIndex];
            this.tdew = data[TdewIndex];
            this.tsIR = data[TsIRIndex];
            this.enthalpy = data[EnthalpyIndex];
            this.tdiff = data[TdiffIndex];
            this.serialno = serialNo;
            this.absHumidity = data[AbsHumidityIndex];
            this.jobNumber = data[JobNumberIndex];
            this.ts = data[TsIndex];
            this.vapourpressure = data[VapourPressureIndex];

            // Same date-string rule as the value constructor: the given date in the setting's
            // format, or the current local time when date is null.
            if (date.HasValue)
            {
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    DateTimeInStringFormat = date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                }
                else
                {
                    DateTimeInStringFormat = date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                }
            }
            else
            {
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    DateTimeInStringFormat = DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                }
                else
                {
                    DateTimeInStringFormat = DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                }
            }
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        internal QuamerixData(QuamerixData quamerixData)
        {
            // Copies every field from the source record; a null source throws
            // NullReferenceException at this first access.
            this.date = quamerixData.date;
            this.rel = quamerixData.rel;
            this.wme = quamerixData.wme;
            this.rh = quamerixData.rh;
            this.tair = quamerixData.tair;
            this.tdew = quamerixData.tdew;
            this.tsIR = quamerixData.tsIR;
            this.ts = quamerixData.ts;
            this.tdiff = quamerixData.tdiff;
            this.serialno = quamerixData.serialno;
            this.enthalpy = quamerixData.enthalpy;
            this.absHumidity = quamerixData.absHumidity;
            this.jobNumber = quamerixData.jobNumber;
            this.vapourpressure = quamerixData.vapourpressure;

            // The date string is rebuilt rather than copied. A string assigned through
            // DATETIMEInStringFormat on the source is therefore lost, the copy follows the
            // TemperatureInCelsius setting at copy time, and a source with a null date gets the
            // time of copying.
            if (quamerixData.date.HasValue)
            {
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    DateTimeInStringFormat = quamerixData.date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                }
                else
                {
                    DateTimeInStringFormat = quamerixData.date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                }
            }
            else
            {
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    DateTimeInStringFormat = DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                }
                else
                {
                    DateTimeInStringFormat = DateTime.Now.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
                }
            } 
        }

        /// <summary>
        /// Job number
        /// </summary>
        public double? JobNumber
        {
            get
            {
                // The job number is kept as a nullable number with no sentinel or text handling,
                // unlike the readings below.
                return this.jobNumber;
            }
            set
            {
                this.jobNumber = value;
            } // set()
        } // JobNumber

        /// <summary>
        /// Exposes the preformatted date string; assigning it replaces only the string and leaves
        /// the date field untouched, so the two can describe different moments.
        /// </summary>
        public string DATETIMEInStringFormat
        {
            get
            {
                return this.DateTimeInStringFormat;
            }
            set
            {
                this.DateTimeInStringFormat = value;
            } // set()
        } // DATETIME


        /// <summary>
        /// Rel
        /// </summary>
        public string Rel
        {
            get
            {
                // A null reading fails this comparison, because a lifted comparison with null
                // yields false, and falls through to ToString, which returns an empty string for
                // an empty nullable. A stored value at or below ERROR_VALUES.CALC_ERR_CHK returns
                // the Rel-specific invalid-data resource text instead of a number.
                if (this.rel <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidRelDataRepresentation.Trim();
                }

                return this.rel.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidRelDataRepresentation.Trim())
                {
                    // Writing the exact trimmed Rel invalid-data text stores the sentinel -32765;
                    // the getter shows that text again only if -32765 is at or below
                    // ERROR_VALUES.CALC_ERR_CHK.
                    this.rel = -32765;
                }
                else
                {
                    this.rel = Convert.ToDouble(value);
                }

            } // set()
        } // Rel

        /// <summary>
        /// WME
        /// </summary>
        public string Wme
        {
            get
            {
                // Wme and every reading after it share the general InvalidDataRepresentation text,
                // whereas Rel uses its own resource.
                if (this.wme <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.wme.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    // Wme stores -32765, the same sentinel as Rel.
                    this.wme = -32765;
                }
                else
                {
                    this.wme = Convert.ToDouble(value);
                }

            } // set()
        } // Wme

        /// <summary>
        /// Rh
        /// </summary>
        public string Rh
        {
            get
            {
                if (this.rh <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.rh.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    // Rh stores -32768; the sentinels differ from reading to reading, but each
                    // getter tests against the same ERROR_VALUES.CALC_ERR_CHK threshold.
                    this.rh = -32768;
                }
                else
                {
                    this.rh = Convert.ToDouble(value);
                }

            } // set()
        } // Rh

        /// <summary>
        /// Tair
        /// </summary>
        public string Tair
        {
            get
            {
                if (this.tair <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.tair.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    // Tair stores -32766, the sentinel shared with TsIR, Ts and Tdiff.
                    this.tair = -32766;
                }
                else
                {
                    this.tair = Convert.ToDouble(value);
                }

            } // set()
        } // Tair

        /// <summary>
        /// Tdew
        /// </summary>
        public string Tdew
        {
            get
            {
                if (this.tdew <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.tdew.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    // Tdew stores -32760, the highest sentinel used here; it reads back as the
                    // invalid-data text only when it is at or below ERROR_VALUES.CALC_ERR_CHK.
                    this.tdew = -32760;
                }
                else
                {
                    this.tdew = Convert.ToDouble(value);
                }

            } // set()
        } // Tdew

        /// <summary>
        /// TsIR
        /// </summary>
        public string TsIR
        {
            get
            {
                if (this.tsIR <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.tsIR.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    this.tsIR = -32766;
                }
                else
                {
                    this.tsIR = Convert.ToDouble(value);
                }

            } // set()
        } // TsIR

        /// <summary>
        /// Ts
        /// </summary>
        public string Ts
        {
            get
            {
                if (this.ts <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.ts.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    this.ts = -32766;
                }
                else
                {
                    this.ts = Convert.ToDouble(value);
                }

            } // set()
        } // Ts

        /// <summary>
        /// Enthalpy
        /// </summary>
        public string Enthalpy
        {
            get
            {
                if (this.enthalpy <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.enthalpy.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    // Enthalpy stores -32768, as do Rh and VapourPressure.
                    this.enthalpy = -32768;
                }
                else
                {
                    this.enthalpy = Convert.ToDouble(value);
                }

            } // set()
        } // Enthalpy

        /// <summary>
        /// AbsHumidity
        /// </summary>
        public string AbsHumidity
        {
            get
            {
                if (this.absHumidity <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.absHumidity.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    // AbsHumidity stores -32764, a sentinel no other reading here uses.
                    this.absHumidity = -32764;
                }
                else
                {
                    this.absHumidity = Convert.ToDouble(value);
                }

            } // set()
        } // AbsHumidity

        /// <summary>
        /// VapourPressure
        /// </summary>
        public string VapourPressure
        {
            get
            {
                if (this.vapourpressure <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.vapourpressure.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    this.vapourpressure = -32768;
                }
                else
                {
                    this.vapourpressure = Convert.ToDouble(value);
                }

            } // set()
        } // VapourPressure

        /// <summary>
        /// Tdiff
        /// </summary>
        public string Tdiff
        {
            get
            {
                if (this.tdiff <= (int)ERROR_VALUES.CALC_ERR_CHK)
                {
                    return Properties.Resources.InvalidDataRepresentation.Trim();
                }

                return this.tdiff.ToString();
            }
            set
            {
                // Set Invalid data representation for value
                if (value == Properties.Resources.InvalidDataRepresentation.Trim())
                {
                    this.tdiff = -32766;
                }
                else
                {
                    this.tdiff = Convert.ToDouble(value);
                }

            } // set()
        } // Tdiff

        /// <summary>
        /// SerialNo
        /// </summary>
        public string SerialNo
        {
            get
            {
                // The serial number passes through as text with no invalid-data check, so null
                // stays null.
                return this.serialno;
            }
            set
            {
                this.serialno = value;
            } // set()
        } // SerialNo

        /// <summary>
        /// Check whether the column is Temperature Column
        /// </summary>
        internal static bool IsTemperatureColumn(int column)
        {
            // Returns true only for the indices of Tair, Tdew, TsIR, Ts and Tdiff (5, 6, 7, 8 and
            // 12). For example, 9 (Enthalpy) and 4 (Rh) return false, as does any index outside 0
            // to 13. These indices belong to this class's layout and differ from QuamerixDataH's.
            return column == TairIndex || column == TdewIndex || column == TsIndex || column == TdiffIndex || column == TsIRIndex;
        }

    } // class QuamerixData
} // namespace NorlaDor
