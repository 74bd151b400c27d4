using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Selection, coordinates, objects and messages of the active AutoCAD document.
    /// </summary>
    public static class ACADUtils
    {
        private static Document ActiveDocument
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }

        /// <summary>
        /// Point given in the current UCS, returned in world coordinates.
        /// </summary>
        public static Point3D TransformByUCSNoInverse(Point3D point)
        {
            Point3d world = new Point3d(point.X, point.Y, point.Z).TransformBy(ActiveDocument.Editor.CurrentUserCoordinateSystem);
            return new Point3D(world.X, world.Y, world.Z);
        }

        /// <summary>
        /// Direction given in the current UCS, returned in world coordinates.
        /// </summary>
        public static Vector3D TransformByUCS(Vector3D vector)
        {
            Vector3d world = new Vector3d(vector.X, vector.Y, vector.Z).TransformBy(ActiveDocument.Editor.CurrentUserCoordinateSystem);
            return new Vector3D(world.X, world.Y, world.Z);
        }

        /// <summary>
        /// The newest object of the drawing; default(ObjectId) when the drawing is empty.
        /// </summary>
        public static ObjectId GetLastObjectId()
        {
            IReadOnlyList<ObjectId> objectIds = ActiveDocument.Database.ObjectIds;
            return objectIds.Count > 0 ? objectIds[objectIds.Count - 1] : default(ObjectId);
        }

        /// <summary>
        /// Handles of the objects added after lastObjectId (all objects when it is default or unknown), oldest first.
        /// </summary>
        public static List<string> GetInstalledObjectHandles(ObjectId lastObjectId)
        {
            List<string> handles = GetAllObjectHandles();
            return handles.Skip(handles.IndexOf(lastObjectId.Handle) + 1).ToList();
        }

        /// <summary>
        /// Handles of all objects of the drawing, oldest first.
        /// </summary>
        public static List<string> GetAllObjectHandles()
        {
            return ActiveDocument.Database.ObjectIds.Select(objectId => objectId.Handle).ToList();
        }

        /// <summary>
        /// True when exactly one object was selected before the command (pick-first selection).
        /// </summary>
        public static bool SingleObjectSelected(out string handle)
        {
            PromptSelectionResult result = ActiveDocument.Editor.SelectImplied();
            if (result.Status == PromptStatus.OK && result.Value.GetObjectIds().Length == 1)
            {
                handle = result.Value.GetObjectIds()[0].Handle;
                return true;
            }
            handle = string.Empty;
            return false;
        }

        /// <summary>
        /// Asks the user to select objects: picked objects give OK; Enter and Esc give RETURN
        /// (the prompts say Esc continues without data), with an empty list.
        /// </summary>
        public static AcadHandlesList SelectObjects(string prompt, out SelectObjectsRetVal retVal)
        {
            AcadHandlesList handles = new AcadHandlesList();
            PromptSelectionResult result = ActiveDocument.Editor.GetSelection(prompt);
            switch (result.Status)
            {
                case PromptStatus.OK:
                    retVal = SelectObjectsRetVal.OK;
                    handles.AddRange(result.Value.GetObjectIds().Select(objectId => objectId.Handle));
                    break;
                case PromptStatus.None:
                case PromptStatus.Cancel:
                    retVal = SelectObjectsRetVal.RETURN;
                    break;
                default:
                    retVal = SelectObjectsRetVal.Error;
                    break;
            }
            return handles;
        }

        /// <summary>
        /// As SelectObjects above; with singleObject only the first picked object is kept.
        /// </summary>
        public static AcadHandlesList SelectObjects(string prompt, ref SelectObjectsRetVal retVal, bool singleObject)
        {
            AcadHandlesList handles = SelectObjects(prompt, out retVal);
            if (singleObject && handles.Count > 1)
            {
                handles.RemoveRange(1, handles.Count - 1);
            }
            return handles;
        }

        /// <summary>
        /// Rotates the vector about the Z axis by angle degrees, counterclockwise seen from above.
        /// </summary>
        public static Vector3D RotateVector(Vector3D vector, double angle)
        {
            double radians = angle * Math.PI / 180.0;
            return new Vector3D(
                vector.X * Math.Cos(radians) - vector.Y * Math.Sin(radians),
                vector.X * Math.Sin(radians) + vector.Y * Math.Cos(radians),
                vector.Z);
        }

        public static Point3D MovePointByVector(Point3D point, Vector3D vector)
        {
            return point + vector;
        }

        public static Vector3D AcadVectorToDotNetVector(Vector3d vector)
        {
            return new Vector3D(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// Adds a multiline text at position (world coordinates) running along direction; color is 0xRRGGBB.
        /// </summary>
        public static void CreateMultilineText(string text, Point3D position, Vector3D direction, double width,
            string layerName, string textStyleName, double textHeight, int color, MtextAlign align)
        {
            MText multilineText = new MText
            {
                Contents = text,
                Location = new Point3d(position.X, position.Y, position.Z),
                Direction = new Vector3d(direction.X, direction.Y, direction.Z),
                Width = width,
                Layer = layerName,
                TextStyleName = textStyleName,
                TextHeight = textHeight,
                Color = color,
                Attachment = (AttachmentPoint)align
            };
            ActiveDocument.Database.AddObject(multilineText);
        }

        /// <summary>
        /// Two-letter code of AutoCAD's language, such as "en".
        /// </summary>
        public static string GetAutoCadLanguage()
        {
            return new CultureInfo(SystemObjects.DynamicLinker.ProductLcid).TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Writes the message on the AutoCAD command line.
        /// </summary>
        public static void WriteMessage(string message)
        {
            ActiveDocument.Editor.WriteMessage(message);
        }
    }
}
