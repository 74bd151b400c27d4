using System;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// A connection of a part model that becomes a connection stub in the drawing; stubs sort by Id.
    /// </summary>
    public class BelviLixConnectionStub : IComparable<BelviLixConnectionStub>
    {
        public short Id { get; set; }

        public Point3D Position { get; set; }

        public Vector3D Direction { get; set; }

        public Vector3D Normal { get; set; }

        public MagiDefines.EWA_SystemType SysType { get; set; }

        /// <summary>
        /// Duct shape: 0 round, 1 rectangular.
        /// </summary>
        public int ShapeID { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public double Diameter { get; set; }

        public int CompareTo(BelviLixConnectionStub other)
        {
            return Id.CompareTo(other.Id);
        }
    }
}
