using System.Collections.Generic;
using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Mvvm.Comparers;

/// <summary>
/// Orders statuses as an issue moves through them: open, in progress, solved, closed.
/// </summary>
public class IssueStatusDisplayOrderComparer : IComparer<IssueStatus>
{
    private static readonly IssueStatus[] DisplayOrder = { IssueStatus.Open, IssueStatus.InProgress, IssueStatus.Solved, IssueStatus.Closed };

    public int Compare(IssueStatus x, IssueStatus y)
    {
        return System.Array.IndexOf(DisplayOrder, x).CompareTo(System.Array.IndexOf(DisplayOrder, y));
    }
}
