using System.Collections.Generic;
using MagiDefines;

namespace BelviLix.Plugins.Models.AHU
{
    /// <summary>
    /// The ductwork systems picked for an air handling unit: supply and outdoor systems on the
    /// supply side, extract and exhaust systems on the extract side.
    /// </summary>
    public class AirSides
    {
        public AirSide SupplyAirSide { get; } = new AirSide();
        public AirSide ExtractAirSide { get; } = new AirSide();

        public bool ContainsSystem(string systemId)
        {
            return SupplyAirSide.ContainsSystem(systemId) || ExtractAirSide.ContainsSystem(systemId);
        }

        /// <summary>
        /// Adds the system to the side its type belongs to; a system of any other type is ignored.
        /// </summary>
        public void AddSystem(string systemId, EWA_SystemType systemType, double airFlow, double pressureDrop)
        {
            AirSideSystem system = new AirSideSystem
            {
                ID = systemId,
                SystemType = systemType,
                AirFlow = airFlow,
                PressureDrop = pressureDrop
            };
            switch (systemType)
            {
                case EWA_SystemType.EWAST_SUPPLY:
                case EWA_SystemType.EWAST_OUTDOOR:
                    SupplyAirSide.Systems.Add(system);
                    break;
                case EWA_SystemType.EWAST_EXTRACT:
                case EWA_SystemType.EWAST_EXHAUST:
                    ExtractAirSide.Systems.Add(system);
                    break;
            }
        }
    }

    /// <summary>
    /// The systems of one air side of a unit.
    /// </summary>
    public class AirSide
    {
        public List<AirSideSystem> Systems { get; } = new List<AirSideSystem>();

        public bool SystemFound(EWA_SystemType systemType)
        {
            return Systems.Exists(system => system.SystemType == systemType);
        }

        public bool ContainsSystem(string systemId)
        {
            return Systems.Exists(system => system.ID == systemId);
        }
    }

    /// <summary>
    /// A system read from the ductwork: its id, type, air flow in l/s and pressure drop in Pa.
    /// </summary>
    public class AirSideSystem
    {
        public string ID { get; set; }
        public EWA_SystemType SystemType { get; set; }
        public double AirFlow { get; set; }
        public double PressureDrop { get; set; }
    }
}
