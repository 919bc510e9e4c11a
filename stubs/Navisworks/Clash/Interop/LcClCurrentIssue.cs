// Stand-in for the Navisworks Clash Detective API (Autodesk.Navisworks.Clash.dll), written from the plug-in's calls:
// plain in-memory clash tests and results that a test or host example puts in; no clash detection.

using System;
using Autodesk.Navisworks.Api.Clash;

namespace Autodesk.Navisworks.Api.Interop
{
    public class LcClCurrentIssue : IDisposable
    {
        /// <summary>What Clash Detective currently shows.</summary>
        public static ClashTest CurrentTest { get; private set; }
        public static SavedItem CurrentIssue { get; private set; }
        public static bool ViewLoaded { get; internal set; }

        public static LcClCurrentIssue GetInstance(LcOpState state) => new LcClCurrentIssue();

        public void SetCurrentTest(ClashTest test)
        {
            CurrentTest = test;
            ViewLoaded = false;
        }

        public void SetCurrentIssueFromSavedItem(SavedItem item, int index, bool select) => CurrentIssue = item;

        public void Dispose()
        {
        }
    }
}
