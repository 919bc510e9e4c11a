using System;
using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common.Services;

namespace CalsaTo.Integrations.Common.Permissions
{
    /// <summary>
    /// Project rights come from the current project as the server lists it for the user; issue
    /// rights from the permissions the server sends with each issue.
    /// </summary>
    public class PermissionService : IPermissionService
    {
        private readonly ICommonProjectDataService _commonProjectDataService;

        public PermissionService(ICommonProjectDataService commonProjectDataService)
        {
            _commonProjectDataService = commonProjectDataService;
        }

        public bool CanCreateIssue => _commonProjectDataService.CurrentProject?.Permissions?.canCreateIssue == true;
        public bool CanCreateIssueSet => _commonProjectDataService.CurrentProject?.Permissions?.canCreateIssueSet == true;

        /// <summary>
        /// Publishing clashes creates or changes issues, so it needs the right to create them.
        /// </summary>
        public bool CanEditClashIssues => CanCreateIssue;

        /// <summary>
        /// The statuses the issue may move to: every other status when its status may be edited,
        /// none otherwise.
        /// </summary>
        public IEnumerable<IssueStatus> GetAllowedIssueStatuses(IssueDto issue)
        {
            return CanEditIssueStatus(issue)
                ? Enum.GetValues(typeof(IssueStatus)).Cast<IssueStatus>().Where(s => s != issue.status).ToList()
                : new List<IssueStatus>();
        }

        public bool CanAssignIssue(IssueDto issue) => issue?.Permissions?.canEditAssignee == true;
        public bool CanEditCommonIssueData(IssueDto issue) => issue?.Permissions?.canEdit == true;
        public bool CanEditIssueStatus(IssueDto issue) => issue?.Permissions?.canEditStatus == true;
        public bool CanEditIssueRelatedModels(IssueDto issue) => CanEditCommonIssueData(issue);
    }
}
