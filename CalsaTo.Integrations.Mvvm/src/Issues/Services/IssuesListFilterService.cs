using CalsaTo.Integrations.Mvvm.Issues.Filters;

namespace CalsaTo.Integrations.Mvvm.Issues.Services;

/// <summary>
/// Holds the filter of the issues list; every change is announced through FilterChanged. Cleared
/// filters are a null model.
/// </summary>
public class IssuesListFilterService : IIssuesListFilterService
{
    public event IssuesListFilterChanged FilterChanged;

    public IssuesFilterModel FilterModel { get; private set; }

    public void ClearFilters()
    {
        SetFilterModelAndNotifyUpdate(null);
    }

    public void SetFilterModelAndNotifyUpdate(IssuesFilterModel filter)
    {
        FilterModel = filter;
        FilterChanged?.Invoke(filter);
    }
}
