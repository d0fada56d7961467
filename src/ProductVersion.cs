using System.Xml.Serialization;

namespace DorlaTra
{
    /// <summary>
    /// What a range of software versions of one product can do; loaded from the settings file
    /// with its ProductType.
    /// </summary>
    public class ProductVersion
    {
        [XmlAttribute()]
        public double MinSoftwareVersion = 0;

        [XmlAttribute()]
        public double MaxSoftwareVersion = 0;

        [XmlAttribute()]
        public bool IsConfigurable = false;

        [XmlAttribute()]
        public bool AllowOutputCalibration = false;

        [XmlAttribute()]
        public bool AllowInputSelection = false;
    }
}
