using System.Runtime.Serialization.Formatters.Binary;
using System.Net.Mail;
using System.Globalization;

namespace DorlaTra {
    /// <summary>
    /// Reflects the disply settings that affect the UI.  These settings are often modified by
    /// using the sandclock screen on the DigaCom unit itself, so they must be obtainable from
    /// the device no matter what TrackedDevice.SelectedDisplayedValueType is.
    /// </summary>
    public class DisplaySettings {

        public DisplayModeEnum DisplayMode = DisplayModeEnum.UNKNOWN_MIN;
        public int DisplayedDecimalPlaces = 0; // Actual device setting is 0 - 25, but UI supports only 0 to 5
        public float LowFlowCutoff = 0f; // Actual device setting is 0 - 20, but UI supports only 0 to 5
        public TotalFormatEnum TotalFormat = TotalFormatEnum.ONES;
        public bool GrandTotalEnabled = false;



        public string FormatRate(float rateValue)
        {
            string result = null;

            // Anything below the cutoff shows as 0; with the default cutoff of 0, that includes
            // negative rates.
            if (rateValue < this.LowFlowCutoff)
                rateValue = 0f;

            // Format the value
            switch (this.DisplayedDecimalPlaces)
            {
                // Values outside 1 to 5 fall to the default and show no decimals. Example: 2
                // places turns 3.14159 into "3.14". The en-US culture keeps '.' as the separator
                // whatever the machine's culture.
                case 1:
                    result = rateValue.ToString("0.0", new CultureInfo("en-US"));
                    break;
                case 2:
                    result = rateValue.ToString("0.00", new CultureInfo("en-US"));
                    break;
                case 3:
                    result = rateValue.ToString("0.000", new CultureInfo("en-US"));
                    break;
                case 4:
                    result = rateValue.ToString("0.0000", new CultureInfo("en-US"));
                    break;
                case 5:
                    result = rateValue.ToString("0.00000", new CultureInfo("en-US"));
                    break;
                case 0:
                default:
                    result = rateValue.ToString("0", new CultureInfo("en-US"));
                    break;
            }

            return result;
        }

        public string FormatTotal(float totalValue)
        {
            string result = null;


            // Format the value
            switch (this.TotalFormat)
            {
                case TotalFormatEnum.HUNDREDTHS:
                    result = totalValue.ToString("0.00", new CultureInfo("en-US"));
                    break;
                case TotalFormatEnum.TENTHS:
                    result = totalValue.ToString("0.0", new CultureInfo("en-US"));
                    break;
                case TotalFormatEnum.TENS:
                    // Coarser formats divide before rounding to a whole number. Example: 12345
                    // shows as "123" in HUNDREDS and "12" in THOUSANDS.
                    result = (totalValue / 10d).ToString("0", new CultureInfo("en-US"));
                    break;
                case TotalFormatEnum.HUNDREDS:
                    result = (totalValue / 100d).ToString("0", new CultureInfo("en-US"));
                    break;
                case TotalFormatEnum.THOUSANDS:
                    result = (totalValue / 1000d).ToString("0", new CultureInfo("en-US"));
                    break;
                case TotalFormatEnum.ONES:
                default:
                    result = totalValue.ToString("0", new CultureInfo("en-US"));
                    break;
            }

            return result;
        }
    }

}
