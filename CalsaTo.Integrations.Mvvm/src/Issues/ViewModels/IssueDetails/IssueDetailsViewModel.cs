/*
 * Drives the details tab of one issue. Each refresh rebuilds the "IssueDetailsContent" region with
 * read-only or editable views, chosen from the display mode and the issue's edit rights. View mode
 * then applies the first viewpoint when arriving at an issue and fills the event log; edit mode
 * reloads the set and assignee selectors instead. Those two selectors write their choices back
 * into EditModeIssueViewModel only while in edit mode. The event log is fetched from the BIM API
 * only while its section is expanded, either during a refresh or at the moment the user expands
 * it.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Behaviors;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.Base;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector;
using CalsaTo.Integrations.Mvvm.Properties;
using CalsaTo.Integrations.Mvvm.Services;
using CalsaTo.Integrations.Mvvm.Viewpoints.ViewModels;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails
{
    public class IssueDetailsViewModel : IssueDetailsBaseViewModel, ISupportScrollController
    {
        private readonly IViewerService _viewerService;
        private readonly Analytics _analytics;
        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;
        private readonly IEventLogTextBuilder _eventLogTextBuilder;

        private bool _isEventLogsExpanded;
        /// <summary>
        /// Starts as an empty collection, so bindings see no null before the first load; it is
        /// later replaced whole rather than filled.
        /// </summary>
        private ObservableCollection<EventLogItemViewModel> _eventLogItems = new ObservableCollection<EventLogItemViewModel>();
        private bool _isClashMetadataExpanded;
        private bool _isBimClashMetadataExpanded;

        #region Constructors

        public IssueDetailsViewModel(IViewerService viewerService,
                                     Analytics analytics,
                                     IApplicationLoggingService logger,
                                     IssueSetSelectorViewModel issueSetSelectorViewModel,
                                     IssueAssigneeSelectorViewModel issueAssigneeSelectorViewModel,
                                     IBimApiService bimApiService,
                                     IAppSettings appSettings,
                                     IEventLogTextBuilder eventLogTextBuilder)
            : base(logger, Resources.IssueDetailsTabText)
        {
            _viewerService = viewerService ?? throw new ArgumentNullException(nameof(viewerService));
            _analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            _eventLogTextBuilder = eventLogTextBuilder ?? throw new ArgumentNullException(nameof(eventLogTextBuilder));

            IssueSetSelectorViewModel = issueSetSelectorViewModel ?? throw new ArgumentNullException(nameof(issueSetSelectorViewModel));
            IssueAssigneeSelectorViewModel = issueAssigneeSelectorViewModel ?? throw new ArgumentNullException(nameof(issueAssigneeSelectorViewModel));
            // Edits in the set selector reach the issue being edited only in edit mode with an
            // edit model present; in view mode the selection is left unwritten.
            IssueSetSelectorViewModel.PropertyChanged +=
                (sender, args) =>
                {
                    if (DisplayMode != IssueDisplayMode.Edit || EditModeIssueViewModel == null) return;
                    if (args.PropertyName == nameof(IssueSetSelectorViewModel.SelectedItems))
                    {
                        EditModeIssueViewModel.IssueSets = IssueSetSelectorViewModel.SelectedItems;
                    }
                };

            // Mirrors the set handler: only a change of AssigneeId, in edit mode with an edit
            // model, is copied into the issue being edited.
            IssueAssigneeSelectorViewModel.PropertyChanged +=
                (sender, args) =>
                {
                    if (DisplayMode != IssueDisplayMode.Edit || EditModeIssueViewModel == null) return;
                    if (args.PropertyName == nameof(IssueAssigneeSelectorViewModel.AssigneeId))
                    {
                        EditModeIssueViewModel.AssigneeId = IssueAssigneeSelectorViewModel.AssigneeId;
                    }
                };
        }

        #endregion

        #region Properties

        public IssueSetSelectorViewModel IssueSetSelectorViewModel { get; }
        public IssueAssigneeSelectorViewModel IssueAssigneeSelectorViewModel { get; }
        public IScrollController ScrollController { get; set; }

        public bool IsEventLogsExpanded
        {
            get => _isEventLogsExpanded;
            set
            {
                // SetProperty returns true only when the value really changes, so analytics and
                // the log fetch run once per change from collapsed to expanded; collapsing, or
                // setting true again, does neither.
                if (SetProperty(ref _isEventLogsExpanded, value) && value)
                {
                    _analytics.RaiseViewIssuesPanelClickedEventLog();
                    ShowEventLogs();
                }
            }
        }

        /// <summary>
        /// The issue's history, read when the event log is shown.
        /// </summary>
        public ObservableCollection<EventLogItemViewModel> EventLogItems
        {
            get => _eventLogItems;
            private set => SetProperty(ref _eventLogItems, value);
        }

        public bool IsClashMetadataExpanded
        {
            get => _isClashMetadataExpanded;
            set
            {
                if (SetProperty(ref _isClashMetadataExpanded, value) && value)
                {
                    _analytics.RaiseViewIssuesPanelClickedClashData();
                }
            }
        }

        public bool IsBimClashMetadataExpanded
        {
            get => _isBimClashMetadataExpanded;
            set => SetProperty(ref _isBimClashMetadataExpanded, value);
        }

        #endregion

        #region Command Properties

        /// <summary>
        /// Each read of these properties builds a new command, so a binding keeps the instance it
        /// read.
        /// </summary>
        public DelegateCommand<ItemClickedRoutedEventArgs> ViewpointClickedCommand => new(ViewpointClicked);
        public DelegateCommand FlipViewButtonClickedCommand => new(FlipViewButtonClicked);
        public DelegateCommand CancelEditModeCommand => new(CancelEditMode);
        /// <summary>
        /// Prism re-evaluates CanExecute whenever IsLoading, EditModeIssueViewModel or its
        /// AllowIssueUpdate raises a change.
        /// </summary>
        public DelegateCommand UpdateIssueCommand =>
            new DelegateCommand(UpdateIssue, CanExecuteUpdateIssueCommand)
                .ObservesProperty(() => IsLoading)
                .ObservesProperty(() => EditModeIssueViewModel)
                .ObservesProperty(() => EditModeIssueViewModel.AllowIssueUpdate);

        /// <summary>
        /// For example, while IsLoading is true, or with no edit model, saving is disabled whatever
        /// AllowIssueUpdate says.
        /// </summary>
        private bool CanExecuteUpdateIssueCommand() => !IsLoading && EditModeIssueViewModel != null && EditModeIssueViewModel.AllowIssueUpdate;
        #endregion

        protected override async Task OnRefreshData(CancellationToken cancellationToken)
        {
            // Runs first, so a token already cancelled throws before any view or data is touched.
            GenerateContent(cancellationToken);

            if (DisplayMode == IssueDisplayMode.View)
            {
                if (IsNavigatingBetweenIssues || IsNavigatingToIssue)
                {
                    // FirstOrDefault yields null when the issue has no viewpoints, and
                    // ApplyViewpoint then does nothing; plain refreshes leave the viewer's current
                    // view alone.
                    ApplyViewpoint(IssueViewModel.ViewpointViewModels.FirstOrDefault());
                }

                // The log is read while it is shown; expanding it later reads it then.
                EventLogItems = IsEventLogsExpanded
                    ? await LoadEventLogs(cancellationToken)
                    : new ObservableCollection<EventLogItemViewModel>();
            }
            else if (DisplayMode == IssueDisplayMode.Edit)
            {
                // The selectors reload one after the other, and a cancelled token stops the
                // assignee reload from starting.
                await IssueSetSelectorViewModel.Refresh(cancellationToken);
                await IssueAssigneeSelectorViewModel.Refresh(cancellationToken);
            }
        }

        #region View Methods
        /// <summary>
        /// Async void because expanding the log starts it; a failure is logged.
        /// </summary>
        private async void ShowEventLogs()
        {
            try
            {
                // CancellationToken.None ties this fetch to no refresh, so cancelling a refresh
                // does not stop it.
                EventLogItems = await LoadEventLogs(CancellationToken.None);
            }
            catch (Exception ex)
            {
                // An exception leaving an async void method goes to the synchronization context
                // rather than to a caller, so it is caught and logged here.
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Set changes and description changes have their own kinds of item; every other activity
        /// gets the detailed one.
        /// </summary>
        private async Task<ObservableCollection<EventLogItemViewModel>> LoadEventLogs(CancellationToken cancellationToken)
        {
            // Needs IssueViewModel set; activities come from the currently selected project and
            // keep the order the service returns.
            var activities = await _bimApiService.GetActivities(_appSettings.SelectedProjectId, IssueViewModel.IssueId, cancellationToken);
            // The cast on the default arm gives the switch expression the common type
            // EventLogItemViewModel, so the three builder results can share one collection.
            return new ObservableCollection<EventLogItemViewModel>(activities.Select(activity => activity.Type switch
            {
                ActivityType.IssueSetChanged => _eventLogTextBuilder.CreateIssueSetChangedDetailedEventLogItemViewModel(activity),
                ActivityType.IssueDescriptionChanged => _eventLogTextBuilder.CreateChangedEventLogItemViewModel(activity),
                _ => (EventLogItemViewModel)_eventLogTextBuilder.CreateBaseDetailedEventLogItemViewModel(activity)
            }));
        }

        private void ViewpointClicked(ItemClickedRoutedEventArgs args)
        {
            // A null argument, or a clicked item that is not a viewpoint, is ignored without
            // raising analytics.
            if (args?.DataContext is not ViewpointViewModel viewpointViewModel) return;
            _analytics.RaiseViewIssuesPanelClickedThumbnail();
            ApplyViewpoint(viewpointViewModel);
        }

        private void FlipViewButtonClicked()
        {
            _analytics.RaiseViewIssuesPanelClickedFlipView();
        }

        private void ApplyViewpoint(ViewpointViewModel viewpointViewModel)
        {
            // Viewpoints without a BimViewpoint are skipped silently, as is a null viewpoint.
            if (viewpointViewModel?.BimViewpoint != null)
            {
                _viewerService.ApplyViewpoint(viewpointViewModel.BimViewpoint);
            }
        }
        #endregion

        private void GenerateContent(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (DisplayMode == IssueDisplayMode.Edit)
            {
                // The selector gets a new collection copied from the issue's sets, so editing it
                // leaves IssueViewModel.IssueSets unchanged.
                IssueSetSelectorViewModel.SelectedItems = new(IssueViewModel.IssueSets);
                // Subscribed on the fresh collection on each edit-mode refresh; every add or
                // remove then sends one analytics message.
                IssueSetSelectorViewModel.SelectedItems.CollectionChanged += (sender, args) => _analytics.EditIssuesPanelChangedSetMessage(Areas.Messages);
                IssueAssigneeSelectorViewModel.AssigneeId = IssueViewModel.AssigneeId;
            }

            string regionName = "IssueDetailsContent";
            List<string> requiredContentViews = GetContentViews(DisplayMode, IssueViewModel);
            // Clearing first makes the region hold exactly the listed views in list order; the
            // region must already be registered under this name.
            RegionManager.Regions[regionName].RemoveAll();

            foreach (string contentView in requiredContentViews) //Adding new views
            {
                RegionManager.AddToRegion(regionName, contentView);
            }
        }

        /// <summary>
        /// Example: Edit with CanEditCommonIssueData true, CanEditIssueStatus false and
        /// CanEditAssignee true gives UpdateIssueTitleView, IssueViewpointsView,
        /// UpdateIssueTypeView, IssueStatusView, the four Update description, priority, due date
        /// and set views, then UpdateIssueAssigneeView.
        /// </summary>
        private static List<string> GetContentViews(IssueDisplayMode displayMode, IssueViewModel issueViewModel)
        {
            var requiredContentViews = new List<string>();
            switch (displayMode)
            {
                case IssueDisplayMode.Edit:
                    // The common-data right covers title and type here and also description,
                    // priority, due date and sets further down; viewpoints use the same view
                    // either way.
                    if (issueViewModel.CanEditCommonIssueData)
                    {
                        requiredContentViews.Add("UpdateIssueTitleView");
                        requiredContentViews.Add("IssueViewpointsView");
                        requiredContentViews.Add("UpdateIssueTypeView");
                    }
                    else
                    {
                        requiredContentViews.Add("IssueTitleView");
                        requiredContentViews.Add("IssueViewpointsView");
                        requiredContentViews.Add("IssueTypeView");
                    }

                    // Status has its own right, apart from the common data.
                    if (issueViewModel.CanEditIssueStatus)
                    {
                        requiredContentViews.Add("UpdateIssueStatusView");
                    }
                    else
                    {
                        requiredContentViews.Add("IssueStatusView");
                    }

                    if (issueViewModel.CanEditCommonIssueData)
                    {
                        requiredContentViews.Add("UpdateIssueDescriptionView");
                        requiredContentViews.Add("UpdateIssuePriorityView");
                        requiredContentViews.Add("UpdateIssueDueDateView");
                        requiredContentViews.Add("UpdateIssueSetView");
                    }
                    else
                    {
                        requiredContentViews.Add("IssueDescriptionView");
                        requiredContentViews.Add("IssuePriorityView");
                        requiredContentViews.Add("IssueDueDateView");
                        requiredContentViews.Add("IssueSetView");
                    }

                    if (issueViewModel.CanEditAssignee)
                    {
                        requiredContentViews.Add("UpdateIssueAssigneeView");
                    }
                    else
                    {
                        requiredContentViews.Add("IssueAssigneeView");
                    }
                    break;
                case IssueDisplayMode.View:
                    requiredContentViews.Add("IssueTitleView");
                    requiredContentViews.Add("IssueViewpointsView");
                    requiredContentViews.Add("IssueTypeView");
                    requiredContentViews.Add("IssueStatusView");
                    requiredContentViews.Add("IssueDescriptionView");
                    requiredContentViews.Add("IssuePriorityView");
                    requiredContentViews.Add("IssueDueDateView");
                    requiredContentViews.Add("IssueSetView");
                    requiredContentViews.Add("IssueAssigneeView");
                    // BIM clash metadata takes precedence, so at most one clash view is added;
                    // plain clash data needs a non-null, non-empty list.
                    if (issueViewModel.BimClashMetadataViewModel != null)
                    {
                        requiredContentViews.Add("IssueBimClashMetadataView");
                    }
                    else if (issueViewModel.ClashMetadataItems != null && issueViewModel.ClashMetadataItems.Count > 0)
                    {
                        requiredContentViews.Add("IssueClashMetadataView");
                    }
                    // The event log comes last and only in view mode; edit mode lists no log.
                    requiredContentViews.Add("IssueEventLogView");
                    break;
                default:
                    // Any other mode throws, which passes out of GenerateContent and the refresh.
                    throw new NotSupportedException($"Display mode {displayMode} not supported at this navigation flow.");
            }

            return requiredContentViews;
        }

        #region Edit Mode Methods
        public async void CancelEditMode()
        {
            // Without an edit model, cancelling does nothing.
            if (EditModeIssueViewModel == null) return;
            await EditModeIssueViewModel.CancelEditMode();
        }

        public async void UpdateIssue()
        {
            // With validation errors the issue is not sent; scrolling to the top brings the form's
            // first fields into view.
            if (EditModeIssueViewModel == null || EditModeIssueViewModel.HasErrors)
            {
                ScrollController?.ScrollToTop();
                return;
            }

            await EditModeIssueViewModel.UpdateIssue();
        }
        #endregion
    }
}
