// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;

namespace Autodesk.Navisworks.Api.Plugins
{
    public class DockPanePluginRecord : PluginRecord
    {
        public DockPanePluginRecord(Func<DockPanePlugin> create) : base(create)
        {
        }

        public new DockPanePlugin LoadedPlugin => (DockPanePlugin)base.LoadedPlugin;

        public new DockPanePlugin TryLoadPlugin() => (DockPanePlugin)base.TryLoadPlugin();
    }
}
