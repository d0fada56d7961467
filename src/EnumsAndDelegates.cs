/*
 * Shared enumerations and event delegate types used across the device code: alarm kinds, job and
 * device states, chart, message and command types, display and total formats, request function
 * codes, product lines, register data types, report kinds and input selections. Several enums
 * bracket their real members with UNKNOWN_MIN and UNKNOWN_MAX, so a value is valid only when it
 * lies strictly between the two. Every member has an explicit number, so reordering the members
 * does not change their values, but renumbering a member does.
 */
namespace DorlaTra {
    /// <summary>
    /// Types of alarms that may be monitored for in the single-device rate alarms
    /// </summary>
    public enum AlarmTypeEnum
    {
        /// <summary>
        /// Plain sequential values 0 to 3 with no sentinels, so the default value of 0 is
        /// RATE_IS_ABOVE.
        /// </summary>
        RATE_IS_ABOVE = 0,
        RATE_IS_BELOW = 1,
        INCREASES_BY = 2,
        DECREASES_BY = 3
    }


    /// <summary>
    /// State of a discovery/negotiation/configuration/monitoring Job
    /// </summary>
    public enum DeviceStateEnum
    {
        /// <summary>
        /// The numbers rise in the order the names progress, but UNAVAILABLE has the highest value,
        /// so a test such as "state &gt;= CONFIGURED" also matches it.
        /// </summary>
        INITIAL = 0,
        DISCOVERING = 1,
        NEGOTIATING = 2,
        UNCONFIGURED = 3,
        CONFIGURING = 4,
        CONFIGURED = 5,
        MONITORING = 6,
        UNAVAILABLE = 7
    }


    /// <summary>
    /// Types of chart to support for a device
    /// </summary>
    public enum ChartTypeEnum
    {
        RATE_CHART = 0,
        ACCUM_TIME_CHART = 1
    }


    /// <summary>
    /// Possible communications modes, determined by examining a device's SandClock screen, defined in the DigaCom eep file
    /// </summary>
    public enum MessageTypeEnum
    {
        /// <summary>
        /// UNKNOWN is 0, so a field of this type that is never assigned reads as UNKNOWN.
        /// </summary>
        UNKNOWN = 0,
        MODBUS = 1,
        TEXT = 2
    }


    /// <summary>
    /// Commands that may be issued to a device
    /// </summary>
    public enum CommandTypeEnum
    {
        /// <summary>
        /// UNKNOWN_MIN 0 and UNKNOWN_MAX 116 bracket the 115 real commands numbered 1 to 115.
        /// </summary>
        UNKNOWN_MIN = 0,
        GET_SELECTED_INPUT = 1,
        GET_SAMPLE_PERIOD = 2,
        GET_DISPLAY_MODE = 3,
        GET_GRAND_TOTAL_ENABLED = 4,
        GET_TOTAL_DISPLAY_FORMAT = 5,
        GET_PASSWORD = 6,
        GET_MODBUS_ADDRESS = 7,
        GET_DAC_4mA = 8,
        GET_DAC_20mA = 9,
        GET_DECIMAL_POSITION = 10,
        GET_NUM_CALIB_POINTS = 11,
        GET_LOW_FLOW_CUTOFF = 12,
        GET_DISPLAYED_VALUE_4mA = 13,
        GET_DISPLAYED_VALUE_20mA = 14,
        GET_SETPOINT_1 = 15,
        GET_SETPOINT_2 = 16,
        GET_SETPOINT_3 = 17,
        GET_SETPOINT_4 = 18,
        /// <summary>
        /// Each linear pair follows one pattern: input n is 17 + 2n and display n is 18 + 2n, so
        /// pair 1 is 19 and 20 and pair 16 is 49 and 50.
        /// </summary>
        GET_LINEAR_INPUT_1 = 19,
        GET_LINEAR_DISPLAY_1 = 20,
        GET_LINEAR_INPUT_2 = 21,
        GET_LINEAR_DISPLAY_2 = 22,
        GET_LINEAR_INPUT_3 = 23,
        GET_LINEAR_DISPLAY_3 = 24,
        GET_LINEAR_INPUT_4 = 25,
        GET_LINEAR_DISPLAY_4 = 26,
        GET_LINEAR_INPUT_5 = 27,
        GET_LINEAR_DISPLAY_5 = 28,
        GET_LINEAR_INPUT_6 = 29,
        GET_LINEAR_DISPLAY_6 = 30,
        GET_LINEAR_INPUT_7 = 31,
        GET_LINEAR_DISPLAY_7 = 32,
        GET_LINEAR_INPUT_8 = 33,
        GET_LINEAR_DISPLAY_8 = 34,
        GET_LINEAR_INPUT_9 = 35,
        GET_LINEAR_DISPLAY_9 = 36,
        GET_LINEAR_INPUT_10 = 37,
        GET_LINEAR_DISPLAY_10 = 38,
        GET_LINEAR_INPUT_11 = 39,
        GET_LINEAR_DISPLAY_11 = 40,
        GET_LINEAR_INPUT_12 = 41,
        GET_LINEAR_DISPLAY_12 = 42,
        GET_LINEAR_INPUT_13 = 43,
        GET_LINEAR_DISPLAY_13 = 44,
        GET_LINEAR_INPUT_14 = 45,
        GET_LINEAR_DISPLAY_14 = 46,
        GET_LINEAR_INPUT_15 = 47,
        GET_LINEAR_DISPLAY_15 = 48,
        GET_LINEAR_INPUT_16 = 49,
        GET_LINEAR_DISPLAY_16 = 50,
        /// <summary>
        /// Values 51 to 65 are one-off queries and actions that have no matching SET member.
        /// </summary>
        DISCOVER_PRODUCT_TYPE = 51,
        DISCOVER_SOFTWARE_VERSION = 52,
        GET_VALUE = 53,
        GET_TOTAL = 54,
        GET_GRAND_TOTAL = 55,
        RESET_TOTAL = 56,
        RESET_GRAND_TOTAL = 57,
        CAPTURE_4mA_INPUT = 58,
        CAPTURE_20mA_INPUT = 59,
        CAPTURE_1V_INPUT = 60,
        CAPTURE_5V_INPUT = 61,
        CAPTURE_10V_INPUT = 62,
        STORE_FACTORY_DEFAULTS = 63,
        RESTORE_FACTORY_DEFAULTS = 64,
        WRITE_TO_FLASH = 65,
        /// <summary>
        /// Each SET value is its GET counterpart plus 65. Example: GET_SELECTED_INPUT 1 pairs with
        /// SET_SELECTED_INPUT 66, and GET_LINEAR_DISPLAY_16 50 pairs with SET_LINEAR_DISPLAY_16
        /// 115.
        /// </summary>
        SET_SELECTED_INPUT = 66,
        SET_SAMPLE_PERIOD = 67,
        SET_DISPLAY_MODE = 68,
        SET_GRAND_TOTAL_ENABLED = 69,
        SET_TOTAL_DISPLAY_FORMAT = 70,
        SET_PASSWORD = 71,
        SET_MODBUS_ADDRESS = 72,
        SET_DAC_4mA = 73,
        SET_DAC_20mA = 74,
        SET_DECIMAL_POSITION = 75,
        SET_NUM_CALIB_POINTS = 76,
        SET_LOW_FLOW_CUTOFF = 77,
        SET_DISPLAYED_VALUE_4mA = 78,
        SET_DISPLAYED_VALUE_20mA = 79,
        SET_SETPOINT_1 = 80,
        SET_SETPOINT_2 = 81,
        SET_SETPOINT_3 = 82,
        SET_SETPOINT_4 = 83,
        SET_LINEAR_INPUT_1 = 84,
        SET_LINEAR_DISPLAY_1 = 85,
        SET_LINEAR_INPUT_2 = 86,
        SET_LINEAR_DISPLAY_2 = 87,
        SET_LINEAR_INPUT_3 = 88,
        SET_LINEAR_DISPLAY_3 = 89,
        SET_LINEAR_INPUT_4 = 90,
        SET_LINEAR_DISPLAY_4 = 91,
        SET_LINEAR_INPUT_5 = 92,
        SET_LINEAR_DISPLAY_5 = 93,
        SET_LINEAR_INPUT_6 = 94,
        SET_LINEAR_DISPLAY_6 = 95,
        SET_LINEAR_INPUT_7 = 96,
        SET_LINEAR_DISPLAY_7 = 97,
        SET_LINEAR_INPUT_8 = 98,
        SET_LINEAR_DISPLAY_8 = 99,
        SET_LINEAR_INPUT_9 = 100,
        SET_LINEAR_DISPLAY_9 = 101,
        SET_LINEAR_INPUT_10 = 102,
        SET_LINEAR_DISPLAY_10 = 103,
        SET_LINEAR_INPUT_11 = 104,
        SET_LINEAR_DISPLAY_11 = 105,
        SET_LINEAR_INPUT_12 = 106,
        SET_LINEAR_DISPLAY_12 = 107,
        SET_LINEAR_INPUT_13 = 108,
        SET_LINEAR_DISPLAY_13 = 109,
        SET_LINEAR_INPUT_14 = 110,
        SET_LINEAR_DISPLAY_14 = 111,
        SET_LINEAR_INPUT_15 = 112,
        SET_LINEAR_DISPLAY_15 = 113,
        SET_LINEAR_INPUT_16 = 114,
        SET_LINEAR_DISPLAY_16 = 115,
        UNKNOWN_MAX = 116
    }


    /// <summary>
    /// What the device display shows
    /// </summary>
    public enum DisplayModeEnum
    {
        /// <summary>
        /// UNKNOWN_MIN is -1 so that the real modes start at 0; DisplaySettings starts its
        /// DisplayMode at UNKNOWN_MIN until a real mode is set.
        /// </summary>
        UNKNOWN_MIN = -1,
        RATE = 0,
        TOTAL = 1,
        BOTH = 2,
        UNKNOWN_MAX = 3
    }


    /// <summary>
    /// Which value is shown for a device
    /// </summary>
    public enum DisplayedValueTypeEnum
    {
        /// <summary>
        /// No sentinels here, so a default value of 0 means RATE.
        /// </summary>
        RATE = 0,
        TOTAL = 1,
        GRAND_TOTAL = 2
    }


    /// <summary>
    /// How often emails may be sent
    /// </summary>
    public enum EmailThrottleEnum
    {
        /// <summary>
        /// Values 0 to 2 with no sentinels; the default is EVERY_TIME.
        /// </summary>
        EVERY_TIME = 0,
        ONE_PER_HOUR = 1,
        ONE_PER_DAY = 2
    }


    /// <summary>
    /// Function codes used in requests to a device
    /// </summary>
    public enum OpCodeEnum
    {
        /// <summary>
        /// The numbers are the standard Modbus function codes: 3 reads holding registers, 4 reads
        /// input registers, 5 writes a single coil and 16 writes multiple registers. The values
        /// have gaps, so a range check between the lowest and highest is not a validity test.
        /// </summary>
        READ_HOLDING = 3,
        READ_INPUT = 4,
        WRITE_COIL = 5,
        WRITE_REGISTER = 16
    }


    /// <summary>
    /// Known product lines
    /// </summary>
    public enum ProductTypeEnum
    {
        /// <summary>
        /// The real products are 1 to 4, bracketed by sentinels 0 and 5; the default value is
        /// UNKNOWN_MIN.
        /// </summary>
        UNKNOWN_MIN = 0,
        DIGACOM = 1,
        DIGATOUCH = 2,
        DIGACOM_S = 3,
        DIGACOM_T = 4,
        UNKNOWN_MAX = 5
    }


    /// <summary>
    /// Data types held in device registers
    /// </summary>
    public enum RegisterTypeEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(RegisterTypeEnum), which is 0, matches no named
        /// member.
        /// </summary>
        INT = 1,
        FLOAT = 2,
        GUID = 3
    }


    /// <summary>
    /// Kinds of report
    /// </summary>
    public enum ReportTypeEnum
    {
        SUMMARY = 0,
        SMART_OIL_ACTIVITY = 1
    }


    /// <summary>
    /// Input selected on the device
    /// </summary>
    public enum SelectedInputEnum
    {
        /// <summary>
        /// The real inputs are 0 to 6, bracketed by -1 and 7.
        /// </summary>
        UNKNOWN_MIN = -1,
        INPUT_4mA_20mA = 0,
        INPUT_0V_5V = 1,
        INPUT_0V_10V = 2,
        INPUT_FREQ = 3,
        INPUT_PULSE = 4,
        INPUT_1V_5V = 5,
        INPUT_1V_10V = 6,
        UNKNOWN_MAX = 7
    }


    /// <summary>
    /// Resolution used when displaying totals
    /// </summary>
    public enum TotalFormatEnum
    {
        /// <summary>
        /// The real formats are ordered from finest to coarsest. DisplaySettings.FormatTotal
        /// divides by 10, 100 or 1000 for TENS, HUNDREDS and THOUSANDS, and any other value,
        /// sentinels included, formats as ONES. Example: 12345 with HUNDREDS gives 123.45, shown as
        /// "123".
        /// </summary>
        UNKNOWN_MIN = -1,
        HUNDREDTHS = 0,
        TENTHS = 1,
        ONES = 2,
        TENS = 3,
        HUNDREDS = 4,
        THOUSANDS = 5,
        UNKNOWN_MAX = 6
    }


    /// <summary>
    /// Each handler takes the sender and a matching argument object that carries the changed
    /// device, job or error.
    /// </summary>
    public delegate void DeviceAlarmChangedEventHandler(object sender, DeviceAlarmChangedEventArgs e);
    public delegate void DeviceDiscoveredEventHandler(object sender, DeviceDiscoveredEventArgs e);
    public delegate void DeviceErrorEventHandler(object sender, DeviceErrorEventArgs e);
    public delegate void DeviceRemovedEventHandler(object sender, DeviceRemovedEventArgs e);
    public delegate void DeviceUpdatedEventHandler(object sender, DeviceUpdatedEventArgs e);
    public delegate void JobCompletedEventHandler(object sender, JobCompletedEventArgs e);
    public delegate void JobFailedEventHandler(object sender, JobFailedEventArgs e);
    public delegate void MonitoringErrorEventHandler(object sender, MonitoringErrorEventArgs e);
}
