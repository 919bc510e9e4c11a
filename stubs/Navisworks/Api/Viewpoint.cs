// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Globalization;

namespace Autodesk.Navisworks.Api
{
    public class Viewpoint
    {
        public ViewpointProjection Projection { get; set; }
        public double HeightField { get; set; } = 1;
        public Point3D Position { get; set; } = new Point3D(0, 0, 0);
        public double AspectRatio { get; set; } = 1;
        public Vector3D Direction { get; private set; } = new Vector3D(0, 0, -1);
        public Vector3D Up { get; private set; } = new Vector3D(0, 1, 0);

        public void AlignDirection(Vector3D direction) => Direction = direction;

        public void AlignUp(Vector3D up) => Up = up;

        public Viewpoint CreateCopy() => (Viewpoint)MemberwiseClone();

        /// <summary>The camera as JSON, in the host's camera format (lengths in model units).</summary>
        public string GetCamera() => string.Format(CultureInfo.InvariantCulture,
            "{{\"UnitsToMetersScaleFactor\":{0},\"Position\":[{1},{2},{3}],\"ViewDirection\":[{4},{5},{6}],\"UpDirection\":[{7},{8},{9}],\"HeightField\":{10},\"AspectRatio\":{11}}}",
            UnitConversion.ScaleFactor(Application.ActiveDocument.Units, Units.Meters), Position.X, Position.Y, Position.Z, Direction.X, Direction.Y, Direction.Z, Up.X, Up.Y, Up.Z, HeightField, AspectRatio);
    }
}
