/*
 * Issues list that loads more pages as needed and shows placeholder cards while each page loads.
 * It hooks into three loading events of its base class. Before a load it appends one page of
 * placeholders. When items are fetched it removes them by index range. After the load it reopens
 * the placeholder flag, so each load cycle adds at most one batch. Filter changes, logout and
 * refresh all cancel loading and empty the collection. As an ICollectionViewFactory it gives WPF
 * an IncrementalCollectionView as its view.
 */
using CalsaTo.Integrations.Mvvm.Collections;
using CalsaTo.Integrations.Mvvm.Events;
using CalsaTo.Integrations.Mvvm.Issues.Controls;
using CalsaTo.Integrations.Mvvm.Issues.Filters;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using Prism.Events;
using System;
using System.ComponentModel;

namespace CalsaTo.Integrations.Mvvm.Issues.Collections;

public class IssuesInfiniteLoadingCollection : InfiniteLoadingCollection<IssueViewModel>, ICollectionViewFactory
{
    /// <summary>
    /// Guards against a second batch of placeholders before the current load finishes.
    /// </summary>
    private bool _allowPlaceholdersAdding = true;

    public IssuesInfiniteLoadingCollection(IEventAggregator eventAggregator, IIssuesListFilterService issuesListFilterService, IDataSource<IssueViewModel> source, int pageSize) : base(source, pageSize)
    {
        issuesListFilterService.FilterChanged += OnIssuesFilterUpdated;
        eventAggregator.GetEvent<LogoutEvent>().Subscribe(OnLogout);
        BeforeNextPageLoaded                  += OnBeforeNextPageLoaded;
        ItemsFetched                          += OnItemsFetched;
        AfterNextPageLoaded                   += OnAfterNextPageLoaded;
    }

    public bool IsDataLoaded()
    {
        // True once at least one page has been loaded.
        return CurrentPage > 0;
    }

    public bool IsFirstPageLoading()
    {
        return !IsDataLoaded() && IsLoadingItems;
    }

    public void OnRefreshRequested()
    {
        ResetCollection();
    }

    public void AddPlaceholders(int count)
    {
        if (!_allowPlaceholdersAdding)
        {
            return;
        }
        _allowPlaceholdersAdding = false;
        var placeholders = DataSource.CreatePlaceholders(count);
        AddRange(placeholders);
    }

    private void OnBeforeNextPageLoaded()
    {
        AddPlaceholders(PageSize);
    }

    private void OnItemsFetched(int pageNumber, int pageSize)
    {
        // Removes from the end of the range backwards, so earlier indices stay valid. For example,
        // page 3 of size 20 removes indices 59 down to 40, which requires the placeholders to sit
        // exactly there.
        for (int i = (pageNumber - 1) * pageSize, end = pageNumber * pageSize - 1; end >= i; end--)
        {
            Items.RemoveAt(end);
        }
    }

    private void OnAfterNextPageLoaded()
    {
        _allowPlaceholdersAdding = true;
    }

    private void OnIssuesFilterUpdated(IssuesFilterModel issuesFilterModel)
    {
        ResetCollection();
    }

    private void OnLogout()
    {
        ResetCollection();
    }

    /// <summary>
    /// Loading is cancelled before the items are reset. The flag is then reopened so the next load
    /// can add placeholders again.
    /// </summary>
    private void ResetCollection()
    {
        CancelLoading();
        Reset();
        _allowPlaceholdersAdding = true;
    }

    public ICollectionView CreateView()
    {
        return new IncrementalCollectionView(this);
    }
}
