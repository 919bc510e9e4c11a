// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;

namespace Autodesk.Navisworks.Api
{
    public class SavedItem : IDisposable
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string DisplayName { get; set; }
        public GroupItem Parent { get; internal set; }
        public virtual bool IsGroup => false;

        public void Dispose()
        {
        }
    }
}
