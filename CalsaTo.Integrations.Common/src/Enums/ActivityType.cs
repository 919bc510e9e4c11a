/*
 * Names the kinds of issue activity: creation, a change to one field, an added viewpoint, and a
 * related model or word being added or removed.
 */
namespace CalsaTo.Integrations.Common.Enums
{
    public enum ActivityType
    {
        IssueCreated,
        IssueTitleChanged,
        IssueDescriptionChanged,
        IssueTypeChanged,
        IssueStatusChanged,
        IssuePriorityChanged,
        IssueAssigneeChanged,
        IssueDueDateChanged,
        IssueSetChanged,
        IssueViewpointAdded,
        IssueRelatedModelAdded,
        IssueRelatedModelRemoved,
        IssueRelatedWordAdded,
        IssueRelatedWordRemoved
    }
}
