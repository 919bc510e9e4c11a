/*
 * Drives the assignee picker for an issue. It loads the selected project's users, keeps the
 * assignable ones, wraps each in an entry grouped by organization and puts two fixed entries,
 * assign-to-me then no-assignee, ahead of them. AssigneeId follows SelectedItem: every change of
 * SelectedItem rewrites AssigneeId, and each load uses the current AssigneeId to pick the matching
 * entry again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.Issues.Data;
using CalsaTo.Integrations.Mvvm.Issues.Filters;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector.Base;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector
{
    public class IssueAssigneeSelectorViewModel : ItemsSelectorDetailsViewModel<GroupEntry<UserInfoModel>>
    {
        private readonly IBimApiService _bimApiService;
        private readonly IAppSettings _appSettings;
        private readonly ICommonProjectDataService _commonProjectDataService;

        private long? _assigneeId;

        public IssueAssigneeSelectorViewModel(IBimApiService bimApiService, IApplicationLoggingService logger, IAppSettings appSettings,
            ICommonProjectDataService commonProjectDataService) : base(logger)
        {
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            _commonProjectDataService = commonProjectDataService ?? throw new ArgumentNullException(nameof(commonProjectDataService));

            NoAssigneeItem = CreateNoAssigneeEntry();
            // Built once, so this entry keeps the user and organization ids read from UserDetails
            // at construction, and choosing it sets AssigneeId from that user id.
            AssignToMeItem = CreateAssignToMeEntry(UserDetails.userId, UserDetails.organizationId);
        }

        private GroupEntry<UserInfoModel> NoAssigneeItem { get; }

        private GroupEntry<UserInfoModel> AssignToMeItem { get; }

        private GroupEntry<UserInfoModel> CurrentUserItem { get; set; }

        public UserInfoSummaryDto UserDetails => _commonProjectDataService.CurrentProjectUserDetails.userDetails;

        public long? AssigneeId
        {
            get => _assigneeId;
            set => SetProperty(ref _assigneeId, value);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (args.PropertyName == nameof(SelectedItem))
            {
                // A null SelectedItem or an entry with a null Item gives a null AssigneeId.
                AssigneeId = SelectedItem?.Item?.UserId;
            }
        }

        protected override async Task<IEnumerable<GroupEntry<UserInfoModel>>> GetItems(CancellationToken cancellationToken)
        {
            var availableUsers = (await GetUsersOnProject(cancellationToken))
                .Where(x => x.isAssignable)
                .Select(userInfo => CreateUserInfoEntry(userInfo, UserDetails.organizationId))
                .ToList();

            // Null when the current user is not among the assignable users.
            CurrentUserItem = availableUsers.FirstOrDefault(i => i.Item.UserId == UserDetails.userId);

            // Restores the selection after a reload. An id with no matching assignable user falls
            // back to the no-assignee entry, and that assignment then overwrites AssigneeId
            // through OnPropertyChanged.
            var selectedUser = AssigneeId.HasValue ? availableUsers.FirstOrDefault(x => x.Item.UserId == AssigneeId.Value) : null;

            SelectedItem = selectedUser ?? NoAssigneeItem;
            // Prepend puts its item at the front, so the later call lands first: the list starts
            // with assign-to-me, then no-assignee, then the users in the service's order.
            return availableUsers.Prepend(NoAssigneeItem)
                .Prepend(AssignToMeItem);
        }

        protected override bool OnSearchFilter(GroupEntry<UserInfoModel> entry, string searchPhrase)
        {
            // A null phrase keeps every entry. An empty phrase matches any entry with a non-null
            // name field, since IndexOf finds an empty string at 0.
            if (searchPhrase == null)
            {
                return true;
            }

            if (entry?.Item == null)
            {
                return false;
            }

            var ci = CultureInfo.InvariantCulture.CompareInfo;
            // IgnoreNonSpace drops accent marks from the comparison, so "jose" matches "José", and
            // IgnoreCase lets "ANNA" match "anna".
            var options = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
            return (entry.Item.FirstName != null && ci.IndexOf(entry.Item.FirstName, searchPhrase, options) >= 0)
                   || (entry.Item.LastName != null && ci.IndexOf(entry.Item.LastName, searchPhrase, options) >= 0)
                   || (entry.Item.OrganizationDisplayName != null && ci.IndexOf(entry.Item.OrganizationDisplayName, searchPhrase, options) >= 0);
        }

        private async Task<IEnumerable<UserInfo>> GetUsersOnProject(CancellationToken cancellationToken)
        {
            return await _bimApiService.GetUsersOnProject(_appSettings.SelectedProjectId, cancellationToken);
        }

        private GroupEntry<UserInfoModel> CreateUserInfoEntry(UserInfo userInfo, long currentOrganizationId)
        {
            var issueUser = IssuesFiltersMapper.GetUserInfoModel(userInfo);
            // With current organization 7, a user in organization 7 gets key 0 and the
            // my-organization header, while a user in organization 9 gets key 1 and the
            // other-organizations header.
            var currentOrganization = issueUser.OrganizationId == currentOrganizationId;
            var groupHeader = currentOrganization
                ? Resources.IssueFiltersMyOrganizationGroupText
                : Resources.IssueFiltersOtherOrganizationsGroupText;

            return new GroupEntry<UserInfoModel>(currentOrganization ? 0 : 1, groupHeader, issueUser);
        }

        private static GroupEntry<UserInfoModel> CreateNoAssigneeEntry()
        {
            // Key -2 and a null header set this entry apart from the organization groups. Its user
            // id is null and -1 is passed as its organization id.
            return new GroupEntry<UserInfoModel>(-2, null,
                SpecialUserInfoModel.Create(Resources.IssueDetailsNoAssigneeText, default, -1));
        }

        private static GroupEntry<UserInfoModel> CreateAssignToMeEntry(long? userId, long organizationId)
        {
            // Key -1, beside the no-assignee entry's -2, keeps both fixed entries apart from the
            // user groups at 0 and 1.
            return new GroupEntry<UserInfoModel>(-1, null,
                SpecialUserInfoModel.Create(Resources.IssueDetailsAssignToMeText, userId, organizationId));
        }

        /// <summary>
        /// Model for the two fixed entries. It returns its label as both DisplayName and
        /// OrganizationDisplayName, so the label is what is shown and what OnSearchFilter matches
        /// against the search phrase.
        /// </summary>
        private class SpecialUserInfoModel : UserInfoModel
        {
            private readonly string _textValue;

            public static UserInfoModel Create(string textValue, long? userId, long organizationId)
            {
                return new SpecialUserInfoModel(textValue, userId, organizationId);
            }

            private SpecialUserInfoModel(string textValue, long? userId, long organizationId) : base(userId, null, null, null, organizationId, null)
            {
                _textValue = textValue;
            }

            public override string OrganizationDisplayName => _textValue;
            public override string DisplayName => _textValue;
        }
    }
}
