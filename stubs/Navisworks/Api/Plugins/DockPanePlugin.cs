// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Windows.Forms;

namespace Autodesk.Navisworks.Api.Plugins
{
    public abstract class DockPanePlugin : Plugin
    {
        public bool Visible { get; set; }

        public void ActivatePane() => Visible = true;

        public abstract Control CreateControlPane();

        public abstract void DestroyControlPane(Control pane);
    }
}
