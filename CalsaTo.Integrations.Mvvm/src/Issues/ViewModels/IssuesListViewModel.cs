/*
 * Drives the issues list panel. It loads issues page by page through the shared infinite-loading
 * collection from the source provider, tracks whether filters or a search are applied, and
 * switches content and message display states as pages start, finish or fail. Navigating to the
 * view subscribes to collection, issue-added and project-change notifications, and navigating away
 * removes them, while the instance itself is kept alive between navigations. After pages load,
 * each issue without a viewpoint gets its first viewpoint downloaded concurrently and turned into
 * a thumbnail view model. Issue additions are coalesced into a serialized refresh loop that runs
 * on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Behaviors;
using CalsaTo.Integrations.Mvvm.Events;
using CalsaTo.Integrations.Mvvm.Helpers;
using CalsaTo.Integrations.Mvvm.Issues.Collections;
using CalsaTo.Integrations.Mvvm.Issues.Filters;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Properties;
using CalsaTo.Integrations.Mvvm.Services;
using CalsaTo.Integrations.Mvvm.ViewModels;
using CalsaTo.Integrations.Mvvm.Viewpoints.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using IViewer = CalsaTo.Integrations.Common.IViewer;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels
{
    /// <summary>
    /// Prism keeps this view model in the region after navigating away, so filters, the loaded list
    /// and the remembered project id survive a return to the list.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = true)]
    public class IssuesListViewModel : NavigationAwareRefreshableViewModel,
        ISupportScrollController,
        IProjectChangedSubscriber
    {
        /// <summary>
        /// Navigation parameter key; when passed as true, the next LoadData call returns without
        /// loading and clears the request.
        /// </summary>
        public const  string                                      SkipReloadIssuesListPropertyName = "SkipReloadIssuesList";
        /// <summary>
        /// Captured on the constructing thread; the background refresh loop marshals LocalRefresh
        /// through it, so construction has to happen on the UI thread.
        /// </summary>
        private readonly Dispatcher                            _uiDispatcher          = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Guards _needRefresh and _inRefreshCycle together, so checking and setting them in the
        /// refresh loop is atomic.
        /// </summary>
        private readonly object                                _needRefreshLock       = new();
        private readonly IIssuesSourceProvider                _issuesSourceProvider;
        private readonly IBimApiService                       _bimApiService;
        private readonly ViewpointService                     _viewpointService;
        private readonly Analytics                            _analytics;
        private readonly IProjectChangedService               _projectChangedService;
        private readonly IIssuesListFilterService             _issuesListFilterService;
        private readonly ViewerService                        _viewerService;
        private readonly IssueService                         _issueService;
        private readonly IAppSettings                         _appSettings;
        /// <summary>
        /// True while one refresh loop owns the issue-added refreshes; further additions only raise
        /// _needRefresh.
        /// </summary>
        private          volatile bool                         _inRefreshCycle;
        private          volatile bool                         _needRefresh;
        private          string                                _message;
        private          DisplayState                          _contentState;
        private          DisplayState                          _messageState;
        private          bool                                  _errorOccurred;
        private          bool                                  _isPanelEnabled;
        private          bool                                  _hasAppliedFilters;
        /// <summary>
        /// Last project id seen; a mismatch on navigation means the project changed while the list
        /// was hidden, so filters are cleared.
        /// </summary>
        private          long                                  _previousSelectedProjectId;
        private          string                                _searchQueryText;
        private          bool                                  _skipRefreshIssuesList;

        public IssuesListViewModel(
            IDataRefreshingService          dataRefreshingService,
            IIssuesSourceProvider           issuesSourceProvider,
            IIssuesListFilterService        issuesListFilterService,
            IBimApiService                  bimApiService,
            ViewpointService                viewpointService,
            IEventAggregator                eventAggregator,
            IApplicationLoggingService      logger,
            Analytics                       analytics,
            IProjectChangedService          projectChangedService,
            ViewerService                   viewerService,
            IssueService                    issueService,
            IAppSettings                    appSettings)
            : base(dataRefreshingService, eventAggregator, logger, true)
        {
            _issuesSourceProvider     = issuesSourceProvider ?? throw new ArgumentNullException(nameof(issuesSourceProvider));
            _bimApiService            = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _viewpointService         = viewpointService ?? throw new ArgumentNullException(nameof(viewpointService));
            _analytics                = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _projectChangedService    = projectChangedService ?? throw new ArgumentNullException(nameof(projectChangedService));
            _issuesListFilterService  = issuesListFilterService ?? throw new ArgumentNullException(nameof(issuesListFilterService));
            _appSettings              = appSettings ?? throw new ArgumentNullException(nameof(appSettings));

            _viewerService = viewerService ?? throw new ArgumentNullException(nameof(viewerService));
            _issueService  = issueService ?? throw new ArgumentNullException(nameof(issueService));

            // These two subscriptions are made once for the instance's lifetime, unlike the
            // per-navigation ones in OnNavigatedToAsync.
            EventAggregator.GetEvent<LogoutEvent>().Subscribe(OnLogout);
            _issuesListFilterService.FilterChanged += IssuesListFilterServiceOnFilterChanged;

            IssuesCollection = issuesSourceProvider.IssuesCollection;
            IssuesView       = issuesSourceProvider.IssuesView;

            _previousSelectedProjectId = appSettings.SelectedProjectId;
        }

        public IScrollController ScrollController { get; set; }

        public IssuesInfiniteLoadingCollection IssuesCollection { get; }

        public ICollectionView IssuesView { get; }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. With the panel enabled, a non-empty search always
        /// allows filtering; otherwise loading must be finished and there must be either some
        /// issues or active filters, so an empty unfiltered list disallows filtering.
        /// </summary>
        public bool AllowFiltering => IsPanelEnabled && (
            !string.IsNullOrEmpty(SearchQueryText) || !IsLoading && (IssuesCollection.Count > 0 || HasAppliedFilters));

        /// <summary>
        /// Each read creates a new command; its CanExecute is re-evaluated when IsPanelEnabled or
        /// IsLoading change.
        /// </summary>
        public DelegateCommand NavigateToFiltersCommand 
            => new DelegateCommand(NavigateToFilters, () => AllowFiltering)
                .ObservesProperty(() => IsPanelEnabled)
                .ObservesProperty(() => IsLoading);

        public DelegateCommand<object> SearchCommand => new DelegateCommand<object>(OnSearchCommand);

        /// <summary>
        /// A non-string parameter throws; an empty string clears the search because the query is
        /// then stored as null.
        /// </summary>
        private async void OnSearchCommand(object searchText)
        {
            if (searchText is not string searchString)
            {
                throw new ArgumentException(nameof(searchText));
            }

            // Searches are ignored while a load is running or the view is not active.
            if (IsLoading || !IsActive)
            {
                return;
            }
        
            // Mutates the current filter model in place, or starts a new one, so other criteria
            // are kept; analytics records only non-empty searches.
            var filterModel = _issuesListFilterService.FilterModel ?? new IssuesFilterModel();
            filterModel.SearchQuery = string.IsNullOrEmpty(searchString) ? null : searchString;
            
            if(filterModel.SearchQuery != null)
            {
                _analytics.CalsaToPanelSearchEnteredMessage(Areas.Panel);
            }
            _issuesListFilterService.SetFilterModelAndNotifyUpdate(filterModel);

            await Refresh(CancellationToken.None);
        }

        public string Message
        {
            get => _message;
            private set => SetProperty(ref _message, value);
        }

        public DisplayState ContentState
        {
            get => _contentState;
            private set => SetProperty(ref _contentState, value);
        }

        public DisplayState MessageState
        {
            get => _messageState;
            private set => SetProperty(ref _messageState, value);
        }

        public bool IsPanelEnabled
        {
            get => _isPanelEnabled;
            private set => SetProperty(ref _isPanelEnabled, value);
        }

        public bool HasAppliedFilters
        {
            get => _hasAppliedFilters;
            set => SetProperty(ref _hasAppliedFilters, value);
        }

        public string SearchQueryText
        {
            get => _searchQueryText;
            set => SetProperty(ref _searchQueryText, value);
        }

        protected override async Task OnNavigatedToAsync(NavigationContext navigationContext, CancellationToken cancellationToken)
        {
            // True only when the parameter is present and true; consumed by the next LoadData.
            _skipRefreshIssuesList = navigationContext.Parameters.TryGetValue(SkipReloadIssuesListPropertyName, out bool skipRefreshIssuesList) && skipRefreshIssuesList;
            _issueService.IssuesAdded += OnIssuesAdded;
            // Resyncs the search text with the stored query, which may have changed while the view
            // was inactive.
            SearchQueryText = GetSearchQuery();
            // Catches project switches made while this view was away and not subscribed to project
            // changes.
            if (_appSettings.SelectedProjectId != _previousSelectedProjectId)
            {
                _issuesListFilterService.ClearFilters();
                _previousSelectedProjectId = _appSettings.SelectedProjectId;
            }

            RegionManager.SetDockPaneTitle(IssueTitleConstants.IssueListPaneTitle);
            // Attached here and removed in OnNavigatedFromAsync, so collection and selection
            // events are handled only while the list is shown.
            SubscribeCollectionHandlers();
            _projectChangedService.Subscribe(this);

            await base.OnNavigatedToAsync(navigationContext, cancellationToken);
            // Lazy query, evaluated when LoadFirstViewpoint enumerates it after base navigation
            // completes; CancellationToken.None means leaving the view does not cancel these
            // downloads.
            var issuesNeedLoad = IssuesCollection.Where(x => x.Viewpoint == null);

            await LoadFirstViewpoint(issuesNeedLoad, CancellationToken.None);
        }

        private void IssuesListFilterServiceOnFilterChanged(IssuesFilterModel model)
        {
            // Any single criterion counts: a model with only SearchQuery set, or Statuses with one
            // entry, gives true, while empty or null lists and a null model give false. The result
            // also picks which message text SetMessageState shows.
            HasAppliedFilters = model != null && (model.OwnedByMe ||
                                                  (model.AssigneeUserIds?.Count > 0) ||
                                                  (model.IssueSetIds?.Count > 0) ||
                                                  (model.Priorities?.Count > 0) ||
                                                  (model.Statuses?.Count > 0) ||
                                                  (model.Types?.Count > 0)          ||
                                                  !string.IsNullOrEmpty(model.SearchQuery) ||
                                                  model.OverdueOnly);
        }

        protected override Task OnNavigatedFromAsync(NavigationContext navigationContext)
        {
            _issueService.IssuesAdded -= OnIssuesAdded;
            UnsubscribeCollectionHandlers();
            _projectChangedService.Unsubscribe(this);

            return base.OnNavigatedFromAsync(navigationContext);
        }

        protected override async Task LoadData(CancellationToken cancellationToken)
        {
            // One-shot skip requested by navigation; the flag is reset so only this load is
            // skipped.
            if (_skipRefreshIssuesList)
            {
                _skipRefreshIssuesList = false;
                return;
            }

            try
            {
                // The panel's enabled state follows authentication on every load; without
                // authentication nothing is loaded.
                IsPanelEnabled = _bimApiService.UserHasAuthenticated;

                if (!_bimApiService.UserHasAuthenticated)
                {
                    return;
                }

                var currentItem = IssuesView.CurrentItem;
                
                // With no issue selected the list starts at the top; a selected issue is scrolled
                // to below instead.
                if (currentItem == null)
                {
                    ScrollController.ScrollToTop();
                }

                
                var isDataLoaded = IssuesCollection.IsDataLoaded();
                var isFirstPageLoading = IssuesCollection.IsFirstPageLoading();

                var isNavigatingTo = IsNavigatingTo;
                
                // && binds tighter than ||: when returning to a list that is already loaded or
                // loading its first page, or while a page load is in progress, no page is
                // requested; otherwise the next page is loaded.
                if (isNavigatingTo && (isDataLoaded || isFirstPageLoading) || IssuesCollection.IsLoadingItems)
                {
                    if (currentItem != null)
                    {
                        ScrollController.ScrollIntoView(currentItem);
                        // After scrolling to the previously opened issue, the current item is
                        // cleared so that choosing the same issue again counts as a change and
                        // navigates; the resulting null current item is ignored by
                        // IssuesView_CurrentChanged.
                        ResetSelectedIssue();
                    }
                }
                else
                {
                    await IssuesCollection.LoadNextPageAsync(cancellationToken);
                }

                CheckEmptyList();
            }
            catch (Exception e)
            {
                // Failures become the error message instead of propagating to the refresh caller.
                Logger.LogError(e);

                SetContentState(DisplayState.Message);
                SetMessageState(DisplayState.Error);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // IsLoading comes from the base class; its changes affect AllowFiltering and whether
            // an empty list shows loading or the message.
            if (args.PropertyName == nameof(IsLoading))
            {
                RaisePropertyChanged(nameof(AllowFiltering));
                CheckEmptyList();
            }
        }

        /// <summary>
        /// Prepares a full reload: scrolls back to the top, resets the collection and adds a page's
        /// worth of placeholders.
        /// </summary>
        protected override void OnRefreshRequested()
        {
            SearchQueryText = GetSearchQuery();
            
            ScrollController.ScrollToTop();
            IssuesCollection.OnRefreshRequested();
            IssuesCollection.AddPlaceholders(IssuesCollection.PageSize);
        }

        private string GetSearchQuery() => _issuesListFilterService.FilterModel?.SearchQuery ?? string.Empty;
        
        private void NavigateToFilters()
        {
            _analytics.CalsaToPanelClickedFilterIssueMessage(Areas.Panel);
            RegionManager.RequestNavigate("ShellContent",
                                          "IssueFiltersView");
        }

        /// <summary>
        /// Acts only when the list is empty and no further pages can be loaded; a non-empty or
        /// still-pageable list keeps its current state.
        /// </summary>
        private void CheckEmptyList()
        {
            if (IssuesCollection.Count == 0 && !IssuesCollection.CanLoadMoreItems)
            {
                SetContentState(IsLoading ? DisplayState.Loading : DisplayState.Message);
            }
        }

        /// <summary>
        /// Position -1 means no current item; the cast requires the provider's view to be a
        /// CollectionView.
        /// </summary>
        private void ResetSelectedIssue()
        {
            ((System.Windows.Data.CollectionView)_issuesSourceProvider.IssuesView).MoveCurrentToPosition(-1);
        }

        private void SubscribeCollectionHandlers()
        {
            _issuesSourceProvider.IssuesCollection.BeforeNextPageLoaded += CollectionOnStartLoading;
            _issuesSourceProvider.IssuesCollection.AfterNextPageLoaded  += CollectionOnEndLoading;
            _issuesSourceProvider.IssuesCollection.ErrorOccured         += CollectionOnError;
            ((System.Windows.Data.CollectionView)_issuesSourceProvider.IssuesView).CurrentChanged    += IssuesView_CurrentChanged;
        }

        private void UnsubscribeCollectionHandlers()
        {
            _issuesSourceProvider.IssuesCollection.BeforeNextPageLoaded -= CollectionOnStartLoading;
            _issuesSourceProvider.IssuesCollection.AfterNextPageLoaded  -= CollectionOnEndLoading;
            _issuesSourceProvider.IssuesCollection.ErrorOccured         -= CollectionOnError;
            ((System.Windows.Data.CollectionView)_issuesSourceProvider.IssuesView).CurrentChanged    -= IssuesView_CurrentChanged;
        }
        /// <summary>
        /// Fires on any current-item change; only a non-null item records analytics and opens the
        /// issue navigation view in the shell content region.
        /// </summary>
        private void IssuesView_CurrentChanged(object sender, EventArgs e)
        {
            if (((System.Windows.Data.CollectionView)_issuesSourceProvider.IssuesView).CurrentItem != null)
            {
                _analytics.CalsaToPanelClickedIssueCardMessage(Areas.Panel);
                
                RegionManager.RequestNavigate("ShellContent",
                                              "IssueNavigationView");
            }
        }

        /// <summary>
        /// Each page load starts by clearing the error flag, so only a failure during this page
        /// suppresses the end handler.
        /// </summary>
        private void CollectionOnStartLoading()
        {
            _errorOccurred = false;
            SetContentState(IssuesCollection.CanLoadMoreItems ? DisplayState.Loading : DisplayState.Message);
        }

        private async void CollectionOnEndLoading()
        {
            if (_errorOccurred)
            {
                return;
            }

            // Uses Loading while items exist and the message when the result is empty, and resets
            // the message text from error to the normal or filtered text.
            SetContentState(IssuesCollection.Count > 0 ? DisplayState.Loading : DisplayState.Message);
            SetMessageState(DisplayState.Message);

            // Only issues still without a viewpoint are fetched, so issues that already received
            // one on earlier pages are skipped.
            var issuesNeedLoad = IssuesCollection.Where(x => x.Viewpoint == null);

            await LoadFirstViewpoint(issuesNeedLoad, CancellationToken.None);
        }

        private void CollectionOnError(Exception exception)
        {
            // Marks the failure so the AfterNextPageLoaded handler does not overwrite the error
            // display.
            _errorOccurred = true;

            SetContentState(DisplayState.Message);
            SetMessageState(DisplayState.Error);
        }

        /// <summary>
        /// Starts one download per issue concurrently and awaits them all; an empty sequence
        /// completes at once.
        /// </summary>
        private async Task LoadFirstViewpoint(
            IEnumerable<IssueViewModel> issueViewModels,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var tasks = new List<Task>();

            var selectedModelId = _appSettings.SelectedProjectId;
            foreach (var issue in issueViewModels)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Each callback captures its own loop variable, so every result is attached to the
                // issue it was requested for; the selected project id is passed along with the
                // viewpoint id.
                var loadingTask =  _viewpointService.DownloadViewpoints(new[] { issue.FirstViewpointId }, 
                                                                        selectedModelId,
                                                                        (viewpointId, view, snapshotStatus) =>
                                                                        {
                                                                            SetViewpointAndLoaded(issue, viewpointId, view, snapshotStatus, _viewerService);
                                                                        }, 
                                                                        cancellationToken); 
                tasks.Add(loadingTask);
            }

            await Task.WhenAll(tasks);
        }

        private static void SetViewpointAndLoaded(IssueViewModel issueViewModel, 
                                                  string viewpointId, 
                                                  BimViewpoint bimViewpoint, 
                                                  SnapshotStatus snapshotStatus, 
                                                  ViewerService viewerService)
        {
            var source = bimViewpoint?.ViewDetails;
            var screenshotData = source?.Screenshot;
            var screenshot = screenshotData?.Screenshot;
            var name = screenshotData?.Name;

            // An image is built only when screenshot data exists; the view model is assigned even
            // when no viewpoint came back, so later passes do not fetch that issue again.
            BitmapImage image = screenshotData != null ? ContentHelper.CreateImageFromByteArray(screenshot) : null;

            issueViewModel.Viewpoint = new ViewpointViewModel
            {
                Image                   = image,
                Name                    = name,
                BimViewpoint            = bimViewpoint,
                ViewpointId             = viewpointId,
                ApplyViewPointCommand   = new DelegateCommand(() =>
                {
                    viewerService.ApplyViewpoint(bimViewpoint);
                })
            };

            // The issue keeps showing as loading when a viewpoint id exists but no view details
            // came back or the snapshot failed; an id with details and any other status gives
            // false, and a null id always gives false.
            issueViewModel.IsDataLoading = viewpointId != null && (source == null || snapshotStatus == SnapshotStatus.Failed);
        }

        private void SetContentState(DisplayState displayState)
        {
            ContentState = displayState;
        }

        private void SetMessageState(DisplayState displayState)
        {
            // Only Message and Error are valid here and any other state throws; the message text
            // is set before MessageState changes.
            switch (displayState)
            {
                case DisplayState.Message:
                    Message = HasAppliedFilters
                                  ? Resources.FilteredIssueListMessageText
                                  : Resources.IssueListMessageText;
                    break;
                case DisplayState.Error:
                    Message = Resources.IssueListErrorMessageText;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(displayState));
            }

            MessageState = displayState;
        }

        /// <summary>
        /// Disables the panel, drops filters and shows the plain message; the loaded list itself is
        /// left as it is.
        /// </summary>
        private void OnLogout()
        {
            IsPanelEnabled = false;
            _issuesListFilterService.ClearFilters();
            ContentState = DisplayState.Message;
            SetMessageState(DisplayState.Message);
        }
        private void OnIssuesAdded(Guid issuesId)
        {
            // Runs off the calling thread without awaiting; the issue id is not used, since every
            // addition triggers the same full refresh.
            _ = Task.Run(async () => { await RefreshIssueListOnIssuesAdded(); });
        }

        /// <summary>
        /// Coalesces bursts: each call marks a refresh as needed, and only a call made while no
        /// loop runs becomes the loop, while other calls return after setting the flag.
        /// </summary>
        private async Task RefreshIssueListOnIssuesAdded()
        {
            lock (_needRefreshLock)
            {
                _needRefresh = true;

                if (_inRefreshCycle)
                {
                    return;
                }

                _inRefreshCycle = true;
            }

            try
            {
                // Example: three quick additions start one loop; the first refresh runs, the flag
                // raised by the other two is seen afterwards, and after a 2 s wait a single second
                // refresh covers both.
                while (true)
                {
                    lock (_needRefreshLock)
                    {
                        if (!_needRefresh)
                        {
                            _inRefreshCycle = false;
                            return;
                        }

                        _needRefresh = false;
                    }

                    // Dispatcher.Invoke returns the Task of the async lambda, so awaiting it waits
                    // for the whole refresh on the UI thread before the loop checks for more work;
                    // errors are logged there and rethrown.
                    await _uiDispatcher.Invoke(async () =>
                    {
                        try
                        {
                            await LocalRefresh(CancellationToken.None);
                        }
                        catch (Exception e)
                        {
                            Logger.LogError(e);
                            throw;
                        }
                    });

                    bool needRepeat;
                    lock (_needRefreshLock)
                    {
                        needRepeat = _needRefresh;
                    }

                    if (needRepeat)
                    {
                        // The pause lets further additions accumulate into the next refresh.
                        await Task.Delay(2000);
                    }
                }
            }
            catch
            {
                // Any failure ends the cycle so a later addition can start a new loop; the
                // exception is not rethrown.
                lock (_needRefreshLock)
                {
                    _inRefreshCycle = false;
                }
            }
        }

        /// <summary>
        /// Stores the new project id first so the next navigation to the list does not clear
        /// filters again, then clears filters and search before reloading.
        /// </summary>
        public async Task OnProjectChanged(CancellationToken cancellationToken)
        {
            _previousSelectedProjectId = _appSettings.SelectedProjectId;
            _issuesListFilterService.ClearFilters();
            SearchQueryText = GetSearchQuery();

            await Refresh(cancellationToken);
        }

        /// <summary>
        /// Resets the collection and adds placeholders before the base Refresh, matching a
        /// user-requested refresh.
        /// </summary>
        private async Task LocalRefresh(CancellationToken cancellationToken)
        {
            OnRefreshRequested();
            await Refresh(cancellationToken);
        }
    }
}
