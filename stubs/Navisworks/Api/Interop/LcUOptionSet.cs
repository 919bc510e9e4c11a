// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.Generic;

namespace Autodesk.Navisworks.Api.Interop
{
    public class LcUOptionSet
    {
        public Dictionary<string, double> Values { get; } = new Dictionary<string, double>();

        public double GetFloat(string key) => Values.TryGetValue(key, out var value) ? value : 0;
    }
}
