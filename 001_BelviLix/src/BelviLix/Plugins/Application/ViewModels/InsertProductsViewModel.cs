using System.Collections.Generic;
using System.Linq;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Application.ViewModels
{
    /// <summary>
    /// Choice of the variant of the product and of its systems: a ventilation system, and for a
    /// climate beam also its cooling and heating systems.
    /// </summary>
    public class InsertProductsViewModel
    {
        /// <summary>
        /// The first product is the one edited. The systems start from roomSettings when given, else
        /// from the selected variant.
        /// </summary>
        public InsertProductsViewModel(List<AirDevice> airDevices, List<BelviLixProjectSystem> ventilationSystems, IEnumerable<BelviLixProjectSystem> coolingAndHeatingSystems,
                                       bool selectSystems, InsertProductsViewConfig viewConfig, PlatformSettings settings, RoomSettings roomSettings)
        {
            AirDevice = airDevices.First();
            VentilationSystems = ventilationSystems;
            CoolingAndHeatingSystems = coolingAndHeatingSystems.ToList();
            SelectSystems = selectSystems;
            Settings = settings;
            SelectedVariant = AirDevice.GetSelectedVariant();

            ClimateBeamVariant beamVariant = SelectedVariant as ClimateBeamVariant;
            SelectedSystem = Find(VentilationSystems, roomSettings != null ? roomSettings.SupplySystemID : SelectedVariant.SystemId);
            SelectedCoolingSystem = Find(CoolingAndHeatingSystems, roomSettings != null ? roomSettings.CoolingSystemID : beamVariant?.CoolingSystem?.ID);
            SelectedHeatingSystem = Find(CoolingAndHeatingSystems, roomSettings != null ? roomSettings.HeatingSystemID : beamVariant?.HeatingSystem?.ID);
        }

        public AirDevice AirDevice { get; private set; }

        public List<BelviLixProjectSystem> VentilationSystems { get; private set; }

        public List<BelviLixProjectSystem> CoolingAndHeatingSystems { get; private set; }

        public bool SelectSystems { get; private set; }

        public PlatformSettings Settings { get; private set; }

        public bool IsClimateBeam { get { return AirDevice is ClimateBeam; } }

        public AirDeviceVariant SelectedVariant { get; set; }

        public BelviLixProjectSystem SelectedSystem { get; set; }

        public BelviLixProjectSystem SelectedCoolingSystem { get; set; }

        public BelviLixProjectSystem SelectedHeatingSystem { get; set; }

        /// <summary>
        /// Writes the choice into the product: the selected variant and, when systems are
        /// selected, the variant's systems.
        /// </summary>
        public void Apply()
        {
            AirDevice.SetSelectedVariantWithIndex(AirDevice.Variants.IndexOf(SelectedVariant));
            if (!SelectSystems)
                return;

            SelectedVariant.SystemId = SelectedSystem?.ID;
            ClimateBeamVariant beamVariant = SelectedVariant as ClimateBeamVariant;
            if (beamVariant != null)
            {
                beamVariant.CoolingSystem = SelectedCoolingSystem;
                beamVariant.HeatingSystem = SelectedHeatingSystem;
            }
        }

        private static BelviLixProjectSystem Find(List<BelviLixProjectSystem> systems, string id)
        {
            return systems.Find(system => system.ID == id);
        }
    }
}
