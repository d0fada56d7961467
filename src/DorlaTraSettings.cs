using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DorlaTra
{
    /// <summary>
    /// The product types and Modbus command types the program knows, read once from
    /// DorlaTraSettings.xml beside the program.
    /// </summary>
    public class DorlaTraSettings
    {
        public const string FILE_NAME = "DorlaTraSettings.xml";

        [XmlArrayItem(typeof(ProductType), IsNullable = false)]
        public List<ProductType> ProductTypes = new List<ProductType>();

        [XmlArrayItem(typeof(CommandType), IsNullable = false)]
        public List<CommandType> CommandTypes = new List<CommandType>();

        private static object lockObj = new object();
        private static DorlaTraSettings settings = null;

        public static DorlaTraSettings Settings
        {
            get
            {
                lock (lockObj)
                {
                    if (settings == null)
                    {
                        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME);
                        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                        {
                            settings = (DorlaTraSettings)new XmlSerializer(typeof(DorlaTraSettings)).Deserialize(fs);
                        }
                    }
                    return settings;
                }
            }
        }

        /// <summary>
        /// Returns the product type with the given id, or null when the file has none.
        /// </summary>
        public ProductType GetProductType(ProductTypeEnum productTypeId)
        {
            foreach (ProductType pt in ProductTypes)
            {
                if (pt.ProductTypeId == productTypeId)
                    return pt;
            }
            return null;
        }

        /// <summary>
        /// Returns the command type with the given id, or null when the file has none.
        /// </summary>
        public CommandType GetCommandType(CommandTypeEnum commandTypeId)
        {
            foreach (CommandType ct in CommandTypes)
            {
                if (ct.CommandTypeId == commandTypeId)
                    return ct;
            }
            return null;
        }
    }
}
