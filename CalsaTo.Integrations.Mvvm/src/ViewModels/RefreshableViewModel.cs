using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Services;

namespace CalsaTo.Integrations.Mvvm.ViewModels;

/// <summary>
/// Base for view models that load their data. IsLoading is set while RefreshData runs, and from
/// the moment a refresh round is announced until it completes or is cancelled.
/// </summary>
public abstract class RefreshableViewModel : NotifyDataErrorBindableBase, IRefreshable
{
  private bool _isLoading;

  protected RefreshableViewModel(IApplicationLoggingService logger)
  {
    Logger = logger ?? throw new ArgumentNullException(nameof(logger));
  }

  protected IApplicationLoggingService Logger { get; }

  public bool IsLoading
  {
    get => _isLoading;
    private set => SetProperty(ref _isLoading, value);
  }

  /// <summary>
  /// Failures and cancellation of RefreshData reach the caller.
  /// </summary>
  public async Task Refresh(CancellationToken cancellationToken)
  {
    IsLoading = true;
    try
    {
      await RefreshData(cancellationToken);
    }
    finally
    {
      IsLoading = false;
    }
  }

  public void RefreshStarted()
  {
    IsLoading = true;
    OnRefreshRequested();
  }

  public void RefreshCompleted()
  {
    IsLoading = false;
  }

  public void CancelRequestedRefresh()
  {
    IsLoading = false;
  }

  protected abstract Task RefreshData(CancellationToken cancellationToken);

  /// <summary>
  /// Called when a refresh round starts, before the data is loaded again.
  /// </summary>
  protected virtual void OnRefreshRequested()
  {
  }
}
