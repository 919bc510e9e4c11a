// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    /// <summary>Conditions are combined with AND; a group added by AddGroup is one OR of its members.</summary>
    public class SearchConditionCollection : Collection<IList<SearchCondition>>
    {
        public void Add(SearchCondition condition) => Add(new List<SearchCondition> { condition });

        public void AddGroup(IEnumerable<SearchCondition> group) => Add(group.ToList());
    }
}
