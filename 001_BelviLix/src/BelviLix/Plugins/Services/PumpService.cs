using System.Collections.Generic;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Pump;

namespace BelviLix.Plugins.Services
{
    /// <summary>
    /// Platform part of the pump commands: reading the duty point from the drawing, inserting a pump
    /// and picking an inserted one.
    /// </summary>
    public abstract class PumpService
    {
        /// <summary>
        /// Returns null when the user cancels.
        /// </summary>
        public abstract PumpPipeworkData ReadPipeData(List<BelviLixProjectSystem> systems);

        public abstract string InsertPump(BelviLix.Plugins.Models.Pump.Pump pump);

        /// <summary>
        /// Returns the handle of the picked pump, or null.
        /// </summary>
        public abstract string PumpSelection(string userPrompt);
    }
}
