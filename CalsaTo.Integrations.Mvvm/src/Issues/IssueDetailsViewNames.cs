/*
 * Holds string keys for the sections of the issue details screen; because each value comes from
 * nameof, every constant equals its own identifier and a rename changes both together.
 */
#nullable enable

namespace CalsaTo.Integrations.Mvvm.Issues;

public static class IssueDetailsViewNames
{
    /// <summary>
    /// Most sections come in pairs, a display key and an Update-prefixed key; IssueViewpointsView,
    /// both clash metadata keys and IssueEventLogView have no Update counterpart.
    /// </summary>
    public const string IssueTitleView = nameof(IssueTitleView);
    public const string UpdateIssueTitleView = nameof(UpdateIssueTitleView);
    public const string IssueViewpointsView = nameof(IssueViewpointsView);
    public const string IssueTypeView = nameof(IssueTypeView);
    public const string UpdateIssueTypeView = nameof(UpdateIssueTypeView);
    public const string IssueStatusView = nameof(IssueStatusView);
    public const string UpdateIssueStatusView = nameof(UpdateIssueStatusView);
    public const string IssueDescriptionView = nameof(IssueDescriptionView);
    public const string UpdateIssueDescriptionView = nameof(UpdateIssueDescriptionView);
    public const string IssuePriorityView = nameof(IssuePriorityView);
    public const string UpdateIssuePriorityView = nameof(UpdateIssuePriorityView);
    public const string IssueDueDateView = nameof(IssueDueDateView);
    public const string UpdateIssueDueDateView = nameof(UpdateIssueDueDateView);
    public const string IssueSetView = nameof(IssueSetView);
    public const string UpdateIssueSetView = nameof(UpdateIssueSetView);
    public const string IssueAssigneeView = nameof(IssueAssigneeView);
    public const string UpdateIssueAssigneeView = nameof(UpdateIssueAssigneeView);
    /// <summary>
    /// IssueClashMetadataView and IssueBimClashMetadataView are distinct strings, so a lookup by
    /// one never matches the other.
    /// </summary>
    public const string IssueClashMetadataView = nameof(IssueClashMetadataView);
    public const string IssueBimClashMetadataView = nameof(IssueBimClashMetadataView);
    public const string IssueEventLogView = nameof(IssueEventLogView);
}
