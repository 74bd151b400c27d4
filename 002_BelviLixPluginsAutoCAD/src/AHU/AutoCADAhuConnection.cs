using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Models.AHU;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace BelviLix.Plugins.AutoCAD.AHU
{
    [DataContract]
    public class AutoCADAhuConnection : AhuConnection
    {
        [DataMember]
        [XmlIgnore] // it is temporary but do not XmlNonserialize it, because we need it longer in order to find the ref part for the connections from the blocktable...
        public string Handle { get; set; }
        [XmlIgnore]
        public Point3D Position { get; set; }
        [XmlIgnore]
        public Vector3D Direction { get; set; }
        [XmlIgnore]
        public Vector3D Normal { get; set; }

        /// <summary>
        /// The main-part matrix is always applied. With transformUCS, the results are recomputed
        /// from the UCS-transformed local values and overwrite the first pass, so only one of the
        /// two results is kept.
        /// </summary>
        public void UpdateWCS(Matrix3D m, bool transformUCS = true)
        {
            this.Position = m.Transform(this.PositionInMainPartCS);
            this.Direction = m.Transform(this.DirectionInMainPartCS);
            this.Normal = m.Transform(this.NormalInMainPartCS);
            if(transformUCS)
            {
                this.Position = m.Transform(ACADUtils.TransformByUCSNoInverse(this.PositionInMainPartCS));
                this.Direction = m.Transform(ACADUtils.TransformByUCS(this.DirectionInMainPartCS));
                this.Normal = m.Transform(ACADUtils.TransformByUCS(this.NormalInMainPartCS));
            }
        }

        public AutoCADAhuConnection()
        {
            InitializeProperties();
        }

        public AutoCADAhuConnection(string id) : base(id)
        {
            InitializeProperties();
        }

        public AutoCADAhuConnection(string id,       
                                string system_type,
                                double dim1,
                                double dim2,
                                Point3D pos_mp,    //in WCS
                                Vector3D dir_mp,   //in WCS
                                Vector3D nor_mp,  //in WCS
                                string connection_type) : base(id, system_type, string.Empty, dim1, dim2, pos_mp, dir_mp, nor_mp, connection_type)
        {
            InitializeProperties();
        }

        [OnDeserializing()]
        private void OnDeserializingMethod(StreamingContext context)
        {
            // Handle properties that may be set with object data but are missing
            // from the saved presetData-file because of version upgrade.
            this.InitializeProperties();
        }

        /// <summary>
        /// Position, direction and normal are XmlIgnore'd; after loading they keep these defaults
        /// until UpdateWCS is called.
        /// </summary>
        private void InitializeProperties()
        {
            this.Handle = string.Empty;
            this.Position = new Point3D(0, 0, 0);
            this.Direction = new Vector3D(1, 0, 0);
            this.Normal = new Vector3D(0, 0, 1);
        }
    }
}
