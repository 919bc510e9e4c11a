/*
 * Maps one ClashTestData to a TestRowData, copying counts and status text and ticking the test
 * from a set of id strings.
 */
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Navisworks.UI.Clashes
{
    public class TestToTestRowDataConverter
    {
        /// <summary>
        /// A test is ticked when its id is among the ids chosen before.
        /// </summary>
        public TestRowData Convert(ClashTestData test, HashSet<string> selectedIds)
        {
            // The id is matched in its default string form, lowercase with hyphens. A null set
            // ticks nothing.
            return new TestRowData
            {
                Id = test.Id,
                Name = test.Name,
                Selected = selectedIds != null && selectedIds.Contains(test.Id.ToString()),
                Status = test.Status.ToString(),
                Clashes = test.ClashesCount,
                New = test.NewClashesCount,
                Active = test.ActiveClashesCount,
                Reviewed = test.ReviewedClashesCount,
                Approved = test.ApprovedClashesCount,
                Resolved = test.ResolvedClashesCount
            };
        }
    }
}
