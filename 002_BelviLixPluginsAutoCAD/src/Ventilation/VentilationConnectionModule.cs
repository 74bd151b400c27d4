using System;
using System.Net;
using BelviLix.Plugins.Models;

namespace BelviLix.Plugins.AutoCAD.Ventilation
{
    /// <summary>
    /// Asks the cloud service named in the customer data for product data of parts that carry no
    /// stored product.
    /// </summary>
    public class VentilationConnectionModule
    {
        /// <summary>
        /// Returns the service's answer as it is: the manufacturer article number of the product.
        /// </summary>
        public string CloudGetManufacturerArticleNumber(string productKey, int serviceId)
        {
            string address = CustomerData.CustomerSpecificData.CloudServiceAddress
                + "?productKey=" + Uri.EscapeDataString(productKey) + "&serviceId=" + serviceId;
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(address);
            }
        }
    }
}
