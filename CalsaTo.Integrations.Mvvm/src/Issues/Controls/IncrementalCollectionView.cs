using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using CalsaTo.Integrations.Mvvm.Issues.Collections;

namespace CalsaTo.Integrations.Mvvm.Issues.Controls;

/// <summary>
/// The view of the issues list. It follows the collection's notifications like any list view, and
/// lets the list control ask for the next page when it is scrolled to the end.
/// </summary>
public class IncrementalCollectionView : ListCollectionView
{
    private readonly IssuesInfiniteLoadingCollection _collection;

    public IncrementalCollectionView(IssuesInfiniteLoadingCollection collection) : base(collection)
    {
        _collection = collection;
    }

    public bool HasMoreItems => _collection.CanLoadMoreItems && !_collection.IsLoadingItems;

    public Task LoadMoreItemsAsync(CancellationToken cancellationToken) => _collection.LoadNextPageAsync(cancellationToken);
}
