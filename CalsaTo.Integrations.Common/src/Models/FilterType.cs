namespace CalsaTo.Integrations.Common.Models
{
    /// <summary>
    /// The fields the issues list can be filtered by.
    /// </summary>
    public enum FilterType
    {
        IssueType,
        Status,
        Priority,
        Set,
        Assignee
    }
}
