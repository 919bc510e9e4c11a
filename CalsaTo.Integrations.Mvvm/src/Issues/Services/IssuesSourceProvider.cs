using System.ComponentModel;
using CalsaTo.Integrations.Mvvm.Issues.Collections;
using Prism.Events;

namespace CalsaTo.Integrations.Mvvm.Issues.Services;

/// <summary>
/// One issues list for the application: pages of PageSize issues from the data source, and the
/// view over them, made on first use.
/// </summary>
public class IssuesSourceProvider : IIssuesSourceProvider
{
    public const int PageSize = 20;

    private ICollectionView _issuesView;

    public IssuesSourceProvider(IEventAggregator eventAggregator, IIssuesListFilterService issuesListFilterService, IssuesDataSource issuesDataSource)
    {
        IssuesCollection = new IssuesInfiniteLoadingCollection(eventAggregator, issuesListFilterService, issuesDataSource, PageSize);
    }

    public IssuesInfiniteLoadingCollection IssuesCollection { get; }

    public ICollectionView IssuesView => _issuesView ??= IssuesCollection.CreateView();
}
