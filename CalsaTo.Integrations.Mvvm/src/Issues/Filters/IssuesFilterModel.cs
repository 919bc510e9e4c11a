using System.Collections.Generic;

namespace CalsaTo.Integrations.Mvvm.Issues.Filters;

/// <summary>
/// The filter of the issues list. Empty or null lists and a null search query filter nothing.
/// </summary>
public class IssuesFilterModel
{
    public List<long?> AssigneeUserIds { get; set; }

    public bool OwnedByMe { get; set; }

    public List<string> Priorities { get; set; }

    public List<string> Statuses { get; set; }

    public List<string> Types { get; set; }

    public List<string> IssueSetIds { get; set; }

    public bool OverdueOnly { get; set; }

    public string SearchQuery { get; set; }
}
