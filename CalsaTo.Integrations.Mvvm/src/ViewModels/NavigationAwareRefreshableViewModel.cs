/*
 * Base for Prism region views that load data when navigated to and stop loading when navigated
 * away. OnNavigatedTo creates a fresh CancellationTokenSource, records the region manager and
 * navigation service, subscribes to the data-refreshing service and calls Refresh. OnNavigatedFrom
 * unsubscribes, then cancels and disposes that source. RefreshData links the caller's token with
 * the navigation token, so a derived class's LoadData is cancelled by whichever token fires first.
 */
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.Mvvm.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.ViewModels;

public abstract class NavigationAwareRefreshableViewModel : RefreshableViewModel, INavigationAware
{
  /// <summary>
  /// Fixed at construction and returned by IsNavigationTarget for every request, so Prism either
  /// always reuses this instance for navigation or never does.
  /// </summary>
  private readonly bool _isNavigationTarget;

  /// <summary>
  /// Created on each navigation to the view and cleared on navigation away; RefreshData reads it,
  /// so refreshes are expected only while the view is navigated to.
  /// </summary>
  private CancellationTokenSource _tokenSource;
  private bool _isNavigatingTo;

  protected IDataRefreshingService DataRefreshingService { get; }

  protected IControllerRegionManager RegionManager { get; private set; }

  protected IRegionNavigationService NavigationService { get; private set; }

  protected IEventAggregator EventAggregator { get; private set; }

  public bool IsNavigatingTo
  {
    get => _isNavigatingTo;
    private set => SetProperty(ref _isNavigatingTo, value);
  }

  protected bool IsActive { get; private set; }

  public DelegateCommand NavigateBackCommand => new(NavigateBack);

  protected NavigationAwareRefreshableViewModel(
      IDataRefreshingService dataRefreshingService,
      IEventAggregator eventAggregator,
      IApplicationLoggingService logger,
      bool isNavigationTarget)
      : base(logger)
  {
    DataRefreshingService = dataRefreshingService ?? throw new ArgumentNullException(nameof(dataRefreshingService));
    EventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
    _isNavigationTarget = isNavigationTarget;
  }

  protected virtual async Task OnNavigatedToAsync(NavigationContext navigationContext, CancellationToken cancellationToken)
  {
    try
    {
      // IsActive and IsNavigatingTo are set before the first load, and the finally block resets
      // IsNavigatingTo even when the refresh fails or is cancelled.
      IsActive = true;
      IsNavigatingTo = true;
      NavigationService = navigationContext.NavigationService;

      DataRefreshingService.Subscribe(this);

      await Refresh(cancellationToken);
    }
    finally
    {
      IsNavigatingTo = false;
    }
  }

  protected virtual Task OnNavigatedFromAsync(NavigationContext navigationContext)
  {
    IsActive = false;
    DataRefreshingService?.Unsubscribe(this);
    return Task.CompletedTask;
  }

  protected abstract Task LoadData(CancellationToken cancellationToken);

  /// <summary>
  /// Sealed, so derived classes supply only LoadData. The linked source is disposed after the load,
  /// and cancelling either token cancels it.
  /// </summary>
  protected sealed override async Task RefreshData(CancellationToken cancellationToken)
  {
    var navigationToken = _tokenSource.Token;
    using var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, navigationToken);
    await LoadData(linkedTokenSource.Token);
  }

  private void NavigateBack()
  {
    NavigationService.Journal.GoBack();
  }

  /// <summary>
  /// As an async void handler its failures cannot reach Prism, so cancellation is logged as verbose
  /// and anything else as an error.
  /// </summary>
  public async void OnNavigatedTo(NavigationContext navigationContext)
  {
    try
    {
      // The cast throws if the region manager is not an IControllerRegionManager, and the general
      // catch below logs that.
      RegionManager = (IControllerRegionManager)navigationContext.NavigationService.Region.RegionManager;
      _tokenSource = new CancellationTokenSource();
      await OnNavigatedToAsync(navigationContext, _tokenSource.Token);
    }
    catch (TaskCanceledException)
    {
      Logger.LogVerbose("OnNavigatedToAsync task was cancelled.");
    }
    catch (OperationCanceledException)
    {
      Logger.LogVerbose("OnNavigatedToAsync task was cancelled.");
    }
    catch (Exception ex)
    {
      Logger.LogError(ex);
    }
  }

  public async void OnNavigatedFrom(NavigationContext navigationContext)
  {
    try
    {
      await OnNavigatedFromAsync(navigationContext);

      // Cancelling here stops any in-flight LoadData through the linked token in RefreshData.
      _tokenSource?.Cancel();
      _tokenSource?.Dispose();
      _tokenSource = null;
    }
    catch (Exception ex)
    {
      Logger.LogError(ex);
    }
  }

  public bool IsNavigationTarget(NavigationContext navigationContext) => _isNavigationTarget;
}
