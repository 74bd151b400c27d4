/*
 * Adapts the pump application to AutoCAD. The constructor installs the AutoCAD pump service, and
 * CreateRibbonPanel builds the ribbon from the given command data. The insert and view commands go
 * through a version check that uses one fixed minimum. Platform queries report AutoCAD's name and
 * version. Piping systems are gathered from three BelviLix system types. The insert command
 * receives language and unit settings read from AutoCAD and BelviLix, with fixed fallbacks when
 * reading fails.
 */
using BelviLix.Plugins.Application.Pump;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.MagiCOM;
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.AutoCAD.Pump
{
    /// <summary>
    /// AutoCAD-specific pump application: every product command first checks that a BelviLix
    /// project of a minimum version is loaded and shows an error dialog instead of running when it
    /// is not.
    /// </summary>
    public class PumpACADApplication : PumpApplication
    {
        /// <summary>
        /// Created by CreateRibbonPanel; it stays null until that method is called.
        /// </summary>
        private RibbonApplication ribbonApplication;

        public PumpACADApplication(string pluginName) : base(pluginName)
        {
            // The base class's PumpService is set to the AutoCAD implementation before any command
            // can run.
            PumpService = new PumpACADService(pluginName);
        }

        public void CreateRibbonPanel(List<RibbonCommandData> commandDataList)
        {
            // Each call replaces the previous ribbon application.
            ribbonApplication = new RibbonApplication(CustomerData.Customer, commandDataList);
        }

        public override void CommandInsertProduct(Version pluginVersion, PlatformSettings platformSettings = null)
        {
            if (BelviLixLoaded())
            {
                // The platformSettings argument is not used; settings are always read fresh
                // through ReadPlatformSettings.
                base.CommandInsertProduct(pluginVersion, ReadPlatformSettings());
            }
            else
            {
                BelviLixNotLoaded();
            }
        }

        public override void CommandViewProduct(String userPrompt)
        {
            if (BelviLixLoaded())
            {
                base.CommandViewProduct(userPrompt);
            }
            else
            {
                BelviLixNotLoaded();
            }
        }

        public override List<BelviLixProjectSystem> GetPipingSystems()
        {
            // Systems are concatenated in the order radiators, fan coils, radiant, and duplicates
            // are not removed.
            List<BelviLixProjectSystem> result = new List<BelviLixProjectSystem>();
            result.AddRange(GetBelviLixSystemsWithName(MagiComUtils.SystemTypeName.RADIATORS.ToString()));
            result.AddRange(GetBelviLixSystemsWithName(MagiComUtils.SystemTypeName.FANCOILS.ToString()));
            result.AddRange(GetBelviLixSystemsWithName(MagiComUtils.SystemTypeName.RADIANT.ToString()));
            return result;
        }

        public override string GetProductHyperlink(String id)
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetPartHyperlink(id);
        }

        public override string GetPlatformName()
        {
            return "AutoCAD";
        }

        public override string GetPlatformVersion()
        {
            // Example: AutoCAD version 24.1 gives "24.1".
            return String.Format("{0}.{1}",
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major.ToString(),
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor.ToString());
        }

        public override int GetBelviLixVersion()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetVersion();
        }

        private PlatformSettings ReadPlatformSettings()
        {
            // All unit objects are created before the try so the catch can assign fallback values
            // without null checks.
            PlatformSettings platformSettings = new PlatformSettings
            {
                Language = new Language(),
                PipingLiquidFlowUnit = new FlowUnit(),
                PipingLiquidPressureUnit = new PressureUnit(),
                PipingLiquidTemperatureUnit = new TemperatureUnit(),
                WaterLiquidFlowUnit = new FlowUnit(),
                WaterLiquidPressureUnit = new PressureUnit(),
                WaterLiquidTemperatureUnit = new TemperatureUnit(),
                SprinklerLiquidFlowUnit = new FlowUnit(),
                SprinklerLiquidPressureUnit = new PressureUnit(),
                SprinklerLiquidTemperatureUnit = new TemperatureUnit()
            };

            try
            {
                // Any exception in these reads jumps to the catch, which overwrites every field
                // with fixed defaults, including fields already read.
                platformSettings.Language.Value = ACADUtils.GetAutoCadLanguage();

                MagiComUtils magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
                magiComUtils.GetPipingSystemsFlowUnitAndLabel(out string flowUnitValue, out string flowUnitName);
                platformSettings.PipingLiquidFlowUnit.Value = flowUnitValue;
                platformSettings.PipingLiquidFlowUnit.Name = flowUnitName;

                magiComUtils.GetPipingSystemsPressureUnitAndLabel(out string pUnitValue, out string pUnitName);
                platformSettings.PipingLiquidPressureUnit.Value = pUnitValue;
                platformSettings.PipingLiquidPressureUnit.Name = pUnitName;

                magiComUtils.GetPipingSystemsTemperatureUnitAndLabel(out string tUnitValue, out string tUnitName);
                platformSettings.PipingLiquidTemperatureUnit.Value = tUnitValue;
                platformSettings.PipingLiquidTemperatureUnit.Name = tUnitName;

                magiComUtils.GetWaterSystemsFlowUnitAndLabel(out flowUnitValue, out flowUnitName);
                platformSettings.WaterLiquidFlowUnit.Value = flowUnitValue;
                platformSettings.WaterLiquidFlowUnit.Name = flowUnitName;

                magiComUtils.GetWaterSystemsPressureUnitAndLabel(out pUnitValue, out pUnitName);
                platformSettings.WaterLiquidPressureUnit.Value = pUnitValue;
                platformSettings.WaterLiquidPressureUnit.Name = pUnitName;

                magiComUtils.GetWaterSystemsTemperatureUnitAndLabel(out tUnitValue, out tUnitName);
                platformSettings.WaterLiquidTemperatureUnit.Value = tUnitValue;
                platformSettings.WaterLiquidTemperatureUnit.Name = tUnitName;

                magiComUtils.GetSprinklerSystemsFlowUnitAndLabel(out flowUnitValue, out flowUnitName);
                platformSettings.SprinklerLiquidFlowUnit.Value = flowUnitValue;
                platformSettings.SprinklerLiquidFlowUnit.Name = flowUnitName;

                magiComUtils.GetSprinklerSystemsPressureUnitAndLabel(out pUnitValue, out pUnitName);
                platformSettings.SprinklerLiquidPressureUnit.Value = pUnitValue;
                platformSettings.SprinklerLiquidPressureUnit.Name = pUnitName;

                magiComUtils.GetSprinklerSystemsTemperatureUnitAndLabel(out tUnitValue, out tUnitName);
                platformSettings.SprinklerLiquidTemperatureUnit.Value = tUnitValue;
                platformSettings.SprinklerLiquidTemperatureUnit.Name = tUnitName;
            }
            catch
            {
                // The fallbacks are English, l/s flow, kPa pressure and Celsius for piping and
                // water; only sprinkler pressure falls back to mbar.
                platformSettings.Language.Value = "en";
                platformSettings.PipingLiquidFlowUnit.Value = "l/s";
                platformSettings.PipingLiquidFlowUnit.Name = "Liters per second";

                platformSettings.PipingLiquidPressureUnit.Value = "kPa";
                platformSettings.PipingLiquidPressureUnit.Name = "Kilopascals";

                platformSettings.PipingLiquidTemperatureUnit.Value = "C";
                platformSettings.PipingLiquidTemperatureUnit.Name = "Celsius";

                platformSettings.WaterLiquidFlowUnit.Value = "l/s";
                platformSettings.WaterLiquidFlowUnit.Name = "Liters per second";

                platformSettings.WaterLiquidPressureUnit.Value = "kPa";
                platformSettings.WaterLiquidPressureUnit.Name = "Kilopascals";

                platformSettings.WaterLiquidTemperatureUnit.Value = "C";
                platformSettings.WaterLiquidTemperatureUnit.Name = "Celsius";

                platformSettings.SprinklerLiquidFlowUnit.Value = "l/s";
                platformSettings.SprinklerLiquidFlowUnit.Name = "Liters per second";

                platformSettings.SprinklerLiquidPressureUnit.Value = "mbar";
                platformSettings.SprinklerLiquidPressureUnit.Name = "Millibars";

                platformSettings.SprinklerLiquidTemperatureUnit.Value = "C";
                platformSettings.SprinklerLiquidTemperatureUnit.Name = "Celsius";
            }

            return platformSettings;
        }

        private bool BelviLixLoaded()
        {
            BelviLixVersion belviLixVersionNumber = new BelviLixVersion();
            // Compares the loaded BelviLix against the fixed minimum held in BelviLixVersion.
            return MagiComUtils.GetMagiComUtilsInstance().IsBelviLixLoaded(belviLixVersionNumber.Version, true);
        }

        private void BelviLixNotLoaded()
        {
            // The text is "BelviLix project version 20170000", then a line break, then "or later
            // is required for this operation."
            string description = "BelviLix project version " + new BelviLixVersion().Version + "\r\nor later is required for this operation.";
            System.Windows.MessageBox.Show(description, CustomerData.Customer + " operation",
                                      System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        private List<BelviLixProjectSystem> GetBelviLixSystemsWithName(string systemName)
        {
            // Passes the system type name to the shared MagiCom instance, which does the lookup.
            return MagiComUtils.GetMagiComUtilsInstance().GetSystems(systemName);
        }

        /// <summary>
        /// Holds the minimum BelviLix version for the product commands; both the load check and the
        /// error message read it from here.
        /// </summary>
        private class BelviLixVersion
        {
            private const int IntVersion = 20170000;
            public int Version { get { return IntVersion; } }
        }
    }
}
