/*
 * Turns one clash result and its optional published issue into a ClashTestRowData. When an issue
 * is given, its fields win; otherwise the clash values are used, with Open status and Clash type.
 * Edit flags come from IPermissionService for issues and are all true without one. The assignee is
 * looked up in the user dictionary by id, and open issue sets are matched against the available
 * ones. Location data comes from result metadata or from the group distance, depending on the
 * clash subtype.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CalsaTo.Integrations.Navisworks.UI.Clashes
{
    /// <summary>
    /// Builds a clash grid row from a clash and the issue already published for it, if any. A
    /// clash without an issue starts as an open clash issue on the confirmed models, editable in
    /// every field.
    /// </summary>
    public class ClashTestToClashTestRowDataConverter
    {
        private readonly IPermissionService _permissionService;

        public ClashTestToClashTestRowDataConverter(IPermissionService permissionService)
        {
            _permissionService = permissionService;
        }

        /// <summary>
        /// issue may be null for a clash not yet published. userNameDtoById and availableIssueSets
        /// are read only when the issue has an assignee or open sets, and models is used only when
        /// there is no issue.
        /// </summary>
        public ClashTestRowData Convert(ClashResultDataBase clash, List<ModelStack> models, string testName, IssueDto issue,
            Dictionary<long, UserNameDto> userNameDtoById, List<IssueSetDto> availableIssueSets)
        {
            // Example: a clash with no issue gets status "Open", type "Clash" and its display name
            // as title. Its priority, number and issue id are null, and it carries the given
            // models.
            var row = new ClashTestRowData
            {
                TestId = clash.TestId,
                Id = clash.Id,
                ClashName = clash.DisplayName,
                TestName = testName,
                Status = clash.Status.ToString(),
                AssignedTo = clash.AssignedTo,
                Description = issue == null ? clash.Description : issue.description,
                InCalvarix = issue != null,
                CalvarixAction = "-",
                CalvarixStatus = (issue?.status ?? IssueStatus.Open).ToString(),
                CalvarixStatusOriginal = issue?.status.ToString(),
                CalvarixType = (issue?.type ?? IssueType.Clash).ToString(),
                CalvarixTitle = issue == null ? clash.DisplayName : issue.title,
                CalvarixPriority = issue?.priority?.ToString(),
                CalvarixNumber = issue?.issueNumber,
                CalvarixIssueId = issue?.id,
                CalvarixDueDate = issue?.dueDate,
                CalvarixModels = issue == null ? models : null,
                CanEditCalvarixIssueAssignee = issue == null || _permissionService.CanAssignIssue(issue),
                CanEditCalvarixIssueCommonData = issue == null || _permissionService.CanEditCommonIssueData(issue),
                CanEditCalvarixIssueStatus = issue == null || _permissionService.CanEditIssueStatus(issue),
                CanEditCalvarixIssueSubjectModels = issue == null || _permissionService.CanEditIssueRelatedModels(issue),
                AllowedCalvarixIssueStatuses = issue == null ? null : _permissionService.GetAllowedIssueStatuses(issue).ToList(),
                OpenedIssueSets = issue?.OpenSets
            };

            if (issue?.assignee != null)
            {
                // The original assignee is kept as invariant-culture id text. It is set even when
                // the id is missing from the dictionary, in which case CalvarixAssignedTo stays
                // null.
                row.CalvarixAssignedToOriginal = issue.assignee.userId.ToString(CultureInfo.InvariantCulture);
                row.CalvarixAssignedTo = userNameDtoById.TryGetValue(issue.assignee.userId, out var user) ? user : null;
            }

            if (issue?.OpenSets != null)
            {
                // Keeps only the available sets whose id is among the open sets, in the order of
                // availableIssueSets. Open sets that are not available are dropped.
                var openIssueSetIds = issue.OpenSets.Select(i => i.Id).ToHashSet();
                row.CalvarixIssueSet = availableIssueSets.Where(i => openIssueSetIds.Contains(i.Id)).ToList();
            }

            // Only single results carry metadata. A result without metadata leaves every location
            // field null, and a group gets only a distance.
            if (clash is ClashTestResultData result && result.Metadata != null)
            {
                var metadata = result.Metadata;
                row.Level = metadata.Level?.Name;
                // Lines named A and 3 give "A-3". A line without a name leaves its side empty, as
                // in "A-".
                row.GridIntersection = metadata.GridIntersection == null ? null : $"{metadata.GridIntersection.Line1?.Name}-{metadata.GridIntersection.Line2?.Name}";
                row.DateFound = metadata.CreatedUtc;
                row.Distance = FormatMetres(metadata.Distance);
                // Three decimals with invariant dots: for example, (1.5, 2, -0.25) gives "1.500,
                // 2.000, -0.250".
                row.ClashPoint = metadata.ClashPoint == null ? null : string.Format(CultureInfo.InvariantCulture, "{0:0.000}, {1:0.000}, {2:0.000}", metadata.ClashPoint.X, metadata.ClashPoint.Y, metadata.ClashPoint.Z);
            }
            else if (clash is ClashTestGroupResultData group)
            {
                row.Distance = FormatMetres(group.Distance);
            }

            return row;
        }

        /// <summary>
        /// Three decimals and a metre suffix in invariant culture: for example, 1.25 becomes "1.250
        /// m".
        /// </summary>
        private static string FormatMetres(double metres) => string.Format(CultureInfo.InvariantCulture, "{0:0.000} m", metres);
    }
}
