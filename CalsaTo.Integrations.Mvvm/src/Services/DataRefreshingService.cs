using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Services;

/// <summary>
/// Refreshes every subscriber together; each is told when the round starts, and when it completes
/// or is cancelled.
/// </summary>
public class DataRefreshingService : IDataRefreshingService
{
    private readonly List<IRefreshable> _refreshables = new();

    public void Subscribe(IRefreshable refreshable)
    {
        lock (_refreshables)
        {
            if (!_refreshables.Contains(refreshable))
            {
                _refreshables.Add(refreshable);
            }
        }
    }

    public void Unsubscribe(IRefreshable refreshable)
    {
        lock (_refreshables)
        {
            _refreshables.Remove(refreshable);
        }
    }

    public void OnRefreshStarted()
    {
        foreach (var refreshable in GetRefreshables())
        {
            refreshable.RefreshStarted();
        }
    }

    /// <summary>
    /// All subscribers refresh at once; the first failure reaches the caller after all have ended.
    /// </summary>
    public async Task Refresh(CancellationToken cancellationToken)
    {
        var refreshables = GetRefreshables();
        try
        {
            await Task.WhenAll(refreshables.Select(i => i.Refresh(cancellationToken)));
        }
        finally
        {
            foreach (var refreshable in refreshables)
            {
                refreshable.RefreshCompleted();
            }
        }
    }

    public void CancelRequestedRefresh()
    {
        foreach (var refreshable in GetRefreshables())
        {
            refreshable.CancelRequestedRefresh();
        }
    }

    private List<IRefreshable> GetRefreshables()
    {
        lock (_refreshables)
        {
            return _refreshables.ToList();
        }
    }
}
