using Autodesk.AutoCAD.DatabaseServices;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Text stored on a drawing object as an xrecord under an application name and a variable name.
    /// </summary>
    public static class XDataUtils
    {
        private static Database ActiveDatabase
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database; }
        }

        /// <summary>
        /// string.Empty when the object has no such xrecord.
        /// </summary>
        public static string GetXrecord(string handle, string applicationName, string variableName)
        {
            return ActiveDatabase.GetXrecord(handle, applicationName, variableName) ?? string.Empty;
        }

        /// <summary>
        /// Replaces an xrecord of the same names.
        /// </summary>
        public static void SetXrecord(string handle, string applicationName, string variableName, string value)
        {
            ActiveDatabase.SetXrecord(handle, applicationName, variableName, value);
        }
    }
}
