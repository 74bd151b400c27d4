using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Device;

namespace BelviLix.Plugins.Application.Device
{
    /// <summary>
    /// Base of a device plug-in: loads the customer data and inserts a device picked from a product
    /// file.
    /// </summary>
    public abstract class DevicePluginApplication
    {
        protected DevicePluginApplication(string pluginName)
        {
            PluginName = pluginName;
        }

        public string PluginName { get; private set; }

        public CustomerData CustomerData { get; private set; }

        public virtual void Initialize()
        {
            CustomerData = CustomerData.CustomerSpecificData;
        }

        /// <summary>
        /// Reads where the device goes; validateSystems tells whether the project's systems apply.
        /// </summary>
        public abstract DeviceProject CommandInsertDevice(ref bool validateSystems, CustomerData customerData);

        /// <summary>
        /// Reads the duct data, lets the user pick the device file and installs that device with the
        /// duct data copied onto it. Returns false when no file was picked.
        /// </summary>
        public bool CommandInsert()
        {
            bool validateSystems = false;
            PluginDevice read = CommandInsertDevice(ref validateSystems, CustomerData).Devices[0];

            string fileName = ProductFile.Pick(PluginName + ": select the device file");
            if (fileName == null)
                return false;

            return Install(fileName, read);
        }

        /// <summary>
        /// Installs the device of the file with the duct data read. Its database, the file named by
        /// DatabaseFileName beside the device file, is first copied to the session's temporary
        /// folder, where Install hands it to the server.
        /// </summary>
        internal bool Install(string fileName, PluginDevice read)
        {
            PluginDevice device = ReadDevice(fileName);
            device.Properties = read.Properties;
            device.CustomerData = read.CustomerData;
            File.Copy(Path.Combine(Path.GetDirectoryName(fileName), device.DatabaseFileName),
                device.CustomerData.GetApplicationTempFilePath(device.DatabaseFileName), true);
            return device.Install();
        }

        /// <summary>
        /// Reads a device written by DataContractSerializer; the device types are those of this
        /// plug-in's assembly.
        /// </summary>
        private PluginDevice ReadDevice(string fileName)
        {
            var knownTypes = PluginDevice.GetKnownTypes().Concat(GetType().Assembly.GetTypes().Where(t => typeof(PluginDevice).IsAssignableFrom(t)));
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (PluginDevice)new DataContractSerializer(typeof(PluginDevice), knownTypes).ReadObject(stream);
            }
        }

        public void ShowException(Exception e, string caption)
        {
            MessageBox.Show(e.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
