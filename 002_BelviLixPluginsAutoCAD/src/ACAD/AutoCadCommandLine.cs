/*
 * Runs the -MAGIINSPROD command in the active AutoCAD document's editor, passing the database
 * file, product class and product database ID as its three arguments.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
namespace BelviLix.Plugins.AutoCAD.ACAD
{
    public static class AutoCadCommandLine
    {
        public static void MagiInsProd(string databaseFile, string productClass, string productDatabaseId)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            ed.Command("-MAGIINSPROD", databaseFile, productClass, productDatabaseId);
        }
    }
}
