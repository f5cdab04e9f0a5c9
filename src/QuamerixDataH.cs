/*
 * Holds one record of twelve columns: a job number, a date, nine nullable numeric readings and a
 * serial number string. This is the QuamerixData layout without the Rel and Wme columns, so every
 * later reading sits two positions earlier, with Tair at 3 instead of 5. Constructors take
 * separate values, a row array or another record, and each fixes a date display string from the
 * given date, or the current time when none, in the format chosen by TemperatureInCelsius.
 * Readings are read and written as strings, with resource text standing for stored values at or
 * below ERROR_VALUES.CALC_ERR_CHK.
 */
using System;

namespace NorlaDor
{
    /// <summary>
    /// Quamerix record creation
    /// </summary>
    internal class QuamerixDataH
    {
        /// <summary>
        /// Number of columns 12 including SerialNo
        /// Rh=2,Tair=3,Tdew=4,TsIR=5,Ts=6,Enthalpy=7,AbsHumidity=8,V.Pressure=9,Tdiff=10,SerialNo=11 
        /// </summary>
        internal const int NumberOfColumns = 12;

        /// <summary>
        /// Jobnumber index is 0
        /// </summary>
		internal const int JobNumberIndex = 0;
        /// <summary>
        /// Date index is 1
        /// </summary>
		internal const int DateIndex = 1;
        /// <summary>
        /// Rh index is 2
        /// </summary>
        internal const int RhIndex = 2;
        /// <summary>
        /// Tair index is 3
        /// </summary>
		internal const int TairIndex = 3;
        /// <summary>
        /// Tdew index is 4
        /// </summary>
		internal const int TdewIndex = 4;
        /// <summary>
        /// TsIR index is 5
        /// </summary>
		internal const int TsIRIndex = 5;
        /// <summary>
        /// Ts indes is 6
        /// </summary>
		internal const int TsIndex = 6;
        /// <summary>
        /// Enthalpy index is 7
        /// </summary>
		internal const int EnthalpyIndex = 7;
        /// <summary>
        /// AbsHumidity index is 8
        /// </summary>
		internal const int AbsHumidityIndex = 8;
        /// <summary>
        /// VApourpressure index is 9
        /// </summary>
		internal const int VapourPressureIndex = 9;
        /// <summary>
        /// Tdiff index is 10
        /// </summary>
		internal const int TdiffIndex = 10;
        /// <summary>
        /// Serialno index is 11
        /// </summary>
		internal const int SerialNoIndex = 11;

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
        /// Rh=2,Tair=3,Tdew=4,TsIR=5,Ts=6,Enthalpy=7,AbsHumidity=8,V.Pressure=9,Tdiff=10,SerialNo=11 
        /// </summary>
        internal static string ColumnsHeadersH = Properties.Resources.ColumnHeadersH;

        /// <summary>
        /// Default Constructor
        /// </summary>
        internal QuamerixDataH()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal QuamerixDataH(double? jobNumber, DateTime? date,  double? rh, double? tair, double? tdew, double? tsIR, double? ts, double? enthalpy, double? twetBulb,
            double? absHumidity, double? vapourpressure, double? tdiff, string serialno)
        {
            // Stores the arguments with no range or sentinel checks; a value at or below
            // ERROR_VALUES.CALC_ERR_CHK given here later reads back as the invalid-data text.
            this.jobNumber = jobNumber;
            this.date = date;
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

            // When TemperatureInCelsius is set, the _Metric date format resource is used,
            // otherwise the plain one. The string is built once here, and only the
            // DATETIMEInStringFormat setter changes it afterwards.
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
                // A null date leaves the date field null while the string shows the local time of
                // construction.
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
		internal QuamerixDataH(DateTime? date, string serialNo, double?[] data)
        {
            // Reads the row by this class's index constants, so a row laid out for QuamerixData
            // would put its Rel and Wme values into Rh and Tair. Indices 1 and 11 are skipped
            // because the date and serial come from the arguments. The highest index read is
            // TdiffIndex, 10, so the array needs at least 11 entries or IndexOutOfRangeException
            // is thrown. Example: data[3] = 20.5 becomes Tair.
            this.date = date;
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

            // Same date-string rule as the value constructor: the given date, or the current local
            // time when it is null.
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
        internal QuamerixDataH(QuamerixDataH quamerixDataH)
        {
            // Copies every field; a null source throws NullReferenceException at this first
            // access.
            this.date = quamerixDataH.date;
            this.rh = quamerixDataH.rh;
            this.tair = quamerixDataH.tair;
            this.tdew = quamerixDataH.tdew;
            this.tsIR = quamerixDataH.tsIR;
            this.ts = quamerixDataH.ts;
            this.tdiff = quamerixDataH.tdiff;
            this.serialno = quamerixDataH.serialno;
            this.enthalpy = quamerixDataH.enthalpy;
            this.absHumidity = quamerixDataH.absHumidity;
            this.jobNumber = quamerixDataH.jobNumber;
            this.vapourpressure = quamerixDataH.vapourpressure;

            // The date string is recomputed instead of copied. A string set through
            // DATETIMEInStringFormat on the source is dropped, the current TemperatureInCelsius
            // setting applies, and a null date yields the time of copying.
            if (quamerixDataH.date.HasValue)
            {
                if (Properties.Settings.Default.TemperatureInCelsius)
                {
                    DateTimeInStringFormat = quamerixDataH.date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds_Metric);
                }
                else
                {
                    DateTimeInStringFormat = quamerixDataH.date.Value.ToString(Properties.Resources.DateTimeCustomFormatWithoutSeconds);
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
                return this.jobNumber;
            }
            set
            {
                this.jobNumber = value;
            } // set()
        } // JobNumber

        /// <summary>
        /// Setting this replaces only the display string; the date field keeps its value, so the
        /// two may disagree.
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
        /// Rh
        /// </summary>
        public string Rh
        {
            get
            {
                // A null Rh fails the lifted comparison and falls through to ToString, which gives
                // an empty string. Only a stored number at or below ERROR_VALUES.CALC_ERR_CHK
                // returns the invalid-data text. Numbers are formatted with the current culture.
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
                    // Writing the exact trimmed invalid-data text stores -32768; the getter turns
                    // it back into that text only if -32768 is at or below
                    // ERROR_VALUES.CALC_ERR_CHK.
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
                    // Tair stores -32766, the sentinel also used by TsIR, Ts and Tdiff.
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
                    // Tdew stores -32760, the highest sentinel in this class.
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
                    // AbsHumidity stores -32764, which no other reading here uses.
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
                // The serial number text passes through unchanged, with no invalid-data handling.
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
            // True only for the Tair, Tdew, TsIR, Ts and Tdiff positions of this layout (3, 4, 5,
            // 6 and 10). For example, 7 (Enthalpy) returns false, and 8, a temperature column in
            // QuamerixData, is AbsHumidity here and also returns false.
            return column == TairIndex || column == TdewIndex || column == TsIndex || column == TdiffIndex || column == TsIRIndex;
        }

    } // class QuamerixDataH
} // namespace NorlaDor
