namespace MagiDefines
{
    /// <summary>
    /// System type ids of the BelviLix ductwork systems, as the part attribute "/Part/System/Type/ID" gives them.
    /// </summary>
    public enum EWA_SystemType
    {
        EWAST_SUPPLY = 1,
        EWAST_EXTRACT = 2,
        EWAST_OUTDOOR = 3,
        EWAST_EXHAUST = 4
    }
}

namespace BelviLix.Plugins
{
    /// <summary>
    /// BelviLix type ids used by the plug-ins.
    /// </summary>
    public static class MagiDefines
    {
        /// <summary>
        /// System type ids of the BelviLix systems. Outside and Exhaust have the same values as
        /// EWAST_OUTDOOR and EWAST_EXHAUST of the ductwork enum.
        /// </summary>
        public enum EWA_SystemType
        {
            Outside = 3,
            Exhaust = 4,
            Cooling = 5,
            EWA_SUB_OA = 6,
            EWA_SUB_CHW = 7,
            EWA_SUB_HW = 8,
            EWA_SUB_SPRI = 9
        }

        /// <summary>
        /// Product type ids of the QPD product database.
        /// </summary>
        public enum EWA_QPD_ProducttypeID
        {
            PUMP = 1
        }

        /// <summary>
        /// Returns the BelviLix type define of a QPD product class name, or -1 for an unknown name.
        /// </summary>
        public static int GetTypeDefineByQPDClassName(string qpdClassName)
        {
            switch (qpdClassName)
            {
                case "dSupplyType": return 1;
                case "dExtractType": return 2;
                case "dExhaustType": return 3;
                case "dOutdoorType": return 4;
                case "dOtherComponentType": return 5;
                case "dFlowDamperType": return 6;
                case "CoolingBeamType": return 7;
                default: return -1;
            }
        }
    }
}
