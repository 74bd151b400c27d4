/*
 * AutoCAD-side device model that adds a drawing handle, placement vectors and part-type fields to
 * the plugin device. The same defaults are set on construction and before data-contract
 * deserialization. Its known-types list extends the base list so serializers can resolve this
 * type.
 */
using BelviLix.Plugins.Models.Device;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace BelviLix.Plugins.AutoCAD.Device
{
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class BaseBelviLixDevice : PluginDevice
    {
        [DataMember]
        public string Handle { get; set; }
        /// <summary>
        /// Position, Direction and Normal are not data members, so data-contract deserialization
        /// leaves them at the defaults from InitializeProperties.
        /// </summary>
        public Point3D Position { get; set; }
        public Vector3D Direction { get; set; }
        public Vector3D Normal { get; set; }
        /// <summary>
        /// Ignored by XML serialization and not a data member, so neither serializer stores it.
        /// </summary>
        [XmlIgnore]
        public string CustomPartGeometry_ACAD_BlockName { get; set; }
        public string MagiPartType { get; set; }
        [DataMember]
        public string RelatedAhusHandle { get; set; }
        /// <summary>
        /// Hides the base method; the KnownType attribute names it, and each subclass appends its
        /// own type to this list.
        /// </summary>
        public new static List<Type> GetKnownTypes()
        {
            List<Type> known = PluginDevice.GetKnownTypes();
            known.Add(typeof(BaseBelviLixDevice));
            return known;
        }

        /// <summary>
        /// Replaces only Z and keeps X and Y, so (10, 20, 0) with 3.5 becomes (10, 20, 3.5); it
        /// always returns true.
        /// </summary>
        public bool SetHeightPosition(double newHeightPostion)
        {
            this.Position = new Point3D(this.Position.X, this.Position.Y, newHeightPostion);
            return true;
        }

        public BaseBelviLixDevice()
        {
            InitializeProperties();
        }

        /// <summary>
        /// Data-contract deserialization skips constructors, so this sets the defaults before the
        /// stored members are read.
        /// </summary>
        [OnDeserializing()]
        private void OnDeserializingMethod(StreamingContext context)
        {
            // Handle properties that may be set with object data but are missing
            // from the saved presetData-file because of version upgrade.
            this.InitializeProperties();
        }

        private void InitializeProperties()
        {
            this.Handle = String.Empty;
            this.Position = new Point3D(0, 0, 0);
            this.Direction = new Vector3D(1, 0, 0);
            this.Normal = new Vector3D(0, 0, 1);
            this.SystemID = String.Empty;
            this.CustomPartGeometry_ACAD_BlockName = String.Empty;
            this.MagiPartType = String.Empty;
        }
    }
}
