// Stand-in for the Navisworks Clash Detective API (Autodesk.Navisworks.Clash.dll), written from the plug-in's calls:
// plain in-memory clash tests and results that a test or host example puts in; no clash detection.

using System;
using System.Linq;

namespace Autodesk.Navisworks.Api.Clash
{
    public class DocumentClashTests
    {
        public SavedItemCollection Tests { get; } = new SavedItemCollection();

        public event EventHandler<SavedItemChangedEventArgs> Changed;

        /// <summary>The test, group or result with this Guid, searched through all tests.</summary>
        public SavedItem ResolveGuid(Guid guid) => Tests.SelectMany(Walk).FirstOrDefault(i => i.Guid == guid);

        public void TestsEditResultStatus(IClashResult result, ClashResultStatus status)
        {
            result.Status = status;
            Changed?.Invoke(this, new SavedItemChangedEventArgs { Action = SavedItemChangedAction.PropertyReplaced, NewItem = (SavedItem)result, OldItem = (SavedItem)result });
        }

        private static System.Collections.Generic.IEnumerable<SavedItem> Walk(SavedItem item)
        {
            yield return item;
            if (item is GroupItem group)
                foreach (var child in group.Children.SelectMany(Walk))
                    yield return child;
        }
    }
}
