/*
 * Declares shared constants: one process-wide mutable field and several enums for humidity units,
 * UI event and view selection, serial exchange outcomes, sentinel error readings and hardware
 * error codes. Most enums take implicit sequential values, so their numbers depend on the order in
 * which members are declared.
 */
namespace NorlaDor
{
    public static class GlobalClass
    {
        /// <summary>
        /// Static and starting as null, so every reader shares one value and must handle null until
        /// some code assigns it.
        /// </summary>
        public static string targetDir = null;


    }
    enum HumidityCalculationUnit
    {
        /// <summary>
        /// With no explicit values, DewPoint is 0 and VapourPressure is 4; reordering members
        /// changes the stored numbers.
        /// </summary>
        DewPoint,
        PPMw, 
        GrainsPerPound,
        GrainsPerKg,
        VapourPressure
    }
    enum EventsId
    {
        HomePage=0,
        /// <summary>
        /// Counting on from HomePage=0, this is 1 and ApplicationSettingsWindow is 3.
        /// </summary>
        DataViewsPageCreateNewDocument,
        DataViewsPageCreateOpenExistingDocument,
        ApplicationSettingsWindow,
        HardwareSettingsWindow
    }

    enum Views
    {
        DataView,
        GraphView,
        ReportView
    }

    enum SerialData
    {
        /// <summary>
        /// As member 0, this is the value of an unassigned SerialData field.
        /// </summary>
        NoCommunication,
        Success,
        Error,
        ResponseError
    }

    enum ERROR_VALUES
    {
        /* Humidity Errors.
        */
        RH_FAULT = -32768,
        /// <summary>
        /// The codes run contiguously from -32768, which is short.MinValue, up to -32757, so each
        /// fits in a signed 16-bit value.
        /// </summary>
        RH_OVERRANGE = -32767,
        TEMP_FAULT = -32766,
        WME_FAULT = -32765,
        ABS_HUMID_ERROR = -32764,
        CCAP_DATA_ERROR = -32763,
        RH_UNDERRANGE = -32762,
        TEMP_UNDERRANGE = -32761,
        DEWPOINT_FAULT = -32760,
        SURF_TEMP_UNDERRANGE = -32759,

        /* Other Errors
        */
        CALC_ERR_CHK = -32758,
        BATTERY_FAULT = -32757
    };
    enum HWErrorCodes
    {
        NO_ERROR = 0,
        /// <summary>
        /// Counting on from NO_ERROR = 0, this is 1 and the last member is 58; inserting a member
        /// shifts every later code.
        /// </summary>
        ERR_EEPROM_FAIL,
        ERR_CAL_FAIL,
        ERR_CAL_OOR,
        ERR_BAT,
        ERR_I2C1_NAK,
        ERR_I2C1_BUS,
        ERR_I2C1_VER,
        ERR_ADC,
        ERR_I2C_SIG,
        ERR_UART_OE,
        ERR_MEMORY_FULL,
        ERR_DOGBITE,
        ERR_USB_BUS_ERR,
        ERR_RS232_S,
        ERR_RS232_B,
        ERR_V_RANGE,
        ERR_LCD_BSY,
        ERR_LCD_UCH,
        ERR_UNIMPLD,
        ERR_INTERP,
        ERR_STATE,
        ERR_CAL_TYP,
        ERR_CLOCK,
        ERR_PROBE_CFG,
        ERR_HW_REV,
        ERR_CCD_INIT,
        ERR_CCD_CHAN,
        ERR_CCD_MATH,
        ERR_CCD_PLEN,
        ERR_AQNT_NULL,
        ERR_I2C1_READ,
        ERR_I2C2_READ,
        ERR_I2C1_WRITE,
        ERR_I2C2_WRITE,
        ERR_I2C2_NAK,
        ERR_I2C2_BUS,
        ERR_I2C2_VER,
        ERR_PWD_NOT_MATCHED,
        ERR_I2C1_STOP,
        ERR_I2C2_STOP,
        ERR_I2C1_START,
        ERR_I2C2_START,
        ERR_I2C1_ACK_GEN,
        ERR_I2C2_ACK_GEN,
        ERR_I2C1_NACK_GEN,
        ERR_I2C2_NACK_GEN,
        ERR_DUMMY_PROBE_MISMATCH,
        ERR_CAL_TIMEOUT,
        ERR_CAL_VALIDATION_FAILED,
        ERR_DUMMY_PROBE_NOT_FOUND,
        ERR_ACCESS_DENIED,
        ERR_OTHER_CAL_IS_IN_PROGRESS,
        ERR_INVALID_IR_LOOKUP_TABLE,
        ERR_FAIL_BATT,
        ERR_FAIL_SNTX,
        ERR_NO_LOGGING,
        ERR_SERIAL_NOT_YET_SET,
        ERR_PREVIOUS_LOG_IN_PREGRESS
    };
}
