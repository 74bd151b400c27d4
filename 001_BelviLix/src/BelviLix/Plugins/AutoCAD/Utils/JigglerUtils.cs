using System.Windows.Media.Media3D;

using Autodesk.AutoCAD.EditorInput;

using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Lets the user place parts that were created around a base point.
    /// </summary>
    public static class JigglerUtils
    {
        public enum JigglingResult
        {
            Success,
            Cancelled
        }

        /// <summary>
        /// Asks for the new position of basePoint (prompt null: a default prompt) and moves the
        /// parts by the displacement; without a picked point (Esc) the parts stay and the result
        /// is Cancelled.
        /// </summary>
        public static JigglingResult Jigg(AcadHandlesList handles, Point3D basePoint, string prompt)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult result = editor.GetPoint(prompt ?? "Pick the insertion point: ");
            if (result.Status != PromptStatus.OK)
            {
                return JigglingResult.Cancelled;
            }
            Vector3D displacement = new Vector3D(result.Value.X - basePoint.X, result.Value.Y - basePoint.Y, result.Value.Z - basePoint.Z);
            MagiComUtils.GetMagiComUtilsInstance().MovePart(handles, displacement);
            return JigglingResult.Success;
        }
    }
}
