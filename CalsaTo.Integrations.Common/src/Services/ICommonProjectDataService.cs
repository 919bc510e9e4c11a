using System.Collections.Generic;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// The data of the current project that many views share, loaded once per project change.
    /// </summary>
    public interface ICommonProjectDataService
    {
        long CurrentProjectId { get; }
        Project CurrentProject { get; }
        ProjectUserDetailsDto CurrentProjectUserDetails { get; }
        IList<IssueSetDto> IssueSetList { get; }
        IList<ModelStack> Models { get; }
        IList<UserInfo> UsersOnProject { get; }

        /// <summary>
        /// The no-assignee entry, the signed-in user, then every project user.
        /// </summary>
        IList<UserNameDto> UserNamesOnProject { get; }

        IList<UserNameDto> AssignableUserNamesOnProject { get; }
        IList<GenericEnumDto> NavisworksStatus { get; }
        IList<GenericEnumDto> CalvarixStatus { get; }
        IList<GenericEnumDto> CalvarixPriority { get; }
        IList<GenericEnumDto> CalvarixType { get; }

        Task LoadCommonProjectData(long projectId);
        IEnumerable<UserInfo> GetAssignableUsersOrdered();
        UserInfo GetUser(long userId);
        string GetUserText(long userId);
    }
}
