// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Windows.Forms;

namespace Autodesk.Navisworks.Api.ApplicationParts
{
    public class ApplicationGui
    {
        /// <summary>The host's main window; a host example sets its form.</summary>
        public IWin32Window MainWindow { get; set; }
    }
}
