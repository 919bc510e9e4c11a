// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    public class GridIntersection
    {
        public Point3D Position { get; set; }
        public GridLevel Level { get; set; }
        public GridLine Line1 { get; set; }
        public GridLine Line2 { get; set; }
    }
}
