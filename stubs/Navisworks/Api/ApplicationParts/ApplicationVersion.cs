// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api.ApplicationParts
{
    public class ApplicationVersion
    {
        public string RuntimeProductName { get; set; } = "Navisworks Manage (stand-in)";
        public int ApiMajor { get; set; } = 21;
        public int ApiMinor { get; set; }
        public int Build { get; set; }
        public int RuntimeMajor { get; set; } = 21;
        public int RuntimeMinor { get; set; }
        public string RuntimeLanguage { get; set; } = "en-US";
    }
}
