// Stand-in for AutoCAD: the command line editor, reading from standard input and writing to standard output.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        /// <summary>
        /// Enter without input.
        /// </summary>
        None,
        /// <summary>
        /// Esc.
        /// </summary>
        Cancel,
        Error
    }

    public class PromptPointResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public Point3d Value { get; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] objectIds;

        internal SelectionSet(ObjectId[] objectIds)
        {
            this.objectIds = objectIds;
        }

        public ObjectId[] GetObjectIds()
        {
            return objectIds;
        }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        /// <summary>
        /// Null unless Status is OK.
        /// </summary>
        public SelectionSet Value { get; }
    }

    public class Editor
    {
        private readonly Database database;

        internal Editor(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// Transforms user coordinates into world coordinates: the identity here.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem { get; } = Matrix3d.Identity;

        /// <summary>
        /// Writes the command; "_RECTANG" with two corners also adds the closed rectangular
        /// polyline through them to the drawing.
        /// </summary>
        public void Command(params object[] parameters)
        {
            Console.WriteLine(string.Join(" ", parameters));
            if (parameters.Length == 3 && "_RECTANG".Equals(parameters[0]) && parameters[1] is Point3d && parameters[2] is Point3d)
            {
                Point3d first = (Point3d)parameters[1], second = (Point3d)parameters[2];
                Polyline border = new Polyline { Closed = true };
                border.Vertices.AddRange(new[] { first, new Point3d(second.X, first.Y, first.Z), second, new Point3d(first.X, second.Y, first.Z) });
                database.AddObject(border);
            }
        }

        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Reads "x,y" or "x,y,z" (invariant culture); an empty line gives None, "esc" gives Cancel.
        /// </summary>
        public PromptPointResult GetPoint(string message)
        {
            string line = ReadLine(message);
            if (line.Trim() == "esc")
            {
                return new PromptPointResult(PromptStatus.Cancel, new Point3d());
            }
            if (line.Trim().Length == 0)
            {
                return new PromptPointResult(PromptStatus.None, new Point3d());
            }
            double[] coordinates = line.Split(',').Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray();
            return new PromptPointResult(PromptStatus.OK,
                new Point3d(coordinates[0], coordinates[1], coordinates.Length > 2 ? coordinates[2] : 0.0));
        }

        /// <summary>
        /// Reads the handles of the picked objects separated by spaces; an empty line gives None,
        /// "esc" gives Cancel.
        /// </summary>
        public PromptSelectionResult GetSelection(string message)
        {
            string line = ReadLine(message);
            if (line.Trim() == "esc")
            {
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            }
            if (line.Trim().Length == 0)
            {
                return new PromptSelectionResult(PromptStatus.None, null);
            }
            ObjectId[] picked = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(handle => new ObjectId(handle)).ToArray();
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(picked));
        }

        /// <summary>
        /// The pick-first selection: nothing is selected before a command here, so Error.
        /// </summary>
        public PromptSelectionResult SelectImplied()
        {
            return new PromptSelectionResult(PromptStatus.Error, null);
        }

        /// <summary>
        /// Writes the prompt and reads the answer; throws EndOfStreamException once the input has ended.
        /// </summary>
        private static string ReadLine(string message)
        {
            Console.WriteLine(message);
            string line = Console.ReadLine();
            if (line == null)
            {
                throw new EndOfStreamException("The input has ended.");
            }
            return line;
        }
    }
}
