// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// Wraps a predicate over a model item and keeps its category, property and lookup mode, so
    /// EqualValue and Negate build new tests on the same property.
    /// </summary>
    public class SearchCondition
    {
        private readonly Func<ModelItem, bool> _test;
        private readonly string _category;
        private readonly string _property;
        private readonly bool _byName;

        private SearchCondition(Func<ModelItem, bool> test, string category = null, string property = null, bool byName = false)
        {
            _test = test;
            _category = category;
            _property = property;
            _byName = byName;
        }

        public static SearchCondition HasPropertyByName(string category, string property)
            => new SearchCondition(i => Find(i, category, property, true) != null, category, property, true);

        public static SearchCondition HasPropertyByDisplayName(string category, string property)
            => new SearchCondition(i => Find(i, category, property, false) != null, category, property, false);

        public SearchCondition EqualValue(VariantData value)
            => new SearchCondition(i => Equals(Find(i, _category, _property, _byName)?.Value, value), _category, _property, _byName);

        public SearchCondition Negate() => new SearchCondition(i => !_test(i), _category, _property, _byName);

        public bool Matches(ModelItem item) => _test(item);

        private static DataProperty Find(ModelItem item, string category, string property, bool byName)
        {
            var cat = item.PropertyCategories.FirstOrDefault(c => (byName ? c.Name : c.DisplayName) == category);
            return cat?.Properties.FirstOrDefault(p => (byName ? p.Name : p.DisplayName) == property);
        }
    }
}
