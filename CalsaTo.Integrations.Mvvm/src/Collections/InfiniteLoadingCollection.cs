using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Collections;

/// <summary>
/// A list that grows by one page of its data source per LoadNextPageAsync. A page shorter than
/// PageSize is the last one. Reset empties the list and starts again from the first page.
/// </summary>
public class InfiniteLoadingCollection<T> : ObservableCollection<T>
{
    private CancellationTokenSource _loadingTokenSource;

    public InfiniteLoadingCollection(IDataSource<T> dataSource, int pageSize)
    {
        DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
        PageSize = pageSize;
    }

    public event Action BeforeNextPageLoaded;

    public event Action AfterNextPageLoaded;

    /// <summary>
    /// Raised with the 1-based number of the page just fetched and the page size, before its items
    /// are added.
    /// </summary>
    public event Action<int, int> ItemsFetched;

    public event Action<Exception> ErrorOccured;

    protected IDataSource<T> DataSource { get; }

    public int PageSize { get; }

    /// <summary>
    /// The number of pages loaded so far.
    /// </summary>
    public int CurrentPage { get; private set; }

    public bool IsLoadingItems { get; private set; }

    public bool CanLoadMoreItems { get; private set; } = true;

    /// <summary>
    /// Does nothing while a page is loading or after the last page. A failure is reported through
    /// ErrorOccured; a load cancelled or superseded by Reset changes nothing.
    /// </summary>
    public async Task LoadNextPageAsync(CancellationToken cancellationToken)
    {
        if (IsLoadingItems || !CanLoadMoreItems)
        {
            return;
        }

        var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        _loadingTokenSource = tokenSource;
        IsLoadingItems = true;
        try
        {
            BeforeNextPageLoaded?.Invoke();
            var items = await DataSource.GetItemsAsync(CurrentPage + 1, PageSize, tokenSource.Token);
            if (tokenSource.IsCancellationRequested)
            {
                return;
            }

            CurrentPage++;
            CanLoadMoreItems = items.Count >= PageSize;
            ItemsFetched?.Invoke(CurrentPage, PageSize);
            AddRange(items);
        }
        catch (OperationCanceledException) when (tokenSource.IsCancellationRequested)
        {
        }
        catch (Exception exception)
        {
            if (_loadingTokenSource == tokenSource)
            {
                ErrorOccured?.Invoke(exception);
            }
        }
        finally
        {
            if (_loadingTokenSource == tokenSource)
            {
                _loadingTokenSource = null;
                IsLoadingItems = false;
                if (!tokenSource.IsCancellationRequested)
                {
                    AfterNextPageLoaded?.Invoke();
                }
            }

            tokenSource.Dispose();
        }
    }

    /// <summary>
    /// Adds the items with one Reset notification, which also brings views up to date with changes
    /// made to Items directly.
    /// </summary>
    public void AddRange(IEnumerable<T> items)
    {
        CheckReentrancy();
        foreach (var item in items)
        {
            Items.Add(item);
        }

        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// The running load, if any, ends without changing the list.
    /// </summary>
    public void CancelLoading()
    {
        _loadingTokenSource?.Cancel();
        _loadingTokenSource = null;
        IsLoadingItems = false;
    }

    public void Reset()
    {
        CurrentPage = 0;
        CanLoadMoreItems = true;
        Clear();
    }
}
