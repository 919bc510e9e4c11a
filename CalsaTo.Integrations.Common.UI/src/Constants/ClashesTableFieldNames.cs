/*
 * Holds the string names of the clashes table's fields as constants, so code that reads or writes
 * that table shares one spelling of each. Several values match those in TestsTableFieldNames
 * (TestId, TestName, Selected, Status, Approved), so those names are the same in both tables'
 * field sets. Where a value differs from its constant name, it is the string value, not the name,
 * that identifies the field.
 */
namespace CalsaTo.Integrations.Common.UI.Constants
{
    public static class ClashesTableFieldNames
    {
        /// <summary>
        /// The value is "ClashId", not "Id", so changing the string renames the field wherever this
        /// constant is used.
        /// </summary>
        public const string Id = "ClashId";
        public const string TestId = "TestId";
        public const string TestName = "TestName";
        public const string ClashName = "ClashName";
        public const string Views = "Views";

        public const string Status = "Status";

        public const string Comments = "Comments";
        public const string Level = "Level";
        public const string GridIntersection = "GridIntersection";
        /// <summary>
        /// DateFound maps to "Found", and ApprovedBy below contains a space, so neither value can
        /// be derived from its constant name.
        /// </summary>
        public const string DateFound = "Found";
        public const string ApprovedBy = "Approved By";
        public const string Approved = "Approved";
        public const string Description = "Description";
        public const string AssignedTo = "AssignedTo";
        public const string Distance = "Distance";
        public const string ClashPoint = "ClashPoint";
        public const string CalvarixAssignedTo = "CalvarixAssignedTo";
        public const string CalvarixAssignedToOriginal = "CalvarixAssignedToOriginal";
        /// <summary>
        /// The value is "CalvarixId", shorter than the constant name.
        /// </summary>
        public const string CalvarixIssueId = "CalvarixId";
        public const string CalvarixDueDate = "CalvarixDueDate";
        public const string CalvarixPriority = "CalvarixPriority";
        public const string CalvarixModels = "CalvarixModels";
        public const string CalvarixIssueSet = "CalvarixIssueSet";
        public const string CalvarixStatus = "CalvarixStatus";
        public const string CalvarixStatusOriginal = "CalvarixStatusOriginal";
        public const string CalvarixType = "CalvarixType";
        public const string CalvarixNumber = "CalvarixNumber";
        public const string CalvarixTitle = "CalvarixTitle";
        /// <summary>
        /// InCalvarix maps to "IsInCalvarix".
        /// </summary>
        public const string InCalvarix = "IsInCalvarix";
        public const string Selected = "Selected";

        public const string CalvarixAction = "CalvarixAction";
        public const string OpenedIssueSets = "OpenedIssueSets";
        public const string AllowedCalvarixIssueStatuses = "AllowedCalvarixIssueStatuses";
        public const string CanEditCalvarixIssueCommonData = "CanEditCalvarixIssueCommonData";
        public const string CanEditCalvarixIssueSubjectModels = "CanEditCalvarixIssueSubjectModels";
        public const string CanEditCalvarixIssueAssignee = "CanEditCalvarixIssueAssignee";
        public const string CanEditCalvarixIssueStatus = "CanEditCalvarixIssueStatus";

        public const string HEADER = "HEADER";
    }
}
