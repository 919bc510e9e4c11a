/*
 * Drives the picker for adding issue sets. A refresh asks the service for the selected project's
 * issue sets, keeps those the user may add issues to, wraps each as a view model and lists only
 * those not already in SelectedItems. SearchFilter adapts the view's object-typed filter to a name
 * search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.ViewModels;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector
{
    public class IssueSetSelectorViewModel : RefreshableViewModel
    {
        private ObservableCollection<IssueSetViewModel> _selectedItems;
        private ObservableCollection<IssueSetViewModel> _items;

        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;

        public IssueSetSelectorViewModel(IBimApiService bimApiService, IApplicationLoggingService logger, IAppSettings appSettings) : base(logger)
        {
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));

            // A direct cast, so a non-IssueSetViewModel item throws InvalidCastException instead
            // of being filtered out. A null item casts to null and is rejected by OnSearchFilter.
            SearchFilter = (item, searchPhrase) => OnSearchFilter((IssueSetViewModel) item, searchPhrase);
        }

        public ObservableCollection<IssueSetViewModel> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        public ObservableCollection<IssueSetViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            var items = await GetItems(cancellationToken);
            // SelectedItems must be assigned before a refresh, because each fetched set is checked
            // against it with Contains. Sets already chosen therefore do not appear in Items.
            Items = new ObservableCollection<IssueSetViewModel>(items.Where(x => !SelectedItems.Contains(x)));
        }

        protected async Task<List<IssueSetViewModel>> GetItems(CancellationToken cancellationToken)
        {
            // Empty when the service returns no sets whose permission allows adding issues.
            return (await _bimApiService.GetIssueSets(_appSettings.SelectedProjectId, cancellationToken))
                .Where(i => i.Permission.canAddIssues)
                .Select(i => new IssueSetViewModel(i.Id, i.Name) {CanBeDeselected = i.Permission.canAddIssues})
                .ToList();
        }

        public Func<object, string, bool> SearchFilter { get; }

        private bool OnSearchFilter(IssueSetViewModel item, string searchPhrase)
        {
            if (searchPhrase == null)
            {
                return true;
            }

            var ci = CultureInfo.InvariantCulture.CompareInfo;
            var options = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
            // Matches a case- and accent-insensitive substring of the name. A null item or name is
            // excluded, while a null phrase, checked first, keeps every item.
            return item?.Name != null && (ci.IndexOf(item.Name, searchPhrase, options) >= 0);
        }
    }
}
