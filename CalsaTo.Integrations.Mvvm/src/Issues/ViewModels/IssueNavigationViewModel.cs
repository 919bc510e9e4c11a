/*
 * Shows the issues list's current item in the details, models and comments panels. The LoadData
 * override reads the current item and returns early when there is none. On the first call that has
 * an item, it builds the panels into the IssueDetails region and registers them with the shared
 * display-mode controller. It then has the controller show the issue in view mode.
 * EditIssueCommand asks the same controller to switch those panels to edit mode.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.Base;
using CalsaTo.Integrations.Mvvm.Prism.Extensions;
using CalsaTo.Integrations.Mvvm.Services;
using CalsaTo.Integrations.Mvvm.ViewModels;
using CalsaTo.Integrations.Mvvm.Views;
using Prism.Commands;
using Prism.Events;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels
{
    /// <summary>
    /// The issue pane the issues list navigates to ("IssueNavigationView"): the current issue of
    /// the list in the details, models and comments tabs, first in view mode. The tabs are added to
    /// the "IssueDetails" region on the first visit and kept for later ones.
    /// </summary>
    public class IssueNavigationViewModel : NavigationAwareRefreshableViewModel
    {
        /// <summary>
        /// The panels are added to the region and to the controller in this order, which also sets
        /// the controller's refresh order.
        /// </summary>
        private static readonly string[] PanelViewNames =
        {
            IssueViewNames.IssueDetailsView,
            IssueViewNames.IssueModelsView,
            IssueViewNames.IssueCommentsView
        };

        private readonly IIssuesSourceProvider _issuesSourceProvider;
        private readonly IssueDetailsDisplayModeController _displayModeController;
        private IssueViewModel _issueViewModel;
        /// <summary>
        /// Set only after all the panels are added, so later visits reuse them and only change the
        /// issue they show.
        /// </summary>
        private bool _panelsAdded;

        public IssueNavigationViewModel(
            IDataRefreshingService dataRefreshingService,
            IEventAggregator eventAggregator,
            IApplicationLoggingService logger,
            IIssuesSourceProvider issuesSourceProvider,
            IssueDetailsDisplayModeController displayModeController)
            : base(dataRefreshingService, eventAggregator, logger, true)
        {
            _issuesSourceProvider = issuesSourceProvider ?? throw new ArgumentNullException(nameof(issuesSourceProvider));
            _displayModeController = displayModeController ?? throw new ArgumentNullException(nameof(displayModeController));
        }

        public IssueViewModel IssueViewModel
        {
            get => _issueViewModel;
            private set => SetProperty(ref _issueViewModel, value);
        }

        /// <summary>
        /// ObservesProperty re-checks CanExecute whenever IssueViewModel changes, so the command
        /// stays disabled until the first issue is loaded.
        /// </summary>
        public DelegateCommand EditIssueCommand =>
            new DelegateCommand(EditIssue, () => IssueViewModel != null).ObservesProperty(() => IssueViewModel);

        protected override async Task LoadData(CancellationToken cancellationToken)
        {
            // The list navigates here when its current issue changes; without one there is
            // nothing to show.
            if (_issuesSourceProvider.IssuesView.CurrentItem is not IssueViewModel issueViewModel)
            {
                return;
            }

            if (!_panelsAdded)
            {
                // These parameters carry the first issue only; every later issue reaches the
                // panels through ShowIssue.
                AddPanels(issueViewModel);
            }

            // Set before the await, so the edit command is enabled while the issue is still
            // loading.
            IssueViewModel = issueViewModel;
            // Passing false here means the panels receive IsNavigatingToIssue true.
            await _displayModeController.ShowIssue(issueViewModel, false, cancellationToken);
        }

        private void AddPanels(IssueViewModel issueViewModel)
        {
            (NavigationService.Region.GetView(IssueViewNames.IssueNavigationView) as IRegionHostView)?.AddRegions(RegionManager);
            // The controller takes the same RegionManager, so its later ApplyToPanels calls hand
            // the panels this manager.
            _displayModeController.RegionManager = RegionManager;

            var parameters = new IssueDetailsParameters
            {
                DisplayMode = IssueDisplayMode.View,
                RegionManager = RegionManager,
                IssueViewModel = issueViewModel,
                DetailsDisplayModeController = _displayModeController
            };

            foreach (var viewName in PanelViewNames)
            {
                var panel = RegionManager.AddToRegionWithParameters<IssueDetailsBaseViewModel, IssueDetailsParameters>(
                    IssuesRegionNames.IssueDetails, viewName, parameters);
                (RegionManager.Regions[IssuesRegionNames.IssueDetails].GetView(viewName) as IRegionHostView)?.AddRegions(RegionManager);
                _displayModeController.AddPanel(panel);
            }

            _panelsAdded = true;
        }

        /// <summary>
        /// Async void because it is a command handler; a failed switch is logged.
        /// </summary>
        private async void EditIssue()
        {
            try
            {
                // false means the issue is not re-read, so the edit copy is built from the issue
                // already loaded.
                await _displayModeController.SwitchToDisplayMode(IssueDisplayMode.Edit, false);
            }
            catch (Exception e)
            {
                // Exceptions have to be caught here, because an async void method would otherwise
                // rethrow them on the synchronization context.
                Logger.LogError(e);
            }
        }
    }
}
