/*
 * Describes one product type as loaded by XML serialization. Attribute-mapped fields hold its id,
 * name, digit scale, display geometry and flags, and a list of ProductVersion entries holds the
 * definitions for each software version. DisplayArea and ProductImage are computed on each read
 * and are left out of serialization. GetProductVersion picks the entry whose version range
 * contains a given software version, and falls back to the first entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;

namespace DorlaTra
{
    public class ProductType
    {
        [XmlAttribute()]
        public ProductTypeEnum ProductTypeId = ProductTypeEnum.UNKNOWN_MIN;

        [XmlAttribute]
        public string ProductName = null;

        [XmlAttribute()]
        public double DigitScale = 1;

        [XmlAttribute()]
        public int MaxDisplayDigits = 0;

        /// <summary>
        /// Built fresh from the four serialized display fields on every read; the serializer
        /// ignores it, so only those fields are stored.
        /// </summary>
        [XmlIgnore]
        public Rectangle DisplayArea { get { return new Rectangle(DisplayLeft, DisplayTop, DisplayWidth, DisplayHeight); } }

        [XmlAttribute()]
        public int DisplayLeft = 0;

        [XmlAttribute()]
        public int DisplayTop = 0;

        [XmlAttribute()]
        public int DisplayWidth = 0;

        [XmlAttribute()]
        public int DisplayHeight = 0;

        [XmlAttribute()]
        public int DefaultCommandType = 0;

        [XmlAttribute()]
        public bool HasTotalizer = false;

        [XmlArrayItem(typeof(ProductVersion), IsNullable = false)]
        public List<ProductVersion> ProductVersions = new List<ProductVersion>();

        /// <summary>
        /// These images are loaded once from embedded resources when the class is first used, and
        /// every ProductType shares them.
        /// </summary>
        private static Image productDigaCom = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.DigaCom.bmp"));
        private static Image productDigaTouch = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.DigaTouch.bmp"));
        private static Image productDigaCom2000 = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DorlaTra.Resources.DigaCom2000.bmp"));

        [XmlIgnore()]
        public Image ProductImage
        {
            get
            {
                Image image = null;

                // Ids not listed here leave the image null; callers receive the shared static
                // Image, not a copy.
                switch (ProductTypeId)
                {
                    case ProductTypeEnum.DIGACOM:
                        image = productDigaCom;
                        break;
                    case ProductTypeEnum.DIGATOUCH:
                        image = productDigaTouch;
                        break;
                    case ProductTypeEnum.DIGACOM_S:
                    case ProductTypeEnum.DIGACOM_T:
                        image = productDigaCom2000;
                        break;
                }

                return image;
            }
        }

        /// <summary>
        /// Returns right definition of product with specific product version
        /// </summary>
        /// <param name="softwareVersion">Software version number of product</param>
        /// <returns></returns>
        public ProductVersion GetProductVersion(double softwareVersion)
        {
            //Identify right product version
            ProductVersion pvFinal = null;
            ProductVersion pvFirst = null;

            foreach (ProductVersion pv in ProductVersions)
            {
                if (pvFirst == null) pvFirst = pv;
                // Each bound is widened by 0.001 to absorb floating-point error, and the first
                // entry in list order that matches wins; for example, 2.0005 misses a range of 1.0
                // to 1.5 but matches 2.0 to 2.5, because 2.0005 >= 1.999.
                if (softwareVersion >= pv.MinSoftwareVersion - .001 && softwareVersion <= pv.MaxSoftwareVersion + .001)
                {
                    pvFinal = pv;
                    break;
                }
            }

            //if unable to find right product version, default to first (low end)
            if (pvFinal == null)
                pvFinal = pvFirst;

            // With no match this is the first entry, and with an empty list it is null.
            return pvFinal;
        }
    }
}
