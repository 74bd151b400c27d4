using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using BelviLix.Plugins.AutoCAD.Properties;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.AutoCAD.Ventilation;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Services;
using Autodesk.AutoCAD.DatabaseServices;

namespace BelviLix.Plugins.AutoCAD.Spaces
{
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    /// <summary>
    /// Rooms in AutoCAD: a room is its border curve, and its settings are kept in an xrecord on
    /// that curve.
    /// </summary>
    public class SpaceACADService : SpaceService
    {
        /// <summary>
        /// The room commands need nothing from the ventilation service; it is taken so that the
        /// application can pass the service it created.
        /// </summary>
        public SpaceACADService(VentilationACADService ventilationService)
        {
        }

        /// <summary>
        /// Returns the handles of the picked room border curves, or the handle of the newly drawn
        /// border. Enter or Esc returns an empty list.
        /// </summary>
        public override List<string> SelectRooms(RoomSelectionType selectionType, double roomHeight)
        {
            if (selectionType == RoomSelectionType.DrawRoom)
            {
                return DrawRoom();
            }

            // A pick is accepted only when every picked object is a closed curve; otherwise the
            // user is told and asked again.
            while (true)
            {
                SelectObjectsRetVal retVal;
                AcadHandlesList selectedHandles = ACADUtils.SelectObjects(Resources.RoomBorderSelectionText, out retVal);
                if (retVal != SelectObjectsRetVal.OK)
                {
                    return new List<string>();
                }

                Database database = Application.DocumentManager.MdiActiveDocument.Database;
                if (selectedHandles.Count > 0 && selectedHandles.TrueForAll(handle => (database.GetObject(handle) as Curve)?.Closed == true))
                {
                    return selectedHandles;
                }
                ACADUtils.WriteMessage(Resources.InvalidRoomShapeText);
            }
        }

        public override void SaveRoomSettings(string roomId, RoomSettings settings)
        {
            CustomerData customerData = CustomerData.CustomerSpecificData;
            XDataUtils.SetXrecord(roomId, customerData.XRecordApplicationName, customerData.XRecordVariableName + "_roomSettings",
                XmlSerializeUtils.SerializeObject(settings));
        }

        /// <summary>
        /// Draws a rectangular room border from two picked corners and returns its handle; a
        /// cancelled pick returns an empty list.
        /// </summary>
        private List<string> DrawRoom()
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult firstCorner = editor.GetPoint(Resources.FirstCornerSelectText);
            if (firstCorner.Status != PromptStatus.OK)
            {
                return new List<string>();
            }
            PromptPointResult secondCorner = editor.GetPoint(Resources.SecondCornerSelectText);
            if (secondCorner.Status != PromptStatus.OK)
            {
                return new List<string>();
            }

            // The last object id is taken before the command runs, so only the new border is found.
            ObjectId lastObjectId = ACADUtils.GetLastObjectId();
            editor.Command("_RECTANG", firstCorner.Value, secondCorner.Value);
            return ACADUtils.GetInstalledObjectHandles(lastObjectId);
        }
    }
}
