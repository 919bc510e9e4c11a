/*
 * Names three regions by string key; nameof keeps each value identical to its constant's
 * identifier.
 */
#nullable enable

namespace CalsaTo.Integrations.Mvvm.Issues;

public static class IssuesRegionNames
{
    public const string IssueDetails = nameof(IssueDetails);
    public const string IssueDetailsContent = nameof(IssueDetailsContent);
    public const string IssueModelsContent = nameof(IssueModelsContent);
}
