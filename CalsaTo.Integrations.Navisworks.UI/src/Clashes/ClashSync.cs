/*
 * Pairs one Navisworks clash result with its matching issue, if there is one, together with the
 * values picked in the dialog. Change flags are derived by comparing the two sides, and every one
 * of them is false when CalvarixIssue is null.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Clashes.Enums;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using System;
using System.Collections.Generic;


namespace CalsaTo.Integrations.Navisworks.UI.Clashes
{
    public class ClashSync
    {
        public IssueDto CalvarixIssue { get; set; }
        public ClashResultDataBase NavisworksClash { get; set; }
        /// <summary>
        /// Must contain an entry for NavisworksClash.Status, or NavisworksStatus throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<ClashResultStatus, IssueStatus> StatusMapping { get; set; }

        //UserInfo that can be used to perform updates on Calvarix Issues
        public UserInfo Assignee { get; set; }

        //still keep a record of the assignee, picked in the dialog
        public string AssigneeOriginal { get; set; }
        public DateTime? DueDate { get; set; }
        public IssueType Type { get; set; }

        //the status that the user has selected in the dialog
        public IssueStatus Status { get; set; }

        //still keep a record of the selected status
        public IssueStatus? StatusOriginal { get; set; }

        public IssuePriority Priority { get; set; }

        /// <summary>
        /// Gives the due date as a UTC round-trip ("o") string, or null when DueDate is null.
        /// </summary>
        public string DueDateAsString() {
            var str = ToDateString(DueDate);
            return !string.IsNullOrEmpty(str) ? str : null;
        }

        /// <summary>
        /// Throws NullReferenceException if NavisworksClash is unset.
        /// </summary>
        public Guid Id => NavisworksClash.Id;

        public ClashResultStatus NavisworksStatusNew { get; set; }

        public bool ShouldLeaveDueDateUnchanged { get; set; }

        public List<ModelStack> Models { get; set; }

        public List<IssueSetDto> IssueSets { get; set; }

        public string CalvarixDescription { get; set; }

        public string CalvarixTitle { get; set; }


        //is the clash in calvarix
        public bool InCalvarix => CalvarixIssue != null;

        //does the status of the issue and the clash test result in calvarix differ
        public bool StatusChanged => InCalvarix && CalvarixIssue.status != NavisworksStatus;

        /// <summary>
        /// Returns the mapped issue status, so StatusChanged compares the issue against the mapped
        /// value, not against the raw clash status.
        /// </summary>
        public IssueStatus NavisworksStatus => StatusMapping[NavisworksClash.Status];

        public bool CanEditCalvarixIssueAssignee { get; set; }

        public bool CanEditCalvarixIssueCommonData { get; set; }

        public bool CanEditCalvarixIssueStatus { get; set; }

        public bool CanEditCalvarixIssueSubjectModels { get; set; }

        public bool TypeChanged => InCalvarix && CalvarixIssue.type != Type;

        /// <summary>
        /// True when exactly one side has an assignee, or when both do and the issue's userId,
        /// passed through Convert.ToInt64, differs from Assignee.userId; a text userId "42" against
        /// 42 counts as unchanged.
        /// </summary>
        public bool AssigneeChanged
        {
            get
            {
                if (!InCalvarix) return false;

                var calvarixIssueAssignee = CalvarixIssue.assignee;

                if (calvarixIssueAssignee == null)
                {
                    return calvarixIssueAssignee == null && Assignee != null;
                }
                return calvarixIssueAssignee != null && (Assignee == null || !(Convert.ToInt64(CalvarixIssue.assignee.userId) == Assignee.userId));
            }
        }

        /// <summary>
        /// False whenever ShouldLeaveDueDateUnchanged is set. Otherwise the XOR is true when only
        /// one date exists and false when both are missing, and two present dates are compared as
        /// DateTime values.
        /// </summary>
        public bool DueDateChanged
        {
            get
            {
                if (!InCalvarix || ShouldLeaveDueDateUnchanged) return false;

                var calvarixIssueDueDate = CalvarixIssue.dueDate;
                var issueDueDate = DueDate;

                if (calvarixIssueDueDate == null || issueDueDate == null)
                {
                    return calvarixIssueDueDate == null ^ issueDueDate == null;
                }

                return calvarixIssueDueDate.GetValueOrDefault() != issueDueDate.GetValueOrDefault();
            }
        }

        private static string ToDateString(DateTime? dateTime)
        {
            return dateTime?.ToUniversalTime().ToString("o");
        }
    }
}
