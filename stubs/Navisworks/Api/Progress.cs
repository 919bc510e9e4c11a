// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    public class Progress
    {
        public bool IsCanceled { get; set; }

        public bool Update(double fraction) => !IsCanceled;

        public bool BeginSubOperation(double fraction, string message) => !IsCanceled;

        public void EndSubOperation()
        {
        }
    }
}
