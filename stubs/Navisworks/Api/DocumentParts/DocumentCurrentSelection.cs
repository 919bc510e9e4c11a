// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.Generic;

namespace Autodesk.Navisworks.Api.DocumentParts
{
    public class DocumentCurrentSelection
    {
        public ModelItemCollection SelectedItems { get; } = new ModelItemCollection();

        public void SelectAll()
        {
            SelectedItems.Clear();
            SelectedItems.AddRange(Application.ActiveDocument.Models.RootItemDescendantsAndSelf);
        }

        public void Clear() => SelectedItems.Clear();

        public void AddRange(IEnumerable<ModelItem> items) => SelectedItems.AddRange(items);
    }
}
