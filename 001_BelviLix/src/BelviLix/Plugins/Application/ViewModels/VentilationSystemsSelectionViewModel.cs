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
            Systems = systems;
            SelectedVentilationSupplySystem = Find(systemIDs, 0);
            SelectedVentilationExtractSystem = Find(systemIDs, 1);
            SelectedHeatingSupplySystem = Find(systemIDs, 2);
            SelectedCoolingSupplySystem = Find(systemIDs, 3);
        }

        public string PlatformName { get; private set; }

        public List<BelviLixProjectSystem> Systems { get; private set; }

        public BelviLixProjectSystem SelectedVentilationSupplySystem { get; set; }

        public BelviLixProjectSystem SelectedVentilationExtractSystem { get; set; }

        public BelviLixProjectSystem SelectedHeatingSupplySystem { get; set; }

        public BelviLixProjectSystem SelectedCoolingSupplySystem { get; set; }

        private BelviLixProjectSystem Find(List<string> systemIDs, int index)
        {
            if (systemIDs == null || index >= systemIDs.Count)
                return null;
            return Systems.Find(system => system.ID == systemIDs[index]);
        }
    }
}
