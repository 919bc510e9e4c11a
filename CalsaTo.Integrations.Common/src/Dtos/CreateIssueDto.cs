/*
 * Carries the fields of an issue to create; assignee, priority and due date are nullable and may
 * be left unset, and ClashMetadata links the issue to a clash.
 */
using System;
using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos.Clashes;

namespace CalsaTo.Integrations.Common.Dtos
{
    /// <summary>
    /// A new issue; a null Id lets the server choose one.
    /// </summary>
    public class CreateIssueDto
    {
        public Guid? Id { get; set; }
        public IssueType Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public long? AssigneeUserId { get; set; }
        public IssueStatus Status { get; set; }
        public IssuePriority? Priority { get; set; }
        public ClashMetadata ClashMetadata { get; set; }
        /// <summary>
        /// This list is not initialised, so it stays null unless the caller assigns one.
        /// </summary>
        public List<Guid> IssueSetIds { get; set; }
        public DateTime? DueDate { get; set; }
    }
}
