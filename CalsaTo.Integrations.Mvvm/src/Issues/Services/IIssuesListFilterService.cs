/*
 * Declares a shared issue-list filter holder: read FilterModel, clear it, or replace it so
 * FilterChanged handlers receive the new model.
 */
#nullable enable

using CalsaTo.Integrations.Mvvm.Issues.Filters;

namespace CalsaTo.Integrations.Mvvm.Issues.Services;

public interface IIssuesListFilterService
{
    event IssuesListFilterChanged FilterChanged;
    IssuesFilterModel FilterModel { get; }
    void ClearFilters();
    void SetFilterModelAndNotifyUpdate(IssuesFilterModel filter);
}

public delegate void IssuesListFilterChanged(IssuesFilterModel filterModel);
