using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Queries;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Services;
using RestSharp;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// The Calvarix REST API of the signed-in user, and the sign-in state it works with.
    /// </summary>
    public interface IBimApiService
    {
        /// <summary>
        /// Cancels the API calls that take no token of their own; logout cancels it.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; set; }

        ExceptionService ExceptionService { get; }
        RestClient RestClient { get; }
        string ResourceServerUri { get; }
        AuthenticationResultType AuthenticationResult { get; }
        bool UserHasAuthenticated { get; }
        UserInfo AuthenticatedUser { get; }

        /// <summary>
        /// Set when the server no longer accepts the session; the host logs the user out.
        /// </summary>
        bool RequireDisconnect { get; }

        bool ShowReconnectWarning { get; }

        /// <summary>
        /// Raised when the server refuses this plug-in version.
        /// </summary>
        event Action UnsupportedClientDetected;

        CalvarixOAuth2Authenticator CreateAuthenticator(OAuthClient oAuthClient, IApplicationLoggingService logger);

        void SetupRestClientWithAuthenticator(CalvarixOAuth2Authenticator authenticator,
            IHostApplicationService hostApplicationService, IAppSettings appSettings, IApplicationLoggingService logger);

        /// <summary>
        /// Reads the signed-in user from the server; null when the server refuses.
        /// </summary>
        Task<UserInfo> ActivateAuthenticatedUser(CancellationToken cancellationToken);

        UserInfo GetCurrentUser();
        void LogoutUser();
        void ResetAuthConnection();
        AccessTokenDetails GetAccessTokenDetails();
        Task<bool> ValidateIsCalvarixHost(string url, CancellationToken cancellationToken);

        Task<IList<Project>> GetProjects(CancellationToken cancellationToken);
        Task<IList<Project>> GetAllProjectsForRibbonProjectList(CancellationToken cancellationToken);
        Task<IEnumerable<UserInfo>> GetUsersOnProject(long projectId, CancellationToken cancellationToken);

        Task<IEnumerable<IssueSetDto>> GetIssueSets(long projectId, CancellationToken cancellationToken);
        Task<IssueSetDto> AddIssueSet(long projectId, AddIssueSetDto issueSet);

        Task<PagedIssueDto> GetPageOfIssues(long projectId, PagedIssuesQuery query, CancellationToken cancellationToken);
        Task<PagedIssueDto> GetPageOfIssues(long projectId, FilteredIssuePageQuery query, CancellationToken cancellationToken);
        Task<FilterOptionsDto> GetFilterOptionsOnProject(long projectId, CancellationToken cancellationToken);

        /// <summary>
        /// An unknown issue gives null unless throwIfNotFound is set.
        /// </summary>
        Task<IssueDto> GetIssue(long projectId, Guid issueId, bool throwIfNotFound, CancellationToken cancellationToken);

        Task<IList<IssueDto>> GetIssuesByIds(long projectId, List<Guid> issueIds, CancellationToken cancellationToken);
        Task<IssueDto> CreateDesignIssue(long projectId, CreateIssueDto issue, CancellationToken cancellationToken);
        Task<IssueDto> UpdateDesignIssue(long projectId, Guid issueId, UpdateIssueDto update);
        Task<IList<ModelRevisionSpecifier>> GetSubjects(long projectId, Guid issueId, CancellationToken cancellationToken);
        Task<IList<ModelRevisionSpecifier>> UpdateSubjectsInIssue(long projectId, Guid issueId, List<ModelRevisionSpecifier> subjects);

        /// <summary>
        /// Stores the viewpoint on the server and adds it to the issue.
        /// </summary>
        Task<ViewpointDto> AddViewpointToIssue(long projectId, Guid issueId, BimViewpoint viewpoint, CancellationToken cancellationToken);

        Task<BimViewpoint> GetViewpoint(long projectId, string viewpointId, CancellationToken cancellationToken);

        Task<IList<CommentDto>> GetComments(long projectId, Guid issueId, CancellationToken cancellationToken);
        Task<CommentDto> AddComment(long projectId, Guid issueId, AddCommentDto comment, CancellationToken cancellationToken);

        /// <summary>
        /// The issue's history (its event log), oldest first.
        /// </summary>
        Task<IList<ActivityResource>> GetActivities(long projectId, Guid issueId, CancellationToken cancellationToken);

        Task<IEnumerable<ModelStackDto>> ListModelStacks(long projectId, CancellationToken cancellationToken);

        /// <summary>
        /// Uploads the file as a new revision of the model stack, reporting the share sent so far.
        /// </summary>
        Task<ModelRevision> SubmitModelRevision(long projectId, string modelStackId, string filePath, bool projectWide,
            CancellationToken cancellationToken, EventHandler<ProgressEventArgs> progressListener);

        Task<ModelRevision> ShareModelRevisionWithUsers(long projectId, string modelStackId, string modelRevisionId,
            List<long> userIds, CancellationToken cancellationToken);
    }
}
