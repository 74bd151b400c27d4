using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.Application.Pump
{
    /// <summary>
    /// Base of the pump plug-in: inserts a pump picked for the duty point read from the drawing, and
    /// opens the product page of an inserted pump.
    /// </summary>
    public abstract class PumpApplication
    {
        protected PumpApplication(string pluginName)
        {
            PluginName = pluginName;
            CustomerData = CustomerData.CustomerSpecificData;
        }

        public string PluginName { get; private set; }

        public CustomerData CustomerData { get; private set; }

        public PumpService PumpService { get; set; }

        /// <summary>
        /// Stops when the user cancels the pipe selection or the file dialog.
        /// </summary>
        public virtual void CommandInsertProduct(Version pluginVersion, PlatformSettings platformSettings)
        {
            PumpPipeworkData pipeworkData = PumpService.ReadPipeData(GetPipingSystems());
            if (pipeworkData == null)
                return;

            // A sprinkler pipe's pressure drop is read in mbar only.
            string pressureDrop = pipeworkData.PressureDropMbar != 0 ? pipeworkData.PressureDropMbar + " mbar" : pipeworkData.PressureDrop + " Pa";
            string fileName = ProductFile.Pick(String.Format("{0}: select the pump for {1} l/s, {2}",
                PluginName, pipeworkData.Flow, pressureDrop));
            if (fileName == null)
                return;

            PumpService.InsertPump(XmlSerializeUtils.DeserializeObject<Models.Pump.Pump>(File.ReadAllText(fileName), null));
        }

        /// <summary>
        /// Opens the product page of the picked pump when it has one.
        /// </summary>
        public virtual void CommandViewProduct(string userPrompt)
        {
            string handle = PumpService.PumpSelection(userPrompt);
            if (handle == null)
                return;

            string hyperlink = GetProductHyperlink(handle);
            if (!String.IsNullOrEmpty(hyperlink))
                Process.Start(hyperlink);
        }

        public abstract List<BelviLixProjectSystem> GetPipingSystems();

        public abstract string GetProductHyperlink(string id);

        public abstract string GetPlatformName();

        public abstract string GetPlatformVersion();

        public abstract int GetBelviLixVersion();
    }
}
