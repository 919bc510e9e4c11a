// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api
{
    public class ModelItem
    {
        private readonly List<ModelItem> _children = new List<ModelItem>();

        public Guid InstanceGuid { get; set; }
        public string DisplayName { get; set; }
        public Model Model { get; set; }
        public bool HasModel => Model != null;
        public ModelItem Parent { get; private set; }
        public ModelItemEnumerableCollection Children => new ModelItemEnumerableCollection(_children);
        public PropertyCategoryCollection PropertyCategories { get; } = new PropertyCategoryCollection();
        public bool IsHidden { get; set; }

        public void AddChild(ModelItem child)
        {
            child.Parent = this;
            child.Model ??= Model;
            _children.Add(child);
        }

        public IEnumerable<ModelItem> DescendantsAndSelf
        {
            get
            {
                yield return this;
                foreach (var child in _children)
                    foreach (var item in child.DescendantsAndSelf)
                        yield return item;
            }
        }
    }
}
