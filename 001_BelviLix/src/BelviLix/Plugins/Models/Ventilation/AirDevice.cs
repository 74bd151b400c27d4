using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// An air terminal device or duct component picked from the product selection, with its variants.
    /// </summary>
    [XmlInclude(typeof(ClimateBeam))]
    [XmlInclude(typeof(FlowDamper))]
    [XmlInclude(typeof(Silencer))]
    public class AirDevice
    {
        public string ID { get; set; }

        /// <summary>
        /// QPD class name, e.g. "dSupplyType".
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// Path of the temporary QPD database file of this device.
        /// </summary>
        public string QpdTempFileName { get; set; }

        /// <summary>
        /// The QPD database of this device in memory, when it has one.
        /// </summary>
        [XmlIgnore]
        public MemoryStream QpdMemoryStream { get; set; }

        /// <summary>
        /// QpdMemoryStream's bytes, the way the product file carries the database (base64).
        /// </summary>
        [XmlElement("QpdDatabase")]
        public byte[] QpdDatabase
        {
            get { return QpdMemoryStream?.ToArray(); }
            set { QpdMemoryStream = value != null ? new MemoryStream(value) : null; }
        }

        public string ManufArticleNumber { get; set; }

        /// <summary>
        /// Installation of the device; its first letter counts: C ceiling, W wall, F floor, S other.
        /// </summary>
        public string InstallationDefinition { get; set; }

        /// <summary>
        /// Whether the QPD records of the device already exist; null when not known.
        /// </summary>
        public bool? DatabaseExistent { get; set; }

        public List<ProductCode> ProductCodes { get; set; }
        public List<AirDeviceVariant> Variants { get; set; }
        public int VariantSizeIndex { get; set; }

        /// <summary>
        /// Returns the variant whose Selected is "1", or the first variant when none is.
        /// </summary>
        public AirDeviceVariant GetSelectedVariant()
        {
            AirDeviceVariant selected = Variants.Find(variant => variant.Selected == "1");
            return selected != null ? selected : Variants[0];
        }

        public string GetSelectedVariantId()
        {
            return GetSelectedVariant().ID;
        }

        public string GetSelectedVariantUserCode()
        {
            return GetSelectedVariant().UserCode;
        }

        public string GetSelectedVariantProductCodeAll()
        {
            return GetSelectedVariant().GetProductCodeAll();
        }

        /// <summary>
        /// Sets the ID of the selected variant.
        /// </summary>
        public void SetSelectedVariantId(string id)
        {
            GetSelectedVariant().ID = id;
        }

        /// <summary>
        /// Makes the variant at index the only selected one.
        /// </summary>
        public void SetSelectedVariantWithIndex(int index)
        {
            for (int i = 0; i < Variants.Count; i++)
            {
                Variants[i].Selected = i == index ? "1" : "0";
            }
        }

        /// <summary>
        /// Returns the product code of area "ALL", or null when there is none.
        /// </summary>
        public string GetProductCodeAll()
        {
            ProductCode code = ProductCodes.Find(productCode => productCode.Area == "ALL");
            return code != null ? code.Value : null;
        }

        /// <summary>
        /// Returns the collar length "L" of the selected variant's GeometryModelParams, or 0 when it has none.
        /// </summary>
        public uint GetCollarLengthFromQmodelParams()
        {
            string modelParams = GetSelectedVariant().GeometryModelParams;
            if (string.IsNullOrEmpty(modelParams))
                return 0;

            foreach (string pair in modelParams.Split(';'))
            {
                string[] keyAndValue = pair.Split('=');
                uint length;
                if (keyAndValue.Length == 2 && keyAndValue[0].Trim() == "L" && uint.TryParse(keyAndValue[1].Trim(), out length))
                    return length;
            }
            return 0;
        }
    }
}
