using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// A connection of a product's Qmodel, in model coordinates.
    /// </summary>
    public class ConnectionPort
    {
        public short ID { get; set; }

        public Point3D Position { get; set; }

        public Vector3D Direction { get; set; }

        public Vector3D Normal { get; set; }
    }
}
