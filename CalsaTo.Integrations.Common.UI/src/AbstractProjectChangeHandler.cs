/*
 * Runs the ribbon UI's response when the active project changes, a user signs in, or the project
 * list is reloaded. The three public entry points, and a forced project change raised through the
 * connection state controller's event, all go through one private routine. That routine puts
 * panels into a loading state and optionally starts a data refresh. It then resolves the project
 * id and loads legacy feature flags and common project data. Finally it runs the host-specific
 * update in parallel with either the refresh or the project-changed notification. Subclasses
 * supply the panel and host-specific steps, and every run ends by restoring panels and finishing
 * the controller's UI update.
 */
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Mvvm.Services;

namespace CalsaTo.Integrations.Common.UI
{
    /// <summary>
    /// Subclasses implement the five abstract hooks, and this base class decides when each one is
    /// called during a project update.
    /// </summary>
    public abstract class AbstractProjectChangeHandler
    {
        protected readonly LegacyFeatureEnabledService _legacyFeatureEnabledService;
        protected readonly UIConnectionStateController _uiConnectionStateController;
        protected readonly IAppSettings _appSettings;
        protected readonly IApplicationLoggingService _logger;
        protected readonly ICommonProjectDataService _commonProjectDataService;
        protected readonly IProjectChangedService _projectChangedService;
        protected readonly IBimApiService _bimApiService;
        protected readonly AbstractApplicationUiService _applicationUiService;
        protected readonly IDataRefreshingService _dataRefreshingService;

        /// <summary>
        /// The base class only stores this tag and never reads it; the protected getter makes it
        /// readable only to subclasses.
        /// </summary>
        public string AlwaysVisiblePanelGroupTag { protected get; set; }

        public AbstractProjectChangeHandler(IContainerProvider containerProvider)

        {
            _uiConnectionStateController = containerProvider.Resolve<UIConnectionStateController>();
            _appSettings = containerProvider.Resolve<IAppSettings>();
            _logger = containerProvider.Resolve<IApplicationLoggingService>();
            _commonProjectDataService = containerProvider.Resolve<ICommonProjectDataService>();
            _projectChangedService = containerProvider.Resolve<IProjectChangedService>();
            _bimApiService = containerProvider.Resolve<IBimApiService>();
            _applicationUiService = containerProvider.Resolve<AbstractApplicationUiService>();
            _dataRefreshingService = containerProvider.Resolve<IDataRefreshingService>();
            _legacyFeatureEnabledService = containerProvider.Resolve<LegacyFeatureEnabledService>();
            // The handler is subscribed as soon as the object is built, and this class never
            // unsubscribes it, so every later connection-state event from the controller reaches
            // it.
            _uiConnectionStateController.ConnectionStateChanged += OnConnectionStateChanged;
        }

        protected abstract void SetRibbonPanelVisibility();

        protected abstract void HidePanels();

        protected abstract void SetPanelsToLoadingState();

        protected abstract void SetPanelsToLoadedState();

        protected abstract Task UpdateHostAppSpecificData();

        /// <summary>
        /// An exception escaping an async void method would not reach the code that raised the
        /// event, so every failure here is caught and logged instead, including failures that
        /// DoUpdateProjectRelatedData logs and rethrows.
        /// </summary>
        public async void OnConnectionStateChanged(object sender, EventArgs e)
        {
            try
            {
                switch (e)
                {
                    // Only project changes that carry the force flag run the full update, and they
                    // pass CancellationToken.None, so nothing can cancel that update from here.
                    case ProjectChangedEventArgs projectChangedEventArgs
                        when projectChangedEventArgs.ForceOnProjectChanged:
                        await OnProjectChangeRequested(projectChangedEventArgs.ProjectId, CancellationToken.None);
                        break;
                    // Other connection-state events only recompute ribbon panel visibility; event
                    // arguments matching neither case are ignored.
                    case ConnectionStateChangedEventArgs:
                        SetRibbonPanelVisibility();

                        break;
                }
            }
            catch (Exception exception)
            {
                _logger?.LogError(exception, exception.ToString());
            }
        }

        /// <summary>
        /// This entry point switches project without a data refresh, so the update ends by
        /// notifying the project-changed service.
        /// </summary>
        public async Task OnProjectChangeRequested(long projectId, CancellationToken cancellationToken)
        {
            await DoUpdateProjectRelatedData(projectId, false, false, cancellationToken);
        }

        /// <summary>
        /// After sign-in the same update runs, but it ends with a data refresh instead of the
        /// project-changed notification.
        /// </summary>
        public async Task OnUserAuthenticated(long projectId, CancellationToken cancellationToken)
        {
            await DoUpdateProjectRelatedData(projectId, true, false, cancellationToken);
        }

        public async Task RefreshProjectListWithCdeData(CancellationToken cancellationToken)
        {
            // The -1 passed here is never used, because reloading the project list replaces it
            // with the stored selected project id.
            await DoUpdateProjectRelatedData(-1, true, true, cancellationToken);
        }

        /// <summary>
        /// The performRefresh flag chooses the final step: a refresh, or a project-changed
        /// notification. The receiveProjectListFromCde flag reloads AllProjects first.
        /// refreshPending is true while a refresh has been started but neither handed to
        /// PerformRefresh nor cancelled, so the catch block cancels it at most once.
        /// </summary>
        private async Task DoUpdateProjectRelatedData(long projectId, bool performRefresh, bool receiveProjectListFromCde, CancellationToken cancellationToken)
        {
            var refreshPending = false;
            try
            {
                // An already-cancelled token fails here, before any refresh is started, so the
                // catch block has no refresh to cancel.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException("OnProjectChangeRequested task was cancelled.");
                }
                _uiConnectionStateController.StartUiStateUpdating(false);
                // The loading state set here is undone by SetPanelsToLoadedState in the finally
                // block.
                SetPanelsToLoadingState();

                if (performRefresh)
                {
                    OnRefreshStarted();
                    // From here until the refresh task is created, any exception must cancel the
                    // started refresh, which the catch block does while this flag is set.
                    refreshPending = true;
                }

                if (receiveProjectListFromCde)
                {
                    _uiConnectionStateController.AllProjects = await _bimApiService.GetAllProjectsForRibbonProjectList(cancellationToken);
                    projectId = _appSettings.SelectedProjectId;
                }

                // The controller's preference rule may replace the requested id, and whatever it
                // returns becomes the stored selected project.
                projectId = _uiConnectionStateController.GetProjectIdWithPreference(projectId); 
                _appSettings.SelectedProjectId = projectId;

                // Legacy features load before the model-coordination check, so they follow the
                // resolved project even when its panels end up hidden.
                await _legacyFeatureEnabledService.LoadLegacyFeature(projectId);

                // A project id missing from AllProjects counts as disabled, the same as a project
                // that has model coordination turned off.
                if (IsModelCoordinationDisabledForProject(projectId))
                {
                    HidePanels();

                    if (performRefresh)
                    {
                        CancelRequestedRefresh();
                    }

                    // refreshPending is still true here, but returning skips the catch block, so
                    // the refresh cancelled above is not cancelled again.
                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    // Clearing refreshPending after cancelling keeps the catch block, which
                    // receives the exception thrown below, from cancelling the same refresh twice.
                    if (performRefresh)
                    {
                        CancelRequestedRefresh();
                        refreshPending = false;
                    }
                    throw new OperationCanceledException("OnProjectChangeRequested task was cancelled.");
                }

                // Common data finishes loading before the host-specific task and the refresh or
                // notification task start.
                await UpdateProjectCommonData(projectId);

                var nativeApplicationUpdate = UpdateHostAppSpecificData();
                var refreshingUpdate = performRefresh
                    ? PerformRefresh(cancellationToken)
                    : _projectChangedService.ProjectChanged(cancellationToken);
                // Once PerformRefresh has been started, the catch block no longer cancels the
                // refresh, even if one of the two tasks fails.
                refreshPending = false;

                // If either task faults, awaiting WhenAll rethrows the first exception into the
                // catch block, after both tasks have completed.
                await Task.WhenAll(nativeApplicationUpdate, refreshingUpdate);
            }
            catch (Exception exception)
            {
                // The error is logged and ribbon buttons are disabled, then the exception is
                // rethrown so callers still see it.
                HandleError(exception);
                if (refreshPending)
                {
                    CancelRequestedRefresh();
                }
                throw;
            }
            finally
            {
                // This runs after success, the early return for disabled projects, cancellation
                // and failure alike.
                SetPanelsToLoadedState();
                _uiConnectionStateController.FinishUiStateUpdating();
            }
        }

        /// <summary>
        /// Wraps the common-data load in start and finish log entries; if the load fails, the
        /// finish entry is not written.
        /// </summary>
        protected async Task UpdateProjectCommonData(long projectId)
        {
            _logger?.LogInformation("Start Loading project common data");

            await _commonProjectDataService.LoadCommonProjectData(projectId);

            _logger?.LogInformation("Finish Loading project common data");
        }

        /// <summary>
        /// Each read of this property builds a new delegate that forwards to HandleErrorCleanup.
        /// </summary>
        internal Action<Exception> HandleError => ex => { HandleErrorCleanup(ex); };

        private Action<Exception> HandleErrorCleanup => ex =>
        {
            _logger?.LogError(ex, null);

            // Ribbon buttons stay disabled after an error until other code enables them again.
            _uiConnectionStateController.EnableRibbonButtons(false);
        };

        private bool IsModelCoordinationDisabledForProject(long projectId)
        {
            // If ids repeat in AllProjects, only the first matching entry decides the result.
            var project = _uiConnectionStateController.AllProjects.FirstOrDefault(i => i.Id == projectId);
            return project == null || !project.EnabledForModelCoordination;
        }

        private void OnRefreshStarted()
        {
            _dataRefreshingService.OnRefreshStarted();
        }

        private void CancelRequestedRefresh()
        {
            _dataRefreshingService.CancelRequestedRefresh();
        }

        private async Task PerformRefresh(CancellationToken cancellationToken)
        {
            await _dataRefreshingService.Refresh(cancellationToken);
        }
    }
}
