/*
 * AutoCAD entry point for the device plugin. On load it runs the base initialization and, when a
 * CUIX file name is configured, requires that file to exist, sending any failure to the base
 * exception display. On unload it clears the customer temporary files. The insert-device command
 * builds a one-device project and, when a recent enough BelviLix is loaded, fills that device from
 * a duct or bend the user picks.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.Application.Device;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Device;

namespace BelviLix.Plugins.AutoCAD.Device
{
    public class AutoCADDevicePluginApplication : DevicePluginApplication, IExtensionApplication
    {
        public AutoCADDevicePluginApplication(string pluginName)
            : base(pluginName)
        {}

        public override void Initialize()
        {
            try
            {
                base.Initialize();

                // Skipped when no CUIX file name is configured. A configured name whose resolved
                // path does not exist raises an ApplicationException, which the catch below passes
                // to ShowException, so Initialize itself does not throw.
                if (!String.IsNullOrEmpty(this.CustomerData.Application_CUIX_Filename))
                {
                    string cuixFile = this.CustomerData.GetCUIXFilePath();

                    if (!System.IO.File.Exists(cuixFile))
                    {
                        throw new ApplicationException("Could not find the missing file: " + cuixFile);
                    }
                    LoadCuix(cuixFile);
                }
            }
            catch (System.Exception e)
            {
                base.ShowException(e, this.PluginName);
            }
        }

        public virtual void Terminate()
        {
            // Runs when AutoCAD unloads the extension and clears the customer application temp
            // files.
            CustomerData.ApplicationTempFilesClear();
        }

        public override DeviceProject CommandInsertDevice(ref bool validateSystems, CustomerData customerData)
        {
            // Each call starts a new session with a fresh Guid.
            customerData.SessionGuid = Guid.NewGuid();
            // validateSystems stays false unless the BelviLix check passes and the pick returns
            // without an ApplicationException; that exception is rethrown to the caller.
            validateSystems = false;
            DeviceProject result = new DeviceProject();
            PluginDevice pluginDevice = new PluginDevice();
            pluginDevice.CustomerData = customerData;
            result.Devices.Add(pluginDevice);
            MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();
            // The result always holds exactly one device at index 0, and that device is the one
            // the pick below fills.
            if (magiCom.IsBelviLixLoaded(20130400, true))
            {
                try
                {
                    BelviLixMgr.GetDataFromDuctOrBend("Select duct or bend where device will be connected or continue without data by pressing Esc button", result.Devices[0], customerData, false);
                }
                catch (ApplicationException ex)
                {
                    throw ex;
                }
                validateSystems = true;
            }
            return result;
        }
        private void LoadCuix(String cuixFile)
        {
        }
    }
}
