// Stand-in for the Navisworks Clash Detective API (Autodesk.Navisworks.Clash.dll), written from the plug-in's calls:
// plain in-memory clash tests and results that a test or host example puts in; no clash detection.

using System;

namespace Autodesk.Navisworks.Api.Interop
{
    public class LcClClashResultHighlighter : IDisposable
    {
        public static LcClClashResultHighlighter GetInstance(LcOpState state) => new LcClClashResultHighlighter();

        public void LoadCurrentResultView()
        {
        }

        public void Dispose()
        {
        }
    }
}
