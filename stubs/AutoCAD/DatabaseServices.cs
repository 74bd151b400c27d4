// Stand-in for AutoCAD: the drawing database, kept in memory.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Refers to one object of the database; default(ObjectId) refers to none.
    /// </summary>
    public struct ObjectId
    {
        internal ObjectId(string handle)
        {
            Handle = handle;
        }

        /// <summary>
        /// The object's handle, a hexadecimal string such as "2A0".
        /// </summary>
        public string Handle { get; }
    }

    /// <summary>
    /// Where the text of an MText sits relative to its location.
    /// </summary>
    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        BottomLeft = 7
    }

    /// <summary>
    /// Multiline text.
    /// </summary>
    public class MText
    {
        public string Contents { get; set; }
        public Point3d Location { get; set; }
        public Vector3d Direction { get; set; }
        public double Width { get; set; }
        public double TextHeight { get; set; }
        public string Layer { get; set; }
        public string TextStyleName { get; set; }
        /// <summary>
        /// Colour as 0xRRGGBB.
        /// </summary>
        public int Color { get; set; }
        public AttachmentPoint Attachment { get; set; }
    }

    /// <summary>
    /// A line, arc or polyline; a closed one bounds an area.
    /// </summary>
    public class Curve
    {
        public bool Closed { get; set; }
    }

    public class Polyline : Curve
    {
        public List<Point3d> Vertices { get; } = new List<Point3d>();
    }

    /// <summary>
    /// The objects of a drawing in the order they were added, each with its xrecords
    /// (text values kept under an application name and a variable name).
    /// </summary>
    public class Database
    {
        private readonly List<ObjectId> objectIds = new List<ObjectId>();
        private readonly Dictionary<string, object> entities = new Dictionary<string, object>();
        private readonly Dictionary<Tuple<string, string, string>, string> xrecords =
            new Dictionary<Tuple<string, string, string>, string>();

        /// <summary>
        /// Objects in the order they were added; the last one is the newest.
        /// </summary>
        public IReadOnlyList<ObjectId> ObjectIds
        {
            get { return objectIds; }
        }

        /// <summary>
        /// Adds an object (entity may be null for an object without geometry) under a new handle.
        /// </summary>
        public ObjectId AddObject(object entity = null)
        {
            ObjectId id = new ObjectId((0x200 + objectIds.Count).ToString("X"));
            objectIds.Add(id);
            entities.Add(id.Handle, entity);
            return id;
        }

        /// <summary>
        /// The object's entity; null when it has none or the handle is not in the drawing.
        /// </summary>
        public object GetObject(string handle)
        {
            object entity;
            entities.TryGetValue(handle, out entity);
            return entity;
        }

        /// <summary>
        /// Null when the object has no such xrecord.
        /// </summary>
        public string GetXrecord(string handle, string applicationName, string variableName)
        {
            string value;
            xrecords.TryGetValue(Tuple.Create(handle, applicationName, variableName), out value);
            return value;
        }

        public void SetXrecord(string handle, string applicationName, string variableName, string value)
        {
            xrecords[Tuple.Create(handle, applicationName, variableName)] = value;
        }
    }
}
