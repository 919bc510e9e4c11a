// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;

namespace Autodesk.Navisworks.Api
{
    public class SavedItemChangedEventArgs : EventArgs
    {
        public SavedItemChangedAction Action { get; set; }
        public SavedItem NewItem { get; set; }
        public SavedItem OldItem { get; set; }
        public GroupItem NewParent { get; set; }
        public GroupItem OldParent { get; set; }
    }
}
