using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.Permissions
{
    /// <summary>
    /// What the signed-in user may do in the current project and on a given issue.
    /// </summary>
    public interface IPermissionService
    {
        bool CanCreateIssue { get; }
        bool CanCreateIssueSet { get; }
        bool CanEditClashIssues { get; }
        IEnumerable<IssueStatus> GetAllowedIssueStatuses(IssueDto issue);
        bool CanAssignIssue(IssueDto issue);
        bool CanEditCommonIssueData(IssueDto issue);
        bool CanEditIssueStatus(IssueDto issue);
        bool CanEditIssueRelatedModels(IssueDto issue);
    }
}
