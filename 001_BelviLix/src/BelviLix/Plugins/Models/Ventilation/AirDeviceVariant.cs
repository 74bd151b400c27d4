using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// One size or version of an air device, with its working point.
    /// </summary>
    [XmlInclude(typeof(ClimateBeamVariant))]
    public class AirDeviceVariant
    {
        public string ID { get; set; }
        public string SystemId { get; set; }
        public string UserCode { get; set; }

        /// <summary>
        /// "1" when this is the selected variant of its device.
        /// </summary>
        public string Selected { get; set; }

        /// <summary>
        /// Parameters of the geometry model as "KEY=VALUE" pairs separated by ";", e.g. "L=100;D=200".
        /// </summary>
        public string GeometryModelParams { get; set; }

        /// <summary>
        /// Air flow in l/s.
        /// </summary>
        public double AirFlow { get; set; }

        /// <summary>
        /// Pressure drop in Pa.
        /// </summary>
        public double PressureDrop { get; set; }

        /// <summary>
        /// Height of the insert point above the UCS origin, in mm.
        /// </summary>
        public double Offset { get; set; }

        public List<ProductCode> ProductCodes { get; set; }

        /// <summary>
        /// Returns the product code of area "ALL", or null when there is none.
        /// </summary>
        public string GetProductCodeAll()
        {
            ProductCode code = ProductCodes.Find(productCode => productCode.Area == "ALL");
            return code != null ? code.Value : null;
        }
    }
}
