// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.Generic;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api.ApplicationParts
{
    public class ApplicationPlugins
    {
        /// <summary>Plug-in records by id ("Name.DeveloperId"), as the host registers them.</summary>
        public Dictionary<string, PluginRecord> Records { get; } = new Dictionary<string, PluginRecord>();

        public PluginRecord FindPlugin(string id) => Records.TryGetValue(id, out var record) ? record : null;
    }
}
