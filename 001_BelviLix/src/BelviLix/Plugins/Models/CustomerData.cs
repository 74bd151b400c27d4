using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BelviLix.Plugins.Common;

namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// Settings of the plug-in, read from the file CustomerData.xml beside the BelviLix assembly.
    /// </summary>
    public class CustomerData
    {
        private static CustomerData customerSpecificData;

        /// <summary>
        /// The settings of this installation, read from CustomerData.xml on first use.
        /// </summary>
        public static CustomerData CustomerSpecificData
        {
            get
            {
                if (customerSpecificData == null)
                {
                    string xml = File.ReadAllText(Path.Combine(AssemblyFolder(), "CustomerData.xml"));
                    customerSpecificData = XmlSerializeUtils.DeserializeObject<CustomerData>(xml, null);
                }
                return customerSpecificData;
            }
        }

        public string Customer { get; set; }
        public string ApplicationName { get; set; }

        /// <summary>
        /// Application name of the xrecords the plug-in stores on drawing objects.
        /// </summary>
        public string XRecordApplicationName { get; set; }

        /// <summary>
        /// Variable name of the xrecords the plug-in stores on drawing objects.
        /// </summary>
        public string XRecordVariableName { get; set; }

        public string ManufacturerName { get; set; }

        /// <summary>
        /// Whether products of the BelviLix product database can be read back from the drawing.
        /// </summary>
        public bool SupportMcDatabaseProducts { get; set; }

        /// <summary>
        /// QPD classes of the BelviLix product database that the plug-in reads back.
        /// </summary>
        public List<string> SupportedDBProductClasses { get; set; }

        /// <summary>
        /// File name of the menu file loaded at start; empty when there is none.
        /// </summary>
        public string Application_CUIX_Filename { get; set; }

        /// <summary>
        /// Address of the cloud service that gives manufacturer article numbers.
        /// </summary>
        public string CloudServiceAddress { get; set; }

        /// <summary>
        /// Id of the session whose temporary files are in GetApplicationTempFilePath's folder.
        /// </summary>
        [XmlIgnore]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// True when the product is of this manufacturer and of a supported class; both compared ignoring case.
        /// </summary>
        public bool IsDBProductSupportedByPlugin(string manufacturer, string qpdClassName)
        {
            return string.Equals(manufacturer, ManufacturerName, StringComparison.OrdinalIgnoreCase)
                && SupportedDBProductClasses.Exists(supported => string.Equals(supported, qpdClassName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Path of the menu file beside the BelviLix assembly.
        /// </summary>
        public string GetCUIXFilePath()
        {
            return Path.Combine(AssemblyFolder(), Application_CUIX_Filename);
        }

        /// <summary>
        /// Path of the file in this session's temporary folder, which is created when missing.
        /// </summary>
        public string GetApplicationTempFilePath(string fileName)
        {
            Directory.CreateDirectory(SessionTempFolder());
            return Path.Combine(SessionTempFolder(), fileName);
        }

        /// <summary>
        /// Deletes the application's temporary folder with the files of every session.
        /// </summary>
        public void ApplicationTempFilesClear()
        {
            if (Directory.Exists(ApplicationTempFolder()))
                Directory.Delete(ApplicationTempFolder(), true);
        }

        private string ApplicationTempFolder()
        {
            return Path.Combine(Path.GetTempPath(), ApplicationName);
        }

        private string SessionTempFolder()
        {
            return Path.Combine(ApplicationTempFolder(), SessionGuid.ToString());
        }

        /// <summary>
        /// The folder the BelviLix assembly was loaded from (CodeBase, not a shadow copy's Location).
        /// </summary>
        private static string AssemblyFolder()
        {
            return Path.GetDirectoryName(new Uri(typeof(CustomerData).Assembly.CodeBase).LocalPath);
        }
    }
}
