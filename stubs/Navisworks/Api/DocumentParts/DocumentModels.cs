// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Navisworks.Api.DocumentParts
{
    /// <summary>
    /// Keeps models in an observable list; hiding only sets each item's IsHidden flag, and colour
    /// or transparency overrides are only stored in dictionaries keyed by item.
    /// </summary>
    public class DocumentModels : ObservableCollection<Model>
    {
        public Model First => Count > 0 ? this[0] : null;

        public ModelItemEnumerableCollection RootItems => new ModelItemEnumerableCollection(this.Where(m => m.RootItem != null).Select(m => m.RootItem).ToList());

        public IEnumerable<ModelItem> RootItemDescendantsAndSelf => RootItems.SelectMany(r => r.DescendantsAndSelf);

        public Dictionary<ModelItem, Color> PermanentColors { get; } = new Dictionary<ModelItem, Color>();

        public Dictionary<ModelItem, double> PermanentTransparencies { get; } = new Dictionary<ModelItem, double>();

        public void ResetAllHidden()
        {
            foreach (var item in RootItemDescendantsAndSelf)
                item.IsHidden = false;
        }

        public void SetHidden(IEnumerable<ModelItem> items, bool hidden)
        {
            foreach (var item in items)
                item.IsHidden = hidden;
        }

        public void OverridePermanentColor(IEnumerable<ModelItem> items, Color color)
        {
            foreach (var item in items)
                PermanentColors[item] = color;
        }

        public void OverridePermanentTransparency(IEnumerable<ModelItem> items, double transparency)
        {
            foreach (var item in items)
                PermanentTransparencies[item] = transparency;
        }
    }
}
