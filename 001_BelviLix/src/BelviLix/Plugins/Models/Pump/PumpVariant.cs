using System.Collections.Generic;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Models.Pump
{
    /// <summary>
    /// One size or version of a pump.
    /// </summary>
    public class PumpVariant
    {
        public string ID { get; set; }

        /// <summary>
        /// "1" when this is the selected variant of its pump.
        /// </summary>
        public string Selected { get; set; }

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
