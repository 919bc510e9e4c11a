/*
 * Holds string keys for the top-level issue views, from list and filters to details, models and
 * comments; nameof makes each value equal its identifier.
 */
#nullable enable

namespace CalsaTo.Integrations.Mvvm.Issues;

public static class IssueViewNames
{
    public const string IssuesListView = nameof(IssuesListView);
    public const string IssueFiltersView = nameof(IssueFiltersView);
    public const string IssueNavigationView = nameof(IssueNavigationView);
    public const string IssueDetailsView = nameof(IssueDetailsView);
    public const string IssueModelsView = nameof(IssueModelsView);
    public const string IssueCommentsView = nameof(IssueCommentsView);
}
