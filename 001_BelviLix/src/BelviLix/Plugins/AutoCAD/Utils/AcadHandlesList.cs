using System.Collections.Generic;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Handles of AutoCAD objects.
    /// </summary>
    public class AcadHandlesList : List<string>
    {
    }
}
