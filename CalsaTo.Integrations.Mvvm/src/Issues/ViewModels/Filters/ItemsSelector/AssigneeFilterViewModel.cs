/*
 * Builds the assignee filter for the selected project. It lists only the project users whose ids
 * appear in the project's assigned-user ids, and groups them by whether they share the signed-in
 * user's organization. Special entries sit alongside them: "not assigned", "assigned to me" and an
 * "all" entry. GetItems must run before the selection handlers, because it sets CurrentUserItem
 * and rebuilds AssignedToMeItem, and OnItemSelected, ClearSelectedItems, GetFiltersCount and
 * RefreshData all depend on those two. The handlers keep the signed-in user from appearing both as
 * "assigned to me" and as their own entry, by moving the two entries between Items and
 * SelectedItems.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Controls.ItemSelectors;
using CalsaTo.Integrations.Mvvm.Issues.Data;
using CalsaTo.Integrations.Mvvm.Issues.Filters;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector.Base;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters.ItemsSelector
{
    public class AssigneeFilterViewModel : ItemsSelectorFilterViewModel<GroupEntry<UserInfoModel>>, ISearchable
    {
        /// <summary>
        /// Services used by GetAssignedUsersOnProject and UserDetails. The constructor rejects null
        /// for each one, so later calls can use them without checks.
        /// </summary>
        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;
        private readonly ICommonProjectDataService _commonProjectDataService;

        /// <summary>
        /// GetAllItem returns this entry, and RefreshData adds it to Items once anything is
        /// selected. It is built once, so Contains checks always compare against the same instance.
        /// </summary>
        private readonly GroupEntry<UserInfoModel> _allTypes;

        public AssigneeFilterViewModel(IBimApiService bimApiService, Analytics analytics,
            IApplicationLoggingService logger, IAppSettings appSettings,
            ICommonProjectDataService commonProjectDataService)
            : base(FilterType.Assignee, analytics, logger)
        {
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            _commonProjectDataService = commonProjectDataService ??
                                        throw new ArgumentNullException(nameof(commonProjectDataService));

            // NotAssignedItem is get-only and keeps this instance. AssignedToMeItem is settable
            // and is replaced on every GetItems call.
            NotAssignedItem = CreateNotAssignedEntry();
            // Reads UserDetails from the project data service at construction time. The user id is
            // nullable, matching the long? parameter.
            AssignedToMeItem = CreateAssignedToMeEntry(UserDetails.userId, UserDetails.organizationId);
            _allTypes = CreateAllAssignedEntry();

            // Each item is cast to GroupEntry<UserInfoModel>, so an item of any other type makes
            // the lambda throw InvalidCastException.
            SearchFilter = (item, searchPhrase) => OnSearchFilter((GroupEntry<UserInfoModel>)item, searchPhrase);
        }

        /// <summary>
        /// Reads through on every access, so it reflects whatever CurrentProjectUserDetails holds
        /// at that moment.
        /// </summary>
        public UserInfoSummaryDto UserDetails => _commonProjectDataService.CurrentProjectUserDetails.userDetails;

        public GroupEntry<UserInfoModel> NotAssignedItem { get; }

        public GroupEntry<UserInfoModel> AssignedToMeItem { get; set; }

        /// <summary>
        /// The signed-in user's own entry from the last GetItems call. It is null when that user is
        /// not among the project's assigned users.
        /// </summary>
        private GroupEntry<UserInfoModel> CurrentUserItem { get; set; }

        public Func<object, string, bool> SearchFilter { get; }

        /// <summary>
        /// With assigned users Me, A (my organization) and B (another organization), the result is
        /// AssignedToMeItem, NotAssignedItem, Me(0), A(0), B(1). Users keep the order the API
        /// returned them in, and group keys 0 and 1 mark my organization and other organizations.
        /// </summary>
        protected override async Task<IEnumerable<GroupEntry<UserInfoModel>>> GetItems(CancellationToken cancellationToken)
        {
            var itemsQuery = (await GetAssignedUsersOnProject(cancellationToken))
                .Select(userInfo => CreateUserInfoEntry(userInfo, UserDetails.organizationId))
                .ToList();

            // Matches on userId, and takes the first hit if ids repeat.
            CurrentUserItem = itemsQuery.FirstOrDefault(i => i.Item.UserId == UserDetails.userId);

            // Rebuilt on each load so its user and organization ids follow the current
            // UserDetails.
            AssignedToMeItem = CreateAssignedToMeEntry(UserDetails.userId, UserDetails.organizationId);

            var result = itemsQuery.Prepend(NotAssignedItem);

            // "Assigned to me" is offered only when the signed-in user is actually an assignee.
            if (CurrentUserItem != null)
                return result.Prepend(AssignedToMeItem);

            return result;
        }

        /// <summary>
        /// Returns the selection size when anything is selected. Otherwise it returns
        /// AllItemsCount, minus one when "assigned to me" and the user's own entry are both listed,
        /// since they stand for one person. For example, 6 becomes 5.
        /// </summary>
        protected override int GetFiltersCount()
        {
            var currentlySelectedElements = SelectedItems.Count;

            if (currentlySelectedElements > 0)
                return currentlySelectedElements;

            var allItemsCount = AllItemsCount;

            var assignedToMeItemIsPresent = SelectedItems.Contains(AssignedToMeItem) ||
                                            SelectedItems.Contains(CurrentUserItem) ||
                                            Items.Contains(AssignedToMeItem) && Items.Contains(CurrentUserItem);

            return assignedToMeItemIsPresent ? allItemsCount - 1 : allItemsCount;
        }

        /// <summary>
        /// A null phrase matches everything, and a null entry or item matches nothing. Matching is
        /// a case- and accent-insensitive substring test on first name, last name or organization
        /// name, so "jose" finds "José". Special entries expose their label as
        /// OrganizationDisplayName, so they can be found by their own text.
        /// </summary>
        private bool OnSearchFilter(GroupEntry<UserInfoModel> entry, string searchPhrase)
        {
            if (searchPhrase == null)
                return true;

            if (entry?.Item == null)
                return false;

            var compareInfo = CultureInfo.InvariantCulture.CompareInfo;
            var compareOptions = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

            return
                (entry.Item.FirstName != null && compareInfo.IndexOf(entry.Item.FirstName, searchPhrase, compareOptions) >= 0) ||
                (entry.Item.LastName != null && compareInfo.IndexOf(entry.Item.LastName, searchPhrase, compareOptions) >= 0) ||
                (entry.Item.OrganizationDisplayName != null && compareInfo.IndexOf(entry.Item.OrganizationDisplayName, searchPhrase, compareOptions) >= 0);
        }

        /// <summary>
        /// Makes two sequential API calls for the selected project and keeps project users whose
        /// userId is in the assigned list. The returned query is lazy and is enumerated by ToList
        /// in GetItems.
        /// </summary>
        private async Task<IEnumerable<UserInfo>> GetAssignedUsersOnProject(CancellationToken cancellationToken)
        {
            var filterOptions = await _bimApiService.GetFilterOptionsOnProject(_appSettings.SelectedProjectId, cancellationToken);
            var userIds = filterOptions.assignedUserIds.ToList();

            var projectUsers = await _bimApiService.GetUsersOnProject(_appSettings.SelectedProjectId, cancellationToken);

            return projectUsers.Where(x => userIds.Contains(x.userId));
        }

        /// <summary>
        /// Group key 0 with the "my organization" text when the user's OrganizationId equals the
        /// given id; otherwise key 1 with the "other organizations" text.
        /// </summary>
        private GroupEntry<UserInfoModel> CreateUserInfoEntry(UserInfo userInfo, long currentOrganizationId)
        {
            var userInfoModel = IssuesFiltersMapper.GetUserInfoModel(userInfo);
            var belongsToCurrentOrganization = userInfoModel.OrganizationId == currentOrganizationId;

            var groupText = belongsToCurrentOrganization
                ? Resources.IssueFiltersMyOrganizationGroupText
                : Resources.IssueFiltersOtherOrganizationsGroupText;

            return new GroupEntry<UserInfoModel>(belongsToCurrentOrganization ? 0 : 1, groupText, userInfoModel);
        }

        /// <summary>
        /// Group key -2 and organization id -1, with no user id.
        /// </summary>
        private static GroupEntry<UserInfoModel> CreateNotAssignedEntry()
        {
            return new GroupEntry<UserInfoModel>(-2, item: SpecialUserInfoModel.Create(Resources.IssueFiltersNotAssignedText, null, -1));
        }

        /// <summary>
        /// Group key -3 and organization id -2, with no user id.
        /// </summary>
        private static GroupEntry<UserInfoModel> CreateAllAssignedEntry()
        {
            return new GroupEntry<UserInfoModel>(-3, item: SpecialUserInfoModel.Create(Resources.IssueFiltersSpecialItemText, null, -2));
        }

        /// <summary>
        /// Group key -1, carrying the signed-in user's real user and organization ids.
        /// </summary>
        private static GroupEntry<UserInfoModel> CreateAssignedToMeEntry(long? userId, long organizationId)
        {
            return new GroupEntry<UserInfoModel>(-1, item: SpecialUserInfoModel.Create(Resources.IssueFiltersAssignedToMeText, userId, organizationId));
        }

        /// <summary>
        /// Shows a fixed label as both DisplayName and OrganizationDisplayName. Its first and last
        /// names are null, so search matches it only through the label.
        /// </summary>
        private class SpecialUserInfoModel : UserInfoModel
        {
            private readonly string _textValue;

            public static UserInfoModel Create(string textValue, long? userId, long organizationId)
            {
                return new SpecialUserInfoModel(textValue, userId, organizationId);
            }

            private SpecialUserInfoModel(string textValue, long? userId, long organizationId)
                : base(userId, null, null, null, organizationId, null)
            {
                _textValue = textValue;
            }

            public override string OrganizationDisplayName => _textValue;

            public override string DisplayName => _textValue;
        }

        protected override void OnItemSelected(object o)
        {
            // The base handler runs first, before the lists are adjusted here.
            base.OnItemSelected(o);

            if (o is not ItemSelectedRoutedEventArgs eventArgs)
                return;

            // Picking "assigned to me" removes it and the user's own entry from Items. Picking the
            // user's own entry swaps it for "assigned to me" in SelectedItems and removes both
            // from Items. Either path leaves one selected representation of the user.
            if (eventArgs.IsSelected)
            {
                // if item "selected" is currently signed in user
                if (Equals(eventArgs.Item, AssignedToMeItem))
                {
                    Items.Remove(AssignedToMeItem);
                    if (CurrentUserItem != null)
                        Items.Remove(CurrentUserItem);
                }

                if (Equals(eventArgs.Item, CurrentUserItem))
                {
                    // Checked first so "assigned to me" is not added to the selection twice.
                    if (!SelectedItems.Contains(AssignedToMeItem))
                        SelectedItems.Add(AssignedToMeItem);

                    SelectedItems.Remove(CurrentUserItem);
                    Items.Remove(AssignedToMeItem);
                    if (CurrentUserItem != null)
                        Items.Remove(CurrentUserItem);
                }
            }
            else
            {
                // We do not want to display 'AssignedToMeItem' as well as the entry for the current user itself in the list of values to choose from
                if (!Equals(eventArgs.Item, AssignedToMeItem))
                    return;

                // Deselecting "assigned to me" makes the user's own entry pickable again. The
                // Contains check prevents a duplicate.
                if (CurrentUserItem != null && !Items.Contains(CurrentUserItem))
                    Items.Add(CurrentUserItem);
            }
        }

        public override void ClearSelectedItems()
        {
            if (SelectedItems == null)
                return;

            // Both entries return to Items before clearing, so they can be picked again. The
            // user's entry is added only when it exists.
            if (SelectedItems.Contains(AssignedToMeItem))
            {
                // Remove 'AssignedToMeItem' from the selected items and put it in the items to select, because it is currently selected
                SelectedItems.Remove(AssignedToMeItem);
                Items.Add(AssignedToMeItem);

                // Put the details for the current user in the items that can be selected
                if (CurrentUserItem != null)
                    Items.Add(CurrentUserItem);
            }

            // Runs last, so the Contains check above still sees the old selection.
            base.ClearSelectedItems();
        }

        protected override GroupEntry<UserInfoModel> GetAllItem()
        {
            return _allTypes;
        }

        /// <summary>
        /// After the base refresh, the user's own entry is hidden again if "assigned to me" is
        /// selected, and the "all" entry is added when the selection is non-empty.
        /// </summary>
        protected override async Task RefreshData(CancellationToken cancellationToken)
        {
            await base.RefreshData(cancellationToken);

            if (SelectedItems == null)
                return;

            // If AssigneeToMe is selected, make sure we can't select CurrentUserItem
            if (SelectedItems.Contains(AssignedToMeItem) && Items.Contains(CurrentUserItem))
                Items.Remove(CurrentUserItem);

            // Add 'All' entry if it isn't present and we have selected items
            if (SelectedItems.Count > 0 && !Items.Contains(_allTypes))
                Items.Add(_allTypes);
        }
    }
}
