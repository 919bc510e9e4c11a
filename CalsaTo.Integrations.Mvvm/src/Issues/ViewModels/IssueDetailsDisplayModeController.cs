/*
 * Holds the issue shown in the details panels and the current display mode, and pushes both to
 * every registered panel. ShowIssue always reads the issue's subject model ids from the server,
 * while SwitchToDisplayMode first re-reads the whole issue only when asked to. Both set IsLoading
 * around their work and end in ApplyToPanels. ApplyToPanels builds one shared
 * IssueDetailsParameters, hands it to each panel, and only then refreshes the panels one at a
 * time. RegionManager is copied into those parameters on every call, so it has to be set before a
 * show or a switch for the panels to receive it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.Base;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels
{
    /// <summary>
    /// Shows one issue in its details panels (details, models, comments) and switches them between
    /// view and edit mode: each panel gets the issue, the mode and, in edit mode, the copy being
    /// edited, and is then refreshed.
    /// </summary>
    public class IssueDetailsDisplayModeController : BindableBase, IIssueDetailsDisplayModeController
    {
        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;
        private readonly IApplicationLoggingService _logger;
        private readonly Analytics _analytics;
        private readonly IPermissionService _permissionService;
        private readonly ICommonProjectDataService _commonProjectDataService;
        private readonly IViewer _viewer;
        private readonly ErrorHandingService _errorHandingService;
        /// <summary>
        /// Kept in the order AddPanel received them, which is the order in which they get
        /// parameters and are refreshed; duplicates are not checked, so a panel added twice is
        /// refreshed twice.
        /// </summary>
        private readonly List<IssueDetailsBaseViewModel> _panels = new List<IssueDetailsBaseViewModel>();
        private bool _isLoading;

        public IssueDetailsDisplayModeController(IBimApiService bimApiService, IAppSettings appSettings, IApplicationLoggingService logger,
            Analytics analytics, IPermissionService permissionService, ICommonProjectDataService commonProjectDataService,
            IViewer viewer, ErrorHandingService errorHandingService)
        {
            _bimApiService = bimApiService;
            _appSettings = appSettings;
            _logger = logger;
            _analytics = analytics;
            _permissionService = permissionService;
            _commonProjectDataService = commonProjectDataService;
            _viewer = viewer;
            _errorHandingService = errorHandingService;
        }

        /// <summary>
        /// The region manager the panels fill their content regions through.
        /// </summary>
        public IControllerRegionManager RegionManager { get; set; }

        /// <summary>
        /// Set by ShowIssue; SwitchToDisplayMode reads its IssueId, so ShowIssue has to run first.
        /// </summary>
        public IssueViewModel IssueViewModel { get; private set; }

        public IssueDisplayMode DisplayMode { get; private set; } = IssueDisplayMode.View;

        /// <summary>
        /// Rebuilt from IssueViewModel on every ApplyToPanels in Edit mode and set to null in any
        /// other mode.
        /// </summary>
        public EditModeIssueViewModel EditModeIssueViewModel { get; private set; }

        public bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }

        public void AddPanel(IssueDetailsBaseViewModel panel)
        {
            _panels.Add(panel);
        }

        /// <summary>
        /// Shows the issue in view mode, with the models it is about read from the server.
        /// </summary>
        public async Task ShowIssue(IssueViewModel issueViewModel, bool isNavigatingBetweenIssues, CancellationToken cancellationToken)
        {
            IssueViewModel = issueViewModel;
            // IsLoading is reset in the finally block, so it drops back to false even when loading
            // subjects or a panel refresh throws.
            IsLoading = true;
            try
            {
                await LoadSubjects(cancellationToken);
                // The two navigation flags are passed as opposites. For example, the navigation
                // view model passes false, so the panels get IsNavigatingToIssue true and
                // IsNavigatingBetweenIssues false.
                await ApplyToPanels(IssueDisplayMode.View, false, !isNavigatingBetweenIssues, isNavigatingBetweenIssues, cancellationToken);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// With updateIssueDetails the issue is first read again from the server, so the panels
        /// show what was saved.
        /// </summary>
        public async Task SwitchToDisplayMode(IssueDisplayMode issueDisplayMode, bool updateIssueDetails)
        {
            IsLoading = true;
            try
            {
                if (updateIssueDetails)
                {
                    // Every call in this method uses CancellationToken.None, so a mode switch
                    // cannot be cancelled once it has started.
                    var issueDto = await _bimApiService.GetIssue(_appSettings.SelectedProjectId, IssueViewModel.IssueId, true, CancellationToken.None);
                    // The mapper is given the existing IssueViewModel, which stays the instance
                    // that the panels receive below.
                    IssuesViewModelMapper.InitIssueViewModel(IssueViewModel, issueDto, _permissionService, _commonProjectDataService, _viewer, _errorHandingService);
                    // Subjects are loaded after the mapping, so the SubjectModelsIds set here is
                    // the last write to that property on this path.
                    await LoadSubjects(CancellationToken.None);
                }

                // updateIssueDetails is passed through so the panels can tell a re-read from a
                // plain mode change. Both navigation flags are false because the issue itself did
                // not change.
                await ApplyToPanels(issueDisplayMode, updateIssueDetails, false, false, CancellationToken.None);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task LoadSubjects(CancellationToken cancellationToken)
        {
            var subjects = await _bimApiService.GetSubjects(_appSettings.SelectedProjectId, IssueViewModel.IssueId, cancellationToken);
            // Replaces the list with one modelStackId per subject, in the order the server
            // returned them, keeping any duplicates.
            IssueViewModel.SubjectModelsIds = subjects.Select(i => i.modelStackId).ToList();
        }

        private async Task ApplyToPanels(IssueDisplayMode displayMode, bool updateIssueDetails, bool isNavigatingToIssue,
            bool isNavigatingBetweenIssues, CancellationToken cancellationToken)
        {
            DisplayMode = displayMode;
            // The edit copy gets its own IssueSets collection, so adding or removing sets while
            // editing leaves IssueViewModel.IssueSets untouched until the issue is re-read.
            EditModeIssueViewModel = displayMode == IssueDisplayMode.Edit
                ? new EditModeIssueViewModel(IssueViewModel, this, _bimApiService, _logger, _analytics, _appSettings)
                {
                    IssueSets = new ObservableCollection<IssueSetViewModel>(IssueViewModel.IssueSets),
                    AllowIssueUpdate = true
                }
                : null;

            var parameters = new IssueDetailsParameters
            {
                DisplayMode = displayMode,
                RegionManager = RegionManager,
                IssueViewModel = IssueViewModel,
                DetailsDisplayModeController = this,
                EditModeIssueViewModel = EditModeIssueViewModel,
                UpdateIssueDetails = updateIssueDetails,
                IsNavigatingToIssue = isNavigatingToIssue,
                IsNavigatingBetweenIssues = isNavigatingBetweenIssues
            };

            // Every panel receives the new parameters before any panel refreshes, so a panel's
            // refresh can rely on its siblings already holding the same mode and issue.
            foreach (var panel in _panels)
            {
                panel.SetParameters(parameters);
            }

            // Refreshes run one after another and are awaited; if one throws, the later panels are
            // not refreshed.
            foreach (var panel in _panels)
            {
                await panel.Refresh(cancellationToken);
            }
        }
    }
}
