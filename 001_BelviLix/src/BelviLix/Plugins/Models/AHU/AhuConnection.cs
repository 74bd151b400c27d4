using System.Runtime.Serialization;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.Models.AHU
{
    /// <summary>
    /// A duct connection of an air handling unit, placed in the coordinate system of the unit's main part.
    /// </summary>
    [DataContract]
    public class AhuConnection
    {
        [DataMember]
        public string ID { get; set; }

        /// <summary>
        /// Id of the BelviLix system connected here.
        /// </summary>
        [DataMember]
        public string SystemID { get; set; }

        [DataMember]
        public Point3D PositionInMainPartCS { get; set; }
        [DataMember]
        public Vector3D DirectionInMainPartCS { get; set; }
        [DataMember]
        public Vector3D NormalInMainPartCS { get; set; }

        public AhuConnection()
        {
        }

        public AhuConnection(string id)
        {
            ID = id;
        }

        /// <summary>
        /// The connection keeps its id, system id and placement; system type, dimensions and
        /// connection type are not kept.
        /// </summary>
        public AhuConnection(string id, string systemType, string systemId, double dim1, double dim2,
                             Point3D position, Vector3D direction, Vector3D normal, string connectionType)
        {
            ID = id;
            SystemID = systemId;
            PositionInMainPartCS = position;
            DirectionInMainPartCS = direction;
            NormalInMainPartCS = normal;
        }
    }
}
