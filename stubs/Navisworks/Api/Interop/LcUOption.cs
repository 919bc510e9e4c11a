// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api.Interop
{
    public static class LcUOption
    {
        /// <summary>The host options; a test or host example sets values in it.</summary>
        public static LcUOptionSet Root { get; } = new LcUOptionSet();

        public static LcUOptionSet GetRoot(LcUOptionLock optionLock) => Root;
    }
}
