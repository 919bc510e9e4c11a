// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    public class Selection
    {
        private List<ModelItem> _items;

        public void SelectAll() => _items = null;

        public void CopyFrom(IEnumerable<ModelItem> items) => _items = items.ToList();

        /// <summary>The chosen items, or every model root of the active document after SelectAll.</summary>
        public ModelItemCollection GetSelectedItems()
            => new ModelItemCollection(_items ?? Application.ActiveDocument.Models.RootItems.ToList());
    }
}
