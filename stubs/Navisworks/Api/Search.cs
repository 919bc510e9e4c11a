// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    public class Search : IDisposable
    {
        public Selection Selection { get; } = new Selection();
        public SearchLocations Locations { get; set; }
        public bool PruneBelowMatch { get; set; }
        public SearchConditionCollection SearchConditions { get; } = new SearchConditionCollection();

        public ModelItemCollection FindAll(Document document, bool reportProgress)
        {
            var result = new ModelItemCollection();
            foreach (var start in Selection.GetSelectedItems())
                Collect(start, result);
            return result;
        }

        private void Collect(ModelItem item, ModelItemCollection result)
        {
            if (SearchConditions.All(group => group.Any(c => c.Matches(item))))
            {
                result.Add(item);
                if (PruneBelowMatch)
                    return;
            }

            if (Locations == SearchLocations.DescendantsAndSelf)
                foreach (var child in item.Children)
                    Collect(child, result);
        }

        public void Dispose()
        {
        }
    }
}
