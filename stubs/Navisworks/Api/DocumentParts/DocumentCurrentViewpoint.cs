// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api.DocumentParts
{
    public class DocumentCurrentViewpoint
    {
        public Viewpoint Value { get; private set; } = new Viewpoint();

        public void CopyFrom(Viewpoint viewpoint) => Value = viewpoint.CreateCopy();

        public Viewpoint CreateCopy() => Value.CreateCopy();
    }
}
