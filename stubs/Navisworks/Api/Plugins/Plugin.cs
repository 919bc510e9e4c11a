// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.Generic;

namespace Autodesk.Navisworks.Api.Plugins
{
    public abstract class Plugin
    {
        /// <summary>The strings of the plug-in's .name file; a host example fills them in.</summary>
        public Dictionary<string, string> Strings { get; } = new Dictionary<string, string>();

        protected virtual void OnLoaded()
        {
        }

        /// <summary>What the host calls once the plug-in is loaded.</summary>
        public void HostLoad() => OnLoaded();

        /// <summary>The string for the key, or the key itself when there is none.</summary>
        public string GetStringSafe(string key) => Strings.TryGetValue(key, out var value) ? value : key;
    }
}
