// Stand-in for the Navisworks Clash Detective API (Autodesk.Navisworks.Clash.dll), written from the plug-in's calls:
// plain in-memory clash tests and results that a test or host example puts in; no clash detection.

using System;

namespace Autodesk.Navisworks.Api.Clash
{
    public class ClashResult : SavedItem, IClashResult
    {
        public ClashResultStatus Status { get; set; }
        public bool HasSavedViewpoint { get; set; }
        public string AssignedTo { get; set; }
        public string Description { get; set; }
        public double Distance { get; set; }
        public Point3D Center { get; set; } = new Point3D(0, 0, 0);
        public DateTime? CreatedTime { get; set; }
        public ModelItem Item1 { get; set; }
        public ModelItem Item2 { get; set; }
        public ModelItem CompositeItem1 { get; set; }
        public ModelItem CompositeItem2 { get; set; }
    }
}
