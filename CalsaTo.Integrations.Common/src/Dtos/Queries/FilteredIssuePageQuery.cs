using System;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.Dtos.Queries
{
    /// <summary>
    /// Asks for the page of the filtered issue list that holds TargetPageIssueId.
    /// </summary>
    public class FilteredIssuePageQuery
    {
        public Guid TargetPageIssueId { get; set; }
        public int PageSize { get; set; }
        public List<long?> AssigneeUserIds { get; set; }
        public bool OwnedByMe { get; set; }
        public List<string> Priorities { get; set; }
        public List<string> Statuses { get; set; }
        public List<string> Types { get; set; }
        public List<string> IssueSetIds { get; set; }
        public string OverdueByDate { get; set; }
        public string SearchQuery { get; set; }
    }
}
