/*
 * Every API call goes through SendAsync, which serializes the body with the shared JSON settings,
 * and then ExecuteAsync, which sends it on the current RestClient and turns any unsuccessful
 * answer into a BIMClientException. SetupRestClientWithAuthenticator must run first; until then,
 * or after ResetAuthConnection or LogoutUser, the API calls fail with a BIMClientException of
 * status 0, and only ValidateIsCalvarixHost uses its own client. ActivateAuthenticatedUser then
 * reads the signed-in user, which UserHasAuthenticated needs. Calls without their own token use
 * the session token, which LogoutUser cancels and replaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Queries;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Exceptions;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// The Calvarix REST API (paths under api/v1 of the resource server), JSON through Newtonsoft so
    /// the DTO property names are the wire names. A request the server answers with 401 is sent
    /// once more after a token refresh; when that fails too, the session needs a reconnect.
    /// </summary>
    public class BimApiService : IBimApiService
    {
        private const string ProjectsPath = "api/v1/projects";

        /// <summary>
        /// These settings are shared by every request and response, and enums go over the wire as
        /// their names rather than numbers.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter() }
        };

        private readonly IApplicationLoggingService _logger;
        /// <summary>
        /// May be null, in which case UnsupportedClientDetected is raised on the calling thread.
        /// </summary>
        private readonly SynchronizationContext _uiSynchronizationContext;
        /// <summary>
        /// Set together with RestClient and cleared with it; TryRefreshAsync refreshes tokens
        /// through it.
        /// </summary>
        private CalvarixOAuth2Authenticator _authenticator;

        public BimApiService(ExceptionService exceptionService, IApplicationLoggingService logger,
            SynchronizationContext uiSynchronizationContext)
        {
            ExceptionService = exceptionService;
            _logger = logger;
            _uiSynchronizationContext = uiSynchronizationContext;
        }

        /// <summary>
        /// Swapped for a new source on logout, so SessionToken cancels calls of the old session
        /// without affecting later ones.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();
        public ExceptionService ExceptionService { get; }
        public RestClient RestClient { get; private set; }
        public string ResourceServerUri => _authenticator?.ResourceServerUri;
        public AuthenticationResultType AuthenticationResult => _authenticator?.AuthenticationResult ?? AuthenticationResultType.NotAuthenticated;
        /// <summary>
        /// A set-up client is not enough: ActivateAuthenticatedUser must also have read the user,
        /// and SetupRestClientWithAuthenticator clears it again.
        /// </summary>
        public bool UserHasAuthenticated => RestClient != null && AuthenticatedUser != null;
        public UserInfo AuthenticatedUser { get; private set; }
        /// <summary>
        /// This and ShowReconnectWarning are set when a request is still refused with 401 after the
        /// refresh attempt, and cleared by setup and reset.
        /// </summary>
        public bool RequireDisconnect { get; private set; }
        public bool ShowReconnectWarning { get; private set; }
        public event Action UnsupportedClientDetected;

        public CalvarixOAuth2Authenticator CreateAuthenticator(OAuthClient oAuthClient, IApplicationLoggingService logger)
        {
            return new CalvarixOAuth2Authenticator(oAuthClient, logger);
        }

        public void SetupRestClientWithAuthenticator(CalvarixOAuth2Authenticator authenticator,
            IHostApplicationService hostApplicationService, IAppSettings appSettings, IApplicationLoggingService logger)
        {
            // The user agent carries this assembly's version and the host application's name and
            // version; without a host service those parts are empty.
            var options = new RestClientOptions(authenticator.ResourceServerUri)
            {
                Authenticator = authenticator,
                UserAgent = $"CalsaTo.Integrations/{typeof(BimApiService).Assembly.GetName().Version} " +
                            $"({hostApplicationService?.HostApplication} {hostApplicationService?.Version})"
            };
            if (!string.IsNullOrEmpty(appSettings?.ProxyServer))
            {
                options.Proxy = new WebProxy(appSettings.ProxyServer);
            }

            // The old client is disposed before being replaced, and the user and reconnect flags
            // are cleared, so a new setup stays unauthenticated until ActivateAuthenticatedUser
            // runs.
            RestClient?.Dispose();
            RestClient = new RestClient(options);
            _authenticator = authenticator;
            AuthenticatedUser = null;
            RequireDisconnect = false;
            ShowReconnectWarning = false;
            logger?.LogDebug($"REST client set up for {authenticator.ResourceServerUri}");
        }

        public async Task<UserInfo> ActivateAuthenticatedUser(CancellationToken cancellationToken)
        {
            try
            {
                AuthenticatedUser = await SendAsync<UserInfo>(Method.Get, "api/v1/users/me", null, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (BIMClientException ex)
            {
                // Only API errors are absorbed here, leaving the user null and returning it;
                // cancellations and other exceptions reach the caller.
                _logger?.LogError(ex, "The current user could not be read");
                AuthenticatedUser = null;
            }

            return AuthenticatedUser;
        }

        public UserInfo GetCurrentUser() => AuthenticatedUser;

        /// <summary>
        /// Drops the session and cancels the API calls still running.
        /// </summary>
        public void LogoutUser()
        {
            ResetAuthConnection();
            // Cancelling before replacing means calls running on the old session token stop, while
            // calls started afterwards get the fresh source.
            CancellationTokenSource?.Cancel();
            CancellationTokenSource = new CancellationTokenSource();
            _logger?.LogInformation("User logged out");
        }

        public void ResetAuthConnection()
        {
            // Unlike LogoutUser, this does not cancel the session token.
            RestClient?.Dispose();
            RestClient = null;
            _authenticator = null;
            AuthenticatedUser = null;
            RequireDisconnect = false;
            ShowReconnectWarning = false;
        }

        public AccessTokenDetails GetAccessTokenDetails() => _authenticator?.AccessTokenDetails;

        public async Task<bool> ValidateIsCalvarixHost(string url, CancellationToken cancellationToken)
        {
            // A throwaway client for the given address, without the authenticator or proxy, so the
            // check does not depend on a set-up session.
            using (var client = new RestClient(url))
            {
                var response = await client.ExecuteAsync(new RestRequest("api/v1/version"), cancellationToken).ConfigureAwait(false);
                // Checked after the request so a cancelled call ends with
                // OperationCanceledException instead of being read as an unsuccessful answer.
                cancellationToken.ThrowIfCancellationRequested();
                if (!response.IsSuccessful)
                {
                    _logger?.LogInformation($"{url} answers {(int)response.StatusCode} to the version request");
                    return false;
                }

                try
                {
                    // True only when the JSON has a product field with exactly that string; a
                    // missing field gives null and so false, and text that is not a JSON object
                    // gives false.
                    return (string)JObject.Parse(response.Content)["product"] == "Calvarix";
                }
                catch (JsonException)
                {
                    return false;
                }
            }
        }

        public async Task<IList<Project>> GetProjects(CancellationToken cancellationToken)
        {
            var projects = await GetAllProjectsForRibbonProjectList(cancellationToken).ConfigureAwait(false);
            // Fetches every project and keeps those enabled for model coordination, whereas
            // GetAllProjectsForRibbonProjectList returns the unfiltered list.
            return projects.Where(p => p.EnabledForModelCoordination).ToList();
        }

        public Task<IList<Project>> GetAllProjectsForRibbonProjectList(CancellationToken cancellationToken)
        {
            return SendAsync<IList<Project>>(Method.Get, ProjectsPath, null, cancellationToken);
        }

        public async Task<IEnumerable<UserInfo>> GetUsersOnProject(long projectId, CancellationToken cancellationToken)
        {
            return await SendAsync<List<UserInfo>>(Method.Get, $"{ProjectsPath}/{projectId}/users", null, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task<IEnumerable<IssueSetDto>> GetIssueSets(long projectId, CancellationToken cancellationToken)
        {
            return await SendAsync<List<IssueSetDto>>(Method.Get, $"{ProjectsPath}/{projectId}/issue-sets", null, cancellationToken)
                .ConfigureAwait(false);
        }

        public Task<IssueSetDto> AddIssueSet(long projectId, AddIssueSetDto issueSet)
        {
            // Takes no token argument, so it runs on the session token and stops only when
            // LogoutUser cancels it; UpdateDesignIssue and UpdateSubjectsInIssue do the same.
            return SendAsync<IssueSetDto>(Method.Post, $"{ProjectsPath}/{projectId}/issue-sets", issueSet, SessionToken);
        }

        public Task<PagedIssueDto> GetPageOfIssues(long projectId, PagedIssuesQuery query, CancellationToken cancellationToken)
        {
            return SendAsync<PagedIssueDto>(Method.Post, $"{ProjectsPath}/{projectId}/issues/query", query, cancellationToken);
        }

        public Task<PagedIssueDto> GetPageOfIssues(long projectId, FilteredIssuePageQuery query, CancellationToken cancellationToken)
        {
            return SendAsync<PagedIssueDto>(Method.Post, $"{ProjectsPath}/{projectId}/issues/query", query, cancellationToken);
        }

        public Task<FilterOptionsDto> GetFilterOptionsOnProject(long projectId, CancellationToken cancellationToken)
        {
            return SendAsync<FilterOptionsDto>(Method.Get, $"{ProjectsPath}/{projectId}/issues/filter-options", null, cancellationToken);
        }

        public async Task<IssueDto> GetIssue(long projectId, Guid issueId, bool throwIfNotFound, CancellationToken cancellationToken)
        {
            try
            {
                return await SendAsync<IssueDto>(Method.Get, $"{ProjectsPath}/{projectId}/issues/{issueId}", null, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (BIMClientException ex) when (ex.StatusCode == HttpStatusCode.NotFound && !throwIfNotFound)
            {
                // Reached only for a 404 when the caller asked not to throw; every other failure,
                // and a 404 with throwIfNotFound set, propagates.
                return null;
            }
        }

        public Task<IList<IssueDto>> GetIssuesByIds(long projectId, List<Guid> issueIds, CancellationToken cancellationToken)
        {
            return SendAsync<IList<IssueDto>>(Method.Post, $"{ProjectsPath}/{projectId}/issues/by-ids", issueIds, cancellationToken);
        }

        public Task<IssueDto> CreateDesignIssue(long projectId, CreateIssueDto issue, CancellationToken cancellationToken)
        {
            return SendAsync<IssueDto>(Method.Post, $"{ProjectsPath}/{projectId}/issues", issue, cancellationToken);
        }

        public Task<IssueDto> UpdateDesignIssue(long projectId, Guid issueId, UpdateIssueDto update)
        {
            return SendAsync<IssueDto>(Method.Put, $"{ProjectsPath}/{projectId}/issues/{issueId}", update, SessionToken);
        }

        public Task<IList<ModelRevisionSpecifier>> GetSubjects(long projectId, Guid issueId, CancellationToken cancellationToken)
        {
            return SendAsync<IList<ModelRevisionSpecifier>>(Method.Get, $"{ProjectsPath}/{projectId}/issues/{issueId}/subjects", null,
                cancellationToken);
        }

        public Task<IList<ModelRevisionSpecifier>> UpdateSubjectsInIssue(long projectId, Guid issueId, List<ModelRevisionSpecifier> subjects)
        {
            return SendAsync<IList<ModelRevisionSpecifier>>(Method.Put, $"{ProjectsPath}/{projectId}/issues/{issueId}/subjects", subjects,
                SessionToken);
        }

        public async Task<ViewpointDto> AddViewpointToIssue(long projectId, Guid issueId, BimViewpoint viewpoint,
            CancellationToken cancellationToken)
        {
            // Two requests are made: the viewpoint is first stored project-wide, then linked to
            // the issue as a MODEL viewpoint by the id the server gave it. The result is the
            // answer to the link request.
            var stored = await SendAsync<ViewpointDto>(Method.Post, $"{ProjectsPath}/{projectId}/viewpoints", viewpoint, cancellationToken)
                .ConfigureAwait(false);
            var link = new AddViewpointDto { viewpoint = new ViewpointDto { type = "MODEL", viewpointId = stored.viewpointId } };
            return await SendAsync<ViewpointDto>(Method.Post, $"{ProjectsPath}/{projectId}/issues/{issueId}/viewpoints", link,
                cancellationToken).ConfigureAwait(false);
        }

        public Task<BimViewpoint> GetViewpoint(long projectId, string viewpointId, CancellationToken cancellationToken)
        {
            return SendAsync<BimViewpoint>(Method.Get, $"{ProjectsPath}/{projectId}/viewpoints/{viewpointId}", null, cancellationToken);
        }

        public Task<IList<CommentDto>> GetComments(long projectId, Guid issueId, CancellationToken cancellationToken)
        {
            return SendAsync<IList<CommentDto>>(Method.Get, $"{ProjectsPath}/{projectId}/issues/{issueId}/comments", null, cancellationToken);
        }

        public Task<CommentDto> AddComment(long projectId, Guid issueId, AddCommentDto comment, CancellationToken cancellationToken)
        {
            return SendAsync<CommentDto>(Method.Post, $"{ProjectsPath}/{projectId}/issues/{issueId}/comments", comment, cancellationToken);
        }

        public Task<IList<ActivityResource>> GetActivities(long projectId, Guid issueId, CancellationToken cancellationToken)
        {
            return SendAsync<IList<ActivityResource>>(Method.Get, $"{ProjectsPath}/{projectId}/issues/{issueId}/activities", null,
                cancellationToken);
        }

        public async Task<IEnumerable<ModelStackDto>> ListModelStacks(long projectId, CancellationToken cancellationToken)
        {
            return await SendAsync<List<ModelStackDto>>(Method.Get, $"{ProjectsPath}/{projectId}/model-stacks", null, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task<ModelRevision> SubmitModelRevision(long projectId, string modelStackId, string filePath, bool projectWide,
            CancellationToken cancellationToken, EventHandler<ProgressEventArgs> progressListener)
        {
            var fileName = Path.GetFileName(filePath);
            // The size is read up front so ProgressStream can turn bytes read into percentages;
            // the file itself is opened only when the request calls the factory.
            var length = new FileInfo(filePath).Length;
            var request = new RestRequest($"{ProjectsPath}/{projectId}/model-stacks/{modelStackId}/revisions", Method.Post)
                .AddQueryParameter("fileName", fileName)
                .AddQueryParameter("projectWide", projectWide ? "true" : "false")
                .AddFile("file", () => new ProgressStream(File.OpenRead(filePath), length,
                    percentage => progressListener?.Invoke(this, new ProgressEventArgs(percentage))), fileName, "application/octet-stream");
            // Goes through ExecuteAsync directly because the body is a multipart file upload
            // rather than JSON, but the answer is read with the same settings.
            var response = await ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<ModelRevision>(response.Content, JsonSettings);
        }

        public Task<ModelRevision> ShareModelRevisionWithUsers(long projectId, string modelStackId, string modelRevisionId,
            List<long> userIds, CancellationToken cancellationToken)
        {
            // The anonymous object serializes as an object with a single userIds array.
            return SendAsync<ModelRevision>(Method.Post,
                $"{ProjectsPath}/{projectId}/model-stacks/{modelStackId}/revisions/{modelRevisionId}/shares",
                new { userIds }, cancellationToken);
        }

        /// <summary>
        /// Falls back to a token that never cancels when the source has been set to null.
        /// </summary>
        private CancellationToken SessionToken => CancellationTokenSource?.Token ?? CancellationToken.None;

        private async Task<T> SendAsync<T>(Method method, string resource, object body, CancellationToken cancellationToken)
        {
            var request = new RestRequest(resource, method);
            // Requests without a body, such as the GETs, send none.
            if (body != null)
            {
                request.AddStringBody(JsonConvert.SerializeObject(body, JsonSettings), ContentType.Json);
            }

            var response = await ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(response.Content, JsonSettings);
        }

        private async Task<RestResponse> ExecuteAsync(RestRequest request, CancellationToken cancellationToken)
        {
            // Status 0 marks the not-signed-in case, since no HTTP answer exists.
            var client = RestClient ?? throw new BIMClientException("Not signed in to Calvarix", 0);
            var response = await client.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
            // At most one retry is made, with the same request, and only when the refresh
            // succeeded; a second 401 falls through to the failure path.
            if (response.StatusCode == HttpStatusCode.Unauthorized && await TryRefreshAsync().ConfigureAwait(false))
            {
                response = await client.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
            }

            // Checked before the status so a cancelled call ends with OperationCanceledException
            // instead of being logged and thrown as an API failure.
            cancellationToken.ThrowIfCancellationRequested();
            if (response.IsSuccessful)
            {
                return response;
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Reached when the refresh failed or the retried request was refused again; the
                // flags stay set until the next setup or reset.
                RequireDisconnect = true;
                ShowReconnectWarning = true;
            }
            else if ((int)response.StatusCode == 426)
            {
                // Its handlers change the ribbon, so it is raised on the UI context when there is one.
                if (_uiSynchronizationContext != null)
                {
                    // Post queues the handlers, so the exception below is thrown without waiting
                    // for them.
                    _uiSynchronizationContext.Post(_ => UnsupportedClientDetected?.Invoke(), null);
                }
                else
                {
                    UnsupportedClientDetected?.Invoke();
                }
            }

            // Example: a 404 for an issue gives "Get api/v1/projects/7/issues/{id} failed (404): "
            // followed by the answer body, or by the transport error text when there is no body.
            var message = $"{request.Method} {request.Resource} failed ({(int)response.StatusCode}): " +
                          (response.Content ?? response.ErrorMessage);
            _logger?.LogWarning(message);
            throw new BIMClientException(message, response.StatusCode, response.ErrorException);
        }

        private async Task<bool> TryRefreshAsync()
        {
            try
            {
                // Only OAuth failures count as a failed refresh; any other exception from the
                // refresh propagates out of ExecuteAsync.
                await _authenticator.RefreshAccessTokenAsync().ConfigureAwait(false);
                return true;
            }
            catch (OAuthException ex)
            {
                _logger?.LogError(ex, "The access token could not be refreshed");
                return false;
            }
        }

        /// <summary>
        /// Reports the share of the file read so far, in whole percent, each time it grows.
        /// </summary>
        private sealed class ProgressStream : Stream
        {
            private readonly Stream _inner;
            private readonly long _length;
            private readonly Action<int> _report;
            private long _read;
            /// <summary>
            /// Starts below any real percentage so the first read is always reported, even at 0%.
            /// </summary>
            private int _lastPercentage = -1;

            public ProgressStream(Stream inner, long length, Action<int> report)
            {
                _inner = inner;
                _length = length;
                _report = report;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => _length;

            public override long Position
            {
                get => _read;
                set => throw new NotSupportedException();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                var read = _inner.Read(buffer, offset, count);
                _read += read;
                // Example: for a 200-byte file, reads of 50 and 60 bytes report 25 and then 55,
                // and an empty file reports 100. Only changes are reported, so the final zero-byte
                // read at the end repeats nothing.
                var percentage = _length == 0 ? 100 : (int)(_read * 100 / _length);
                if (percentage != _lastPercentage)
                {
                    _lastPercentage = percentage;
                    _report(percentage);
                }

                return read;
            }

            public override void Flush() => _inner.Flush();
            /// <summary>
            /// The stream is forward-only: seeking, setting the length and writing are refused.
            /// </summary>
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Disposing the wrapper closes the file opened in SubmitModelRevision.
                    _inner.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
