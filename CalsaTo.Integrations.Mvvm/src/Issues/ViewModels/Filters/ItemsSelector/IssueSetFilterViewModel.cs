/*
 * Lists the selected project's issue sets from the API, mapped with IssuesFiltersMapper and headed
 * by a "not in set" entry. Search matches the set name without regard to case or accents. Two
 * private subclasses serve as the special entries: "not in set" and "all". Each has a null id, a
 * resource label and a CompareTo that returns a fixed negative number. After a refresh the "all"
 * entry is added to Items once anything is selected, and GetAllItem hands back that same instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Mvvm.Issues.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector.Base;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector
{
    public class IssueSetFilterViewModel : ItemsSelectorFilterViewModel<IssueSetModel>, ISearchable
    {
        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Created once so Contains checks in RefreshData match the same object.
        /// </summary>
        private readonly IssueSetModel _allTypes;

        public IssueSetFilterViewModel(IBimApiService bimApiService, Analytics analytics,
            IApplicationLoggingService logger, IAppSettings appSettings)
            : base(FilterType.Set, analytics, logger)
        {
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));

            // Get-only, so every load prepends this same instance.
            NotInSetItem = CreateNotInSetItem();

            _allTypes = AllSetModel.Create();

            // Each item is cast to IssueSetModel, so an item of another type makes the lambda
            // throw InvalidCastException.
            SearchFilter = (item, searchPhrase) => OnSearchFilter((IssueSetModel)item, searchPhrase);
        }

        public IssueSetModel NotInSetItem { get; }

        public Func<object, string, bool> SearchFilter { get; }

        /// <summary>
        /// The sets are fetched for the selected project and mapped lazily. Prepend puts "not in
        /// set" first, before the sets in API order.
        /// </summary>
        protected override async Task<IEnumerable<IssueSetModel>> GetItems(CancellationToken cancellationToken)
        {
            var itemsQuery = (await _bimApiService.GetIssueSets(_appSettings.SelectedProjectId, cancellationToken))
                .Select(IssuesFiltersMapper.GetIssueSetModel);

            var result = itemsQuery.Prepend(NotInSetItem);

            return result;
        }

        /// <summary>
        /// Searches issue set by name
        /// </summary>
        private bool OnSearchFilter(IssueSetModel item, string searchPhrase)
        {
            // A null phrase lets every item through.
            if (searchPhrase == null)
                return true;

            var compareInfo = CultureInfo.InvariantCulture.CompareInfo;
            var compareOptions = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

            // A null item or name is excluded. For example, "cafe" matches a set named "Café Level
            // 2".
            return item?.Name != null && compareInfo.IndexOf(item.Name, searchPhrase, compareOptions) >= 0;
        }

        private IssueSetModel CreateNotInSetItem()
        {
            return NotIsSetModel.Create();
        }

        protected override IssueSetModel GetAllItem()
        {
            return _allTypes;
        }

        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            await base.RefreshData(cancellationToken);

            // Add 'All' entry if it isn't present and we have selected items
            if (SelectedItems.Count > 0 && !Items.Contains(_allTypes))
                Items.Add(_allTypes);
        }

        /// <summary>
        /// CompareTo always returns -1, so this entry reports itself as less than any set it is
        /// compared with.
        /// </summary>
        private class NotIsSetModel : IssueSetModel
        {
            public static IssueSetModel Create()
            {
                return new NotIsSetModel();
            }

            /// <summary>
            /// A null id and the "not in set" resource text.
            /// </summary>
            private NotIsSetModel()
                : base(null, Resources.IssueFiltersNotInSetText)
            {
            }

            public override int CompareTo(IssueSetModel other)
            {
                return -1;
            }
        }

        /// <summary>
        /// CompareTo always returns -2, so it too reports itself as less than any set. The id is
        /// null and the label is the "all" resource text.
        /// </summary>
        private class AllSetModel : IssueSetModel
        {
            public static AllSetModel Create()
            {
                return new AllSetModel();
            }

            private AllSetModel()
                : base(null, Resources.IssueFiltersSpecialItemText)
            {
            }

            public override int CompareTo(IssueSetModel other)
            {
                return -2;
            }
        }
    }
}
