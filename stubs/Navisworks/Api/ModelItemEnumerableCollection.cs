// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api
{
    public class ModelItemEnumerableCollection : IEnumerable<ModelItem>
    {
        private readonly IEnumerable<ModelItem> _items;

        public ModelItemEnumerableCollection(IEnumerable<ModelItem> items) => _items = items;

        public IEnumerator<ModelItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
