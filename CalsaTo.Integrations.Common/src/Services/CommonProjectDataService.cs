/*
 * Loads the project list, project users, issue sets and model stacks in parallel, then replaces
 * the cached lists together and derives the user-name lists from the users, with a blank entry and
 * the signed-in user placed first. The enum lists are built once per instance from the enum
 * values, with readable display names. GetUser, GetUserText and GetAssignableUsersOrdered read
 * only the cached UsersOnProject, so before the first load they find nothing and GetUserText
 * returns the raw id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Clashes.Enums;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Mappers;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Loads the current project's users, issue sets and model stacks from the server and keeps
    /// them until the next load.
    /// </summary>
    public class CommonProjectDataService : ICommonProjectDataService
    {
        private readonly IBimApiService _bimApiService;
        private readonly IApplicationLoggingService _logger;

        public CommonProjectDataService(IBimApiService bimApiService, IApplicationLoggingService logger)
        {
            _bimApiService = bimApiService;
            _logger = logger;
        }

        public long CurrentProjectId { get; private set; }
        public Project CurrentProject { get; private set; }
        public ProjectUserDetailsDto CurrentProjectUserDetails { get; private set; }
        public IList<IssueSetDto> IssueSetList { get; private set; } = new List<IssueSetDto>();
        public IList<ModelStack> Models { get; private set; } = new List<ModelStack>();
        public IList<UserInfo> UsersOnProject { get; private set; } = new List<UserInfo>();
        public IList<UserNameDto> UserNamesOnProject { get; private set; } = new List<UserNameDto>();
        public IList<UserNameDto> AssignableUserNamesOnProject { get; private set; } = new List<UserNameDto>();
        public IList<GenericEnumDto> NavisworksStatus { get; } = EnumEntries<ClashResultStatus>();
        public IList<GenericEnumDto> CalvarixStatus { get; } = EnumEntries<IssueStatus>();
        /// <summary>
        /// Only the priority list drops Uninitialized; the status and type lists keep every
        /// distinct value.
        /// </summary>
        public IList<GenericEnumDto> CalvarixPriority { get; } = EnumEntries<IssuePriority>().Where(e => e.Code != nameof(IssuePriority.Uninitialized)).ToList();
        public IList<GenericEnumDto> CalvarixType { get; } = EnumEntries<IssueType>();

        public async Task LoadCommonProjectData(long projectId)
        {
            // All four requests share the service-wide token, so cancelling it stops the whole
            // load; if any request fails, WhenAll rethrows before a single cached property has
            // changed.
            var token = _bimApiService.CancellationTokenSource.Token;
            var projects = _bimApiService.GetAllProjectsForRibbonProjectList(token);
            var users = _bimApiService.GetUsersOnProject(projectId, token);
            var issueSets = _bimApiService.GetIssueSets(projectId, token);
            var modelStacks = _bimApiService.ListModelStacks(projectId, token);
            await Task.WhenAll(projects, users, issueSets, modelStacks).ConfigureAwait(false);

            CurrentProjectId = projectId;
            // Null when the project list does not contain projectId, and then accessLevel below is
            // null as well.
            CurrentProject = projects.Result.FirstOrDefault(p => p.Id == projectId);
            UsersOnProject = users.Result.ToList();
            IssueSetList = issueSets.Result.ToList();
            var mapper = new ModelStackDtoMapper();
            Models = modelStacks.Result.Select(mapper.MapToModelStack).ToList();

            var me = _bimApiService.AuthenticatedUser;
            // Without an authenticated user, userId stays null and organizationId falls back to 0.
            CurrentProjectUserDetails = new ProjectUserDetailsDto
            {
                userDetails = new UserInfoSummaryDto { userId = me?.userId, organizationId = me?.organizationId ?? 0 },
                accessLevel = CurrentProject?.AccessLevel
            };

            var userNames = UsersOnProject.Select(ToUserNameDto).ToList();
            // The first entry has an empty display name and is assignable, so choosing no assignee
            // is the first option.
            var leading = new List<UserNameDto> { new UserNameDto { DisplayName = string.Empty, isAssignable = true } };
            // The signed-in user's own entry is reused when they are on the project; otherwise one
            // is built from the authenticated user.
            leading.Add(userNames.FirstOrDefault(u => u.userId == me?.userId) ?? new UserNameDto
            {
                userId = me?.userId ?? 0, organizationId = me?.organizationId ?? 0, DisplayName = DisplayName(me)
            });
            // When the signed-in user is on the project they appear twice: for users A and B with
            // B signed in, the list is blank, B, A, B.
            UserNamesOnProject = leading.Concat(userNames).ToList();
            // Filtered after the concatenation, so the blank entry stays first and the signed-in
            // user's entry is kept only when it is assignable.
            AssignableUserNamesOnProject = UserNamesOnProject.Where(u => u.isAssignable).ToList();
            _logger?.LogInformation($"Project {projectId} loaded: {UsersOnProject.Count} users, {IssueSetList.Count} issue sets, {Models.Count} model stacks");
        }

        /// <summary>
        /// The users issues may be assigned to, by first name, then last name.
        /// </summary>
        public IEnumerable<UserInfo> GetAssignableUsersOrdered()
        {
            // Works on the cached users, so it is empty before the first load; ToList fixes the
            // sorted order at the moment of the call.
            return UsersOnProject.Where(u => u.isAssignable)
                .OrderBy(u => u.userFirstName, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(u => u.userLastName, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        public UserInfo GetUser(long userId)
        {
            return UsersOnProject.FirstOrDefault(u => u.userId == userId);
        }

        /// <summary>
        /// "First Last", or the id when the user is not on the project.
        /// </summary>
        public string GetUserText(long userId)
        {
            var user = GetUser(userId);
            return user == null ? userId.ToString() : DisplayName(user);
        }

        private static UserNameDto ToUserNameDto(UserInfo user)
        {
            return new UserNameDto
            {
                userId = user.userId,
                organizationId = user.organizationId,
                isAssignable = user.isAssignable,
                DisplayName = DisplayName(user)
            };
        }

        /// <summary>
        /// Trim drops the space when a name part is missing; a null user gives an empty string.
        /// </summary>
        private static string DisplayName(UserInfo user) => $"{user?.userFirstName} {user?.userLastName}".Trim();

        /// <summary>
        /// One entry per enum value; "InProgress" shows as "In Progress".
        /// </summary>
        private static IList<GenericEnumDto> EnumEntries<T>() where T : struct, Enum
        {
            // Distinct drops enum names that share a value; underscores become spaces and a space
            // goes before each capital that follows a lowercase letter, so InProgress gives "In
            // Progress" and Not_Started gives "Not Started".
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct().Select(v => new GenericEnumDto
            {
                Code = v.ToString(),
                DisplayName = Regex.Replace(v.ToString().Replace('_', ' '), "(?<=[a-z])(?=[A-Z])", " ")
            }).ToList();
        }
    }
}
