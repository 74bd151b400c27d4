/*
 * Uses a shared MagiCom instance to read pump sizing data from the drawing and to place pumps.
 * ReadPipeData repeats the AutoCAD selection until a supported pipe yields flow, pressure-drop and
 * temperature data, or the selection fails. PumpSelection repeats until the pick is a pump from
 * the configured manufacturer. InsertPump writes the pump into a temporary product database,
 * inserts it with -MAGIINSPROD, and then deletes that database. CreateTempDatabase has to run
 * before the deletion because it creates the QPDManager that the deletion uses.
 */
using BelviLix.Plugins.AutoCAD.Utils;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.Plugins.AutoCAD.Pump
{
    /// <summary>
    /// Reads pump sizing data from a selected pipe and inserts the chosen pump into the BelviLix
    /// project through a temporary product database.
    /// </summary>
    public class PumpACADService : PumpService
    {
        private const string DialogCaption = "Pump pipe selection";

        /// <summary>
        /// Singleton instance fetched once at construction and reused for every part query.
        /// </summary>
        private readonly MagiComUtils magiCom;
        /// <summary>
        /// Set by CreateTempDatabase on each insert and used afterwards by InsertPump to delete
        /// that database; null before the first insert.
        /// </summary>
        private QPDManager qpdManager;

        public PumpACADService(string pluginName)
        {
            PluginName = pluginName;
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
        }

        public string PluginName { get; set; }

        public override PumpPipeworkData ReadPipeData(List<BelviLixProjectSystem> systems)
        {
            SelectObjectsRetVal retVal;
            // Only Fail ends the loop without data; an unsupported pick, or any selection result
            // other than Success or Fail, shows the message below and prompts again.
            do {
                AcadHandlesList objectList = ACADUtils.SelectObjects(String.Format("{0} - Select the pipe root where to read the data for pump sizing", PluginName), out retVal);
                switch (retVal)
                {
                    case SelectObjectsRetVal.Success:
                        {
                            // Only the first selected object is used. An unsupported pick leaves
                            // the switch to the message box below and the loop prompts again.
                            if (!HandleSelection(systems, objectList.First(), out var pumpPipeworkData)) break;
                            return pumpPipeworkData;
                        }

                    case SelectObjectsRetVal.Fail:
                        {
                            return null;
                        }
                }
                System.Windows.MessageBox.Show("Selected object is not supported pipe root.", DialogCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            } while (true);
        }

        public override string InsertPump(Models.Pump.Pump pump)
        {
            string pumpProductCode = null;

            try
            {
                // Has to come before the command, which reads the pump from the temporary file;
                // the call may replace pump through ref.
                CreateTempDatabase(ref pump);

                ACAD.AutoCadCommandLine.MagiInsProd(pump.QpdTempFileName, pump.Class, pump.ID);
                // The code comes from the selected variant after the insertion; an exception in
                // any of these steps shows the message and leaves the result null.
                pumpProductCode = pump.GetSelectedVariant().GetProductCodeAll();
                qpdManager.DeleteDB(pump.QpdTempFileName);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Cannot insert pump to BelviLix project.{Environment.NewLine}{ex.Message}",
                   "Pump insert operation", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }

            return pumpProductCode;
        }

        public override string PumpSelection(string userPrompt)
        {
            SelectObjectsRetVal retVal = SelectObjectsRetVal.Success;
            // Repeats while picks succeed; Fail returns null at once, and any other non-Success
            // result ends the loop with null.
            while (retVal == SelectObjectsRetVal.Success)
            {
                AcadHandlesList objectIds = ACADUtils.SelectObjects(userPrompt, out retVal);
                if (retVal == SelectObjectsRetVal.Fail) return null;
                // Any exception while reading the pick or querying the part cancels the selection
                // with null.
                try
                {
                    // Only the first handle of the selection is checked.
                    string partHandle = objectIds.First();

                    // The part must be of the pump product type and from the configured
                    // manufacturer; otherwise a hint is written and the user picks again.
                    if (magiCom.IsPartOfType(partHandle, (uint)MagiDefines.EWA_QPD_ProducttypeID.PUMP) &&
                        magiCom.IsPartOfManufacturer(partHandle, CustomerSpecificData.ManufacturerName))
                    {
                        return partHandle;
                    }

                    ACADUtils.WriteMessage($"Please select {CustomerSpecificData.ManufacturerName} pump product.");

                }
                catch { return null; }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the part, or the single part connected to a picked open end,
        /// belongs to one of the given systems and its type name contains "pipe"; circulation water
        /// pipes are refused with a message.
        /// </summary>
        private bool HandleSelection(List<BelviLixProjectSystem> systems, string partHandle,
            out PumpPipeworkData pipeworkData)
        {
            // pipeworkData is always non-null, even when false is returned.
            pipeworkData = new PumpPipeworkData();
            // Lower-casing the type name makes the Contains checks below case-insensitive against
            // their lower-case literals.
            string mainType = magiCom.GetPartAttribute<string>(partHandle, "/part/type/name").ToLower();
            if (mainType.Contains("open end"))
            {
                // An open end with zero or several connections is rejected because no single
                // neighbouring part can be chosen.
                if (magiCom.GetPartAttribute<int>(partHandle, "count(/part/connection)") == 1)
                {
                    partHandle = magiCom.GetPartAttribute<string>(partHandle, "/part/connection[0]/connectedto");
                    mainType = magiCom.GetPartAttribute<string>(partHandle, "/part/type/name").ToLower();
                }
                else
                {
                    System.Windows.MessageBox.Show("Can't find closest pipe.", DialogCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
            }

            string systemId = magiCom.GetPartAttribute<string>(partHandle, "/part/system/id");
            int systemIndex = systems.FindIndex(projectSystem => projectSystem.ID == systemId);
            // Null when the part's system ID is not among the given systems; the branch below runs
            // only when a match was found, so SystemTypeID is never read from null.
            BelviLixProjectSystem belviLixProjectSystem = systemIndex != -1 ? systems[systemIndex] : null;

            if (systemIndex != -1 && mainType.Contains("pipe"))
            {
                // Checked first, so a name containing both "circ water" and "hot water" is
                // refused. Otherwise the first matching branch decides which quantities are read,
                // and sprinkler pipes fill PressureDropMbar instead of PressureDrop.
                if (mainType.Contains("circ water"))
                {
                    System.Windows.MessageBox.Show("Direct circulation water pipe selection is not allowed. Select hot water pipe part.", DialogCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    return false;
                }
                else if (mainType.Contains("sprinkler"))
                {
                    pipeworkData.Flow = magiCom.GetPartAttribute<double>(partHandle, "/part/qv_sizingflow/ls");
                    pipeworkData.PressureDropMbar = magiCom.GetPartAttribute<double>(partHandle, "/part/sprcalc/ptot/mbar");
                }
                else if (mainType.Contains("supply"))
                {
                    pipeworkData.Flow = magiCom.GetPartAttribute<double>(partHandle, "/part/qv_sizingflow/ls");
                    pipeworkData.PressureDrop = magiCom.GetPartAttribute<double>(partHandle, "/part/ptot_sizingflow/pa");
                }
                else if (mainType.Contains("cold water"))
                {
                    pipeworkData.Flow = magiCom.GetPartAttribute<double>(partHandle, "/part/qv_sizingflow/ls");
                    pipeworkData.PressureDrop = magiCom.GetPartAttribute<double>(partHandle, "/part/ptot_sizingflow/pa");
                }
                else if (mainType.Contains("hot water"))
                {
                    // Hot water pipes also read the circulation flow and circulation pressure
                    // drop.
                    pipeworkData.Flow = magiCom.GetPartAttribute<double>(partHandle, "/part/qv_sizingflow/ls");
                    pipeworkData.PressureDrop = magiCom.GetPartAttribute<double>(partHandle, "/part/ptot_sizingflow/pa");
                    pipeworkData.CirculationFlow = magiCom.GetPartAttribute<double>(partHandle, "/part/qv_circulationflowsum/ls");
                    pipeworkData.CirculationPressureDrop = magiCom.GetPartAttribute<double>(partHandle, "/part/ptot_circulation/pa");
                }

                string supplyTempAtribute;

                // Heating systems (EWA_SUB_OA) read the system's supply temperature, EWA_SUB_CHW
                // systems read cold or hot water temperatures, and sprinkler temperature is set to
                // 0. Any other type leaves PumpSystemType and SupplyTemp unset but still returns
                // true.
                switch (belviLixProjectSystem.SystemTypeID)
                {
                    case MagiDefines.EWA_SystemType.EWA_SUB_OA:
                        pipeworkData.PumpSystemType = MagiDefines.EWA_SystemType.EWA_SUB_OA;
                        // The path selects the project's heating system by this system's Index.
                        supplyTempAtribute = $"/project/heating/system[{belviLixProjectSystem.Index}]/temp/supply";
                        pipeworkData.SupplyTemp = magiCom.GetPartAttribute<double>(partHandle, supplyTempAtribute);
                        break;
                    case MagiDefines.EWA_SystemType.EWA_SUB_CHW:
                        // The part's own system type ID chooses between the cold and hot water
                        // attributes; a value other than these two sets nothing.
                        MagiDefines.EWA_SystemType systemType =
                            (MagiDefines.EWA_SystemType)magiCom.GetPartAttribute<int>(partHandle, "/part/system/type/id");
                        switch (systemType)
                        {
                            case MagiDefines.EWA_SystemType.EWA_SUB_CHW:
                                pipeworkData.PumpSystemType = MagiDefines.EWA_SystemType.EWA_SUB_CHW;
                                supplyTempAtribute = $"/project/water/system[{belviLixProjectSystem.Index}]/temp/cold";
                                pipeworkData.SupplyTemp = magiCom.GetPartAttribute<double>(partHandle, supplyTempAtribute);
                                break;
                            case MagiDefines.EWA_SystemType.EWA_SUB_HW:
                                pipeworkData.PumpSystemType = MagiDefines.EWA_SystemType.EWA_SUB_HW;
                                supplyTempAtribute = $"/project/water/system[{belviLixProjectSystem.Index}]/temp/hot";
                                pipeworkData.SupplyTemp = magiCom.GetPartAttribute<double>(partHandle, supplyTempAtribute);
                                supplyTempAtribute = $"/project/water/system[{belviLixProjectSystem.Index}]/temp/circulation";
                                pipeworkData.CirculationSupplyTemp = magiCom.GetPartAttribute<double>(partHandle, supplyTempAtribute);
                                break;
                        }
                        break;
                    case MagiDefines.EWA_SystemType.EWA_SUB_SPRI:
                        pipeworkData.PumpSystemType = MagiDefines.EWA_SystemType.EWA_SUB_SPRI;
                        pipeworkData.SupplyTemp = 0.0;
                        break;
                }

                return true;
            }
            // Reached for parts outside the given systems or whose type name lacks "pipe".
            return false;
        }

        private void CreateTempDatabase(ref Models.Pump.Pump pump)
        {
            // A new manager replaces any previous one, so InsertPump's DeleteDB uses the manager
            // from the current insert.
            qpdManager = new QPDManager();
            qpdManager.OpenTempDb(ref pump);

            // Pump records are written only for a newly created data source; an existing one is
            // used as it is.
            if (pump.GetTempDatabaseDataSource() == TempDatabaseDataSource.New)
            {
                qpdManager.CreatePumpRecords(pump);
            }

            // The database is closed here, before InsertPump runs -MAGIINSPROD on the file.
            qpdManager.CloseDB();
        }
    }
}
