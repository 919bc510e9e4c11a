/*
 * Holds one clash grid row as plain settable properties, which
 * ClashTestToClashTestRowDataConverter fills. Clash fields come from the host, issue fields carry
 * the Calvarix prefix, and the edit flags come from the permission service.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Models;
using System;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Navisworks.UI.Clashes
{
    /// <summary>
    /// One row of the clash results grid: the clash and the issue it is linked to, if any.
    /// </summary>
    public class ClashTestRowData
    {
        public Guid TestId { get; set; }

        public Guid Id { get; set; }

        public string ClashName { get; set; }

        public string TestName { get; set; }

        public string Status { get; set; }

        public string AssignedTo { get; set; }

        public string CalvarixAction { get; set; }

        public string CalvarixStatus { get; set; }

        /// <summary>
        /// The status as loaded from the issue. It is null for a clash with no issue, whose
        /// CalvarixStatus reads Open.
        /// </summary>
        public string CalvarixStatusOriginal { get; set; }

        public string CalvarixType { get; set; }

        public List<IssueStatus> AllowedCalvarixIssueStatuses { get; set; }

        public List<IssueSetSummaryDto> OpenedIssueSets { get; set; }

        public bool CanEditCalvarixIssueAssignee { get; set; }

        public bool CanEditCalvarixIssueCommonData { get; set; }

        public bool CanEditCalvarixIssueStatus { get; set; }

        public bool CanEditCalvarixIssueSubjectModels { get; set; }

        public UserNameDto CalvarixAssignedTo { get; set; }

        /// <summary>
        /// The assignee's user id as invariant text. It is set even when no name was found for
        /// CalvarixAssignedTo.
        /// </summary>
        public string CalvarixAssignedToOriginal { get; set; }

        public DateTime? CalvarixDueDate { get; set; }

        public List<IssueSetDto> CalvarixIssueSet { get; set; }

        public Guid? CalvarixIssueId { get; set; }

        public string CalvarixTitle { get; set; }

        public string Description { get; set; }

        public string Level { get; set; }

        public string GridIntersection { get; set; }

        public DateTime? DateFound { get; set; }

        /// <summary>
        /// Text with three decimals and a metre suffix, such as "1.250 m".
        /// </summary>
        public string Distance { get; set; }

        public string ClashPoint { get; set; }

        public string CalvarixPriority { get; set; }

        public string CalvarixNumber { get; set; }

        /// <summary>
        /// Set only for a clash without an issue, and null once an issue exists.
        /// </summary>
        public List<ModelStack> CalvarixModels { get; set; }

        /// <summary>
        /// True exactly when the converter was given an issue.
        /// </summary>
        public bool InCalvarix { get; set; }
    }
}
