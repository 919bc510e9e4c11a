// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    public class ModelItemCollection : IEnumerable<ModelItem>, IDisposable
    {
        private readonly List<ModelItem> _items = new List<ModelItem>();

        public ModelItemCollection()
        {
        }

        public ModelItemCollection(IEnumerable<ModelItem> items) => AddRange(items);

        public int Count => _items.Count;

        public void Add(ModelItem item) => _items.Add(item);

        public void AddRange(IEnumerable<ModelItem> items) => _items.AddRange(items.ToList());

        public void Clear() => _items.Clear();

        public bool Remove(ModelItem item) => _items.Remove(item);

        /// <summary>Replaces the content with every item of the document that is not in it.</summary>
        public void Invert(Document document)
        {
            var current = new HashSet<ModelItem>(_items);
            _items.Clear();
            _items.AddRange(document.Models.RootItemDescendantsAndSelf.Where(x => !current.Contains(x)));
        }

        public IEnumerator<ModelItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}
