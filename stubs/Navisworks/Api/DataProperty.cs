// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    public class DataProperty
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public VariantData Value { get; set; }
    }
}
