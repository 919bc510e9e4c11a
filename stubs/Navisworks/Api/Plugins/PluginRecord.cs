// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;

namespace Autodesk.Navisworks.Api.Plugins
{
    public class PluginRecord
    {
        private readonly Func<Plugin> _create;

        public PluginRecord(Func<Plugin> create) => _create = create;

        public bool IsEnabled { get; set; } = true;
        public Plugin LoadedPlugin { get; protected set; }

        public Plugin TryLoadPlugin() => LoadedPlugin ??= _create();
    }
}
