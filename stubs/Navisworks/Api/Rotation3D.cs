// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    /// <summary>Keeps the Euler angles it was made from (radians, X then Y then Z).</summary>
    public class Rotation3D
    {
        private readonly EulerAngleResult _angles;

        private Rotation3D(EulerAngleResult angles) => _angles = angles;

        public static Rotation3D CreateFromEulerAngles(double x, double y, double z)
            => new Rotation3D(new EulerAngleResult { X = x, Y = y, Z = z });

        public EulerAngleResult ToEulerAngles() => new EulerAngleResult { X = _angles.X, Y = _angles.Y, Z = _angles.Z };
    }
}
