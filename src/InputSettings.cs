using System.Collections.Generic;

namespace DorlaTra
{
    /// <summary>
    /// One point of the input linearization table: the input value and the value displayed for it.
    /// </summary>
    public class LinearizationPoint
    {
        public float InputValue = 0;
        public float DisplayValue = 0;
    }

    /// <summary>
    /// A plain holder for the scale (input) settings of a device.
    /// </summary>
    public class InputSettings
    {
        public SelectedInputEnum SelectedInput = SelectedInputEnum.UNKNOWN_MIN;
        public int SamplePeriod = 0;
        public int NumberOfLinearizationPoints = 2;
        public List<LinearizationPoint> LinearizationPoints = new List<LinearizationPoint>();
        public InputSettings() { }
    }
}
