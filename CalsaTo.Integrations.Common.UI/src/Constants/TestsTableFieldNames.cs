/*
 * Holds the string names of the tests table's fields as constants, so callers share one spelling
 * of each.
 */
namespace CalsaTo.Integrations.Common.UI.Constants
{
    public static class TestsTableFieldNames
    {
        public const string Selected = "Selected";
        /// <summary>
        /// Same "TestId" value as ClashesTableFieldNames.TestId, and Name below matches its
        /// TestName.
        /// </summary>
        public const string Id = "TestId";
        public const string Name = "TestName";
        public const string Status = "Status";
        public const string Clashes = "Clashes";

        public const string New = "New";
        public const string Active = "Active";
        public const string Reviewed = "Reviewed";
        public const string Approved = "Approved";

        public const string Resolved = "Resolved";
    }
}
