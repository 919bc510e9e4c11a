// Stand-in for the Navisworks Clash Detective API (Autodesk.Navisworks.Clash.dll), written from the plug-in's calls:
// plain in-memory clash tests and results that a test or host example puts in; no clash detection.

namespace Autodesk.Navisworks.Api.Clash
{
    public class ClashResultGroup : GroupItem, IClashResult
    {
        public ClashResultStatus Status { get; set; }
        public bool HasSavedViewpoint { get; set; }
        public string AssignedTo { get; set; }
        public string Description { get; set; }
        public double Distance { get; set; }
    }
}
