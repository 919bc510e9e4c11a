// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    public class Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double Dot(Vector3D v) => X * v.X + Y * v.Y + Z * v.Z;

        /// <summary>Row vector times matrix.</summary>
        public Vector3D Multiply(Matrix3 m) => new Vector3D(
            X * m[0, 0] + Y * m[1, 0] + Z * m[2, 0],
            X * m[0, 1] + Y * m[1, 1] + Z * m[2, 1],
            X * m[0, 2] + Y * m[1, 2] + Z * m[2, 2]);

        public static Vector3D operator *(Vector3D v, double s) => new Vector3D(v.X * s, v.Y * s, v.Z * s);
    }
}
