// Stand-in for the Navisworks Clash Detective API (Autodesk.Navisworks.Clash.dll), written from the plug-in's calls:
// plain in-memory clash tests and results that a test or host example puts in; no clash detection.

using System;
using Autodesk.Navisworks.Api.Clash;

namespace Autodesk.Navisworks.Api.Interop
{
    public class LcClCurrentIssue : IDisposable
    {
        public static LcClCurrentIssue GetInstance(LcOpState state) => new LcClCurrentIssue();

        public void SetCurrentTest(ClashTest test)
        {
        }

        public void SetCurrentIssueFromSavedItem(SavedItem item, int index, bool select)
        {
        }

        public void Dispose()
        {
        }
    }
}
