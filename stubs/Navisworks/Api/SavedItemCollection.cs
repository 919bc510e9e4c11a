// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.ObjectModel;

namespace Autodesk.Navisworks.Api
{
    public class SavedItemCollection : Collection<SavedItem>
    {
        private readonly GroupItem _owner;

        public SavedItemCollection(GroupItem owner = null) => _owner = owner;

        protected override void InsertItem(int index, SavedItem item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }
    }
}
