// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    public class EulerAngleResult
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
