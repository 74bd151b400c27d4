using System.Collections.Generic;
using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.Application.ViewModels
{
    /// <summary>
    /// The four systems of a room: ventilation supply and extract, heating and cooling supply.
    /// </summary>
    public class VentilationSystemsSelectionViewModel
    {
        /// <summary>
        /// systemIDs, in the order supply, extract, heating, cooling, give the starting selection.
        /// </summary>
        public VentilationSystemsSelectionViewModel(string platformName, List<string> systemIDs, List<BelviLixProjectSystem> systems)
        {
            PlatformName = platformName;
            VentilationSystems = systems.FindAll(system => system.PipeSystemType == Utils.PipeSystemType.NONE);
            HeatingSystems = systems.FindAll(system => system.PipeSystemType == Utils.PipeSystemType.HEATING);
            CoolingSystems = systems.FindAll(system => system.PipeSystemType == Utils.PipeSystemType.COOLING);
            SelectedVentilationSupplySystem = Find(VentilationSystems, systemIDs, 0);
            SelectedVentilationExtractSystem = Find(VentilationSystems, systemIDs, 1);
            SelectedHeatingSupplySystem = Find(HeatingSystems, systemIDs, 2);
            SelectedCoolingSupplySystem = Find(CoolingSystems, systemIDs, 3);
        }

        public string PlatformName { get; private set; }

        /// <summary>
        /// The choices of the two ventilation boxes; the heating and cooling boxes have their own.
        /// </summary>
        public List<BelviLixProjectSystem> VentilationSystems { get; private set; }

        public List<BelviLixProjectSystem> HeatingSystems { get; private set; }

        public List<BelviLixProjectSystem> CoolingSystems { get; private set; }

        public BelviLixProjectSystem SelectedVentilationSupplySystem { get; set; }

        public BelviLixProjectSystem SelectedVentilationExtractSystem { get; set; }

        public BelviLixProjectSystem SelectedHeatingSupplySystem { get; set; }

        public BelviLixProjectSystem SelectedCoolingSupplySystem { get; set; }

        private static BelviLixProjectSystem Find(List<BelviLixProjectSystem> systems, List<string> systemIDs, int index)
        {
            if (systemIDs == null || index >= systemIDs.Count)
                return null;
            return systems.Find(system => system.ID == systemIDs[index]);
        }
    }
}
