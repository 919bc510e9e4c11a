// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;

namespace Autodesk.Navisworks.Api
{
    /// <summary>Rotation matrix Rz*Ry*Rx of a Rotation3D.</summary>
    public class Matrix3
    {
        private readonly double[,] _m;

        public Matrix3(Rotation3D rotation)
        {
            var a = rotation.ToEulerAngles();
            double cx = Math.Cos(a.X), sx = Math.Sin(a.X), cy = Math.Cos(a.Y), sy = Math.Sin(a.Y), cz = Math.Cos(a.Z), sz = Math.Sin(a.Z);
            _m = new[,]
            {
                { cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx },
                { sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx },
                { -sy, cy * sx, cy * cx }
            };
        }

        public double this[int row, int column] => _m[row, column];
    }
}
