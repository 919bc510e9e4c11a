/*
 * Gathers five list filter view models and two flags into one panel and exchanges state with the
 * shared IIssuesListFilterService. On each load, LoadData reads the service's current model only
 * to reset the panel when it is null and to restore the two flags; list choices are left to each
 * child's Refresh, awaited one after another. ApplyFilters builds a new filter model from the
 * selections and publishes it through the service, whose FilterChanged event announces it.
 * ClearFilters resets this panel only and publishes nothing.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Issues.Filters;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector;
using CalsaTo.Integrations.Mvvm.Services;
using CalsaTo.Integrations.Mvvm.ViewModels;
using Prism.Commands;
using Prism.Events;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters
{
    /// <summary>
    /// The filters panel of the issues list ("IssueFiltersView"). Opening it reloads the choices of
    /// the five filters; applying turns the chosen items into the list's filter model, keeping its
    /// search text, and goes back to the list.
    /// </summary>
    public class IssueFiltersViewModel : NavigationAwareRefreshableViewModel
    {
        private readonly IIssuesListFilterService _issuesListFilterService;
        private bool _ownedByMe;
        private bool _overdueOnly;

        public IssueFiltersViewModel(
            IDataRefreshingService dataRefreshingService,
            IEventAggregator eventAggregator,
            IApplicationLoggingService logger,
            IIssuesListFilterService issuesListFilterService,
            AssigneeFilterViewModel assigneeFilterViewModel,
            IssueStatusFilterViewModel issueStatusFilterViewModel,
            IssuePriorityFilterViewModel issuePriorityFilterViewModel,
            IssueTypeFilterViewModel issueTypeFilterViewModel,
            IssueSetFilterViewModel issueSetFilterViewModel)
            : base(dataRefreshingService, eventAggregator, logger, true)
        {
            _issuesListFilterService = issuesListFilterService;
            AssigneeFilterViewModel = assigneeFilterViewModel;
            IssueStatusFilterViewModel = issueStatusFilterViewModel;
            IssuePriorityFilterViewModel = issuePriorityFilterViewModel;
            IssueTypeFilterViewModel = issueTypeFilterViewModel;
            IssueSetFilterViewModel = issueSetFilterViewModel;
        }

        public AssigneeFilterViewModel AssigneeFilterViewModel { get; }
        public IssueStatusFilterViewModel IssueStatusFilterViewModel { get; }
        public IssuePriorityFilterViewModel IssuePriorityFilterViewModel { get; }
        public IssueTypeFilterViewModel IssueTypeFilterViewModel { get; }
        public IssueSetFilterViewModel IssueSetFilterViewModel { get; }

        public bool OwnedByMe
        {
            get => _ownedByMe;
            set => SetProperty(ref _ownedByMe, value);
        }

        public bool OverdueOnly
        {
            get => _overdueOnly;
            set => SetProperty(ref _overdueOnly, value);
        }

        /// <summary>
        /// A new command is built on each read of this property; its CanExecute follows IsLoading,
        /// so filters cannot be applied while the choices are still loading.
        /// </summary>
        public DelegateCommand ApplyFiltersCommand =>
            new DelegateCommand(ApplyFilters, () => !IsLoading).ObservesProperty(() => IsLoading);

        /// <summary>
        /// Clears only the panel's selections; the list keeps its current filter until Apply is
        /// used.
        /// </summary>
        public DelegateCommand ClearFiltersCommand => new DelegateCommand(ClearFilters);

        /// <summary>
        /// Filters cleared elsewhere (logout, another project) clear the choices here too.
        /// </summary>
        protected override async Task LoadData(CancellationToken cancellationToken)
        {
            // Only the null case resets the selections; a non-null model does not push its lists
            // into the children here.
            var filterModel = _issuesListFilterService.FilterModel;
            if (filterModel == null)
            {
                ClearFilters();
            }

            // Both flags come from the service's model, or false when filters were cleared.
            OwnedByMe = filterModel?.OwnedByMe ?? false;
            OverdueOnly = filterModel?.OverdueOnly ?? false;

            // The children refresh one after another with the same token, so an exception from one
            // stops those after it.
            await AssigneeFilterViewModel.Refresh(cancellationToken);
            await IssueStatusFilterViewModel.Refresh(cancellationToken);
            await IssuePriorityFilterViewModel.Refresh(cancellationToken);
            await IssueTypeFilterViewModel.Refresh(cancellationToken);
            await IssueSetFilterViewModel.Refresh(cancellationToken);
        }

        private void ApplyFilters()
        {
            // Empty selections become empty lists, not null. Enum choices are sent by their member
            // names through ToString. The search text is carried over from the current model so
            // applying keeps what was typed in the list; with cleared filters it is null.
            _issuesListFilterService.SetFilterModelAndNotifyUpdate(new IssuesFilterModel
            {
                AssigneeUserIds = AssigneeFilterViewModel.SelectedItems.Select(i => i.Item.UserId).ToList(),
                OwnedByMe = OwnedByMe,
                Priorities = IssuePriorityFilterViewModel.SelectedItems.Select(i => i.IssuePriority.ToString()).ToList(),
                Statuses = IssueStatusFilterViewModel.SelectedItems.Select(i => i.IssueStatus.ToString()).ToList(),
                Types = IssueTypeFilterViewModel.SelectedItems.Select(i => i.IssueType.ToString()).ToList(),
                // "Not in a set" has no id and is sent as a null entry.
                IssueSetIds = IssueSetFilterViewModel.SelectedItems.Select(i => i.Id?.ToString()).ToList(),
                OverdueOnly = OverdueOnly,
                SearchQuery = _issuesListFilterService.FilterModel?.SearchQuery
            });

            // Navigates back only after the new model has been published.
            NavigateBackCommand.Execute();
        }

        /// <summary>
        /// Resets the panel without touching the service; used by the Clear command and by LoadData
        /// when the filters were cleared elsewhere.
        /// </summary>
        private void ClearFilters()
        {
            AssigneeFilterViewModel.ClearSelectedItems();
            IssueStatusFilterViewModel.ClearSelectedItems();
            IssuePriorityFilterViewModel.ClearSelectedItems();
            IssueTypeFilterViewModel.ClearSelectedItems();
            IssueSetFilterViewModel.ClearSelectedItems();
            OwnedByMe = false;
            OverdueOnly = false;
        }
    }
}
