// Stand-in for AutoCAD: geometry types of the .NET API, plain arithmetic.
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// 4x4 transformation matrix, 16 elements row by row; points are transformed as columns.
    /// </summary>
    public struct Matrix3d
    {
        internal readonly double[] Elements;

        public Matrix3d(double[] data)
        {
            Elements = (double[])data.Clone();
        }

        public static Matrix3d Identity
        {
            get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
        }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d TransformBy(Matrix3d transform)
        {
            double[] m = transform.Elements;
            return new Point3d(
                m[0] * X + m[1] * Y + m[2] * Z + m[3],
                m[4] * X + m[5] * Y + m[6] * Z + m[7],
                m[8] * X + m[9] * Y + m[10] * Z + m[11]);
        }

        /// <summary>
        /// "x,y,z" in the invariant culture, as a point is typed on the command line.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Vector3d MultiplyBy(double value)
        {
            return new Vector3d(X * value, Y * value, Z * value);
        }

        /// <summary>
        /// A vector has no position, so the translation part of the matrix is left out.
        /// </summary>
        public Vector3d TransformBy(Matrix3d transform)
        {
            double[] m = transform.Elements;
            return new Vector3d(
                m[0] * X + m[1] * Y + m[2] * Z,
                m[4] * X + m[5] * Y + m[6] * Z,
                m[8] * X + m[9] * Y + m[10] * Z);
        }
    }
}
