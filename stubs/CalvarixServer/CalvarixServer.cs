// A small working replacement of the Calvarix server for local runs and tests (stubs/CalvarixServer).
// Not the product's server: it binds 127.0.0.1 only, keeps its state in memory (read at start from seed.json, or the
// seed file given), and computes every answer from the request and that state. Start it in-process:
//     var server = new CalvarixServer(0, seedPath /* null: seed.json beside this assembly */); server.Start();
//     ... server.BaseUrl ... server.Stop();
// or from the command line: mono CalvarixServer.exe [--port 5055] [--seed seed.json] [--token-lifetime 3600]
//
// REST contract. JSON in and out (UTF-8); property names are those of CalsaTo.Integrations.Common Resources.cs as written (case-insensitive
// on input). Enums (status, type, priority, accessLevel, Role) are answered as names; input takes a name (any case) or
// the number in the order of the Common enums. Dates are ISO 8601 UTC. Errors: {"error","message"} with 400 (bad
// input), 401 (token missing/unknown/expired, with WWW-Authenticate), 403 (no right), 404, 405, 409.
// Auth "Bearer" = header "Authorization: Bearer <access_token>". Request bodies are read whole into memory.
//
// Sign-in (a plain stand-in of the authorization server):
//  GET  /oauth2/authorize?response_type=code&client_id&redirect_uri&state&code_challenge&code_challenge_method=S256
//       &login_hint=<e-mail or user id>
//       -> 302 to redirect_uri?code=<new code>&state=<state>; the code (single use, 5 min) is bound to the user,
//          client id, challenge and redirect_uri. The client id is checked at the token endpoint, so a refusal reaches
//          the client as a 400. Unknown user or bad request -> 302 to redirect_uri?error=<code>&error_description&state
//          (400 when redirect_uri itself is missing or not absolute).
//  POST /oauth2/token  (form) grant_type=authorization_code, code, client_id, code_verifier[, redirect_uri]
//                          | grant_type=refresh_token, refresh_token, client_id
//       -> 200 {access_token, refresh_token, token_type:"Bearer", expires_in}; a refresh keeps the refresh token.
//       -> 400 {error:"invalid_grant"|"invalid_client"|"unsupported_grant_type"|"invalid_request", error_description}
//          invalid_client: client id not in the seed's oauthClients; invalid_grant: code unknown, used, expired, of
//          another client or redirect_uri, PKCE S256(code_verifier) != code_challenge, or refresh token unknown.
//       Access tokens live AccessTokenLifetime (seed accessTokenLifetimeSeconds; settable on the server object).
//
// Server info, updates, analytics (no auth):
//  GET  /api/v1/version                 -> {product:"Calvarix", version, capabilities:{orthographicViewpoints}}
//  GET  /plugin-updates/descriptor.json -> {latestVersion, minimumVersion, criticalVersion, updateDeadline,
//                                           installerUrl (absolute), releaseNotes} from the seed (PluginUpdate)
//  POST /analytics/events   body {event, properties?, ...} or an array of them -> 200 {accepted:n}; 400 if an
//                           event name is missing. Kept with receivedOn and userId (when a valid Bearer is sent).
//
// REST (Bearer; {p} = project id, the user must be a member: 404 unknown project, 403 not a member; writes need
// accessLevel EDITOR or ADMIN):
//  GET  /api/v1/users/me                 -> UserInfo {userId, organizationId, organizationName, userFirstName,
//                                           userLastName, title, email}
//  GET  /api/v1/projects                 -> [{id, name, shortName, enabledForBim, accessLevel,
//                                            permissions:{canCreateIssue, canCreateIssueSet},
//                                            legacyFeatures:{<feature>: enabled}}] of the user
//  GET  /api/v1/projects/{p}/users       -> [UserInfo + accessLevel, isAssignable] in the project's member order
//  GET  /api/v1/projects/{p}/issue-sets  -> [IssueSetDto {Id, Name, Status, IssueIds, Comments:[{comment}], Owners,
//                                           Viewers, Contributors:[{userId, organizationId}], Permission:{canEdit,
//                                           canAddIssues, canRemoveIssues, canClose, canArchive}, startDate, endDate}]
//  POST /api/v1/projects/{p}/issue-sets  AddIssueSetDto {Name, IssueIds:[{issueId}], Members:[{Role:Owner|Member,
//                                        UserId}], startDate, endDate} -> 201 IssueSetDto (creator is an owner)
//  POST /api/v1/projects/{p}/issues/query[?shape=legacy]  PagedIssuesQuery {page (1-based), pageSize (20),
//       statuses, priorities (NoPriority: none set), types, issueSetIds (null entry = in no set),
//       assigneeUserIds (null entry = unassigned), ownedByMe, overdueByDate, searchQuery (title, description, number),
//       targetPageIssueId (answers the page holding it)}
//       -> {metadata:{number,size,totalElements,totalPages}, content:[IssueDto]}, newest issue number first;
//          shape=legacy -> {page:{...}, embedded:{issueResourceList:[IssueDto]}}
//  GET  /api/v1/projects/{p}/issues/filter-options -> FilterOptionsDto {assignedUserIds:[ids, null if unassigned]}
//  POST /api/v1/projects/{p}/issues/by-ids  ["guid", ...] -> [IssueDto] in the order asked, unknown ids left out
//  POST /api/v1/projects/{p}/issues      CreateIssueDto {Id?, Title, Description, Type, Status, Priority,
//                                        AssigneeUserId, DueDate, IssueSetIds, ClashMetadata} -> 201 IssueDto; 409 if Id
//                                        exists. IssueDto: {id, issueNumber, title, description, type, status,
//                                        priority, dueDate, archived, assignee, owners:[{userId, organizationId}],
//                                        OpenSets:[{Id, Name}], Permissions:{canEdit, canEditStatus, canEditAssignee,
//                                        canComment}, createdBy, lastModifiedBy:{issueActorType, calvarixUserId,
//                                        calvarixOrganizationId, externalUserId}, createdOn, lastModifiedOn, clashMetadata}
//  GET  /api/v1/projects/{p}/issues/{id} -> IssueDto
//  PUT  /api/v1/projects/{p}/issues/{id} UpdateIssueDto {Title, description, dueDate, type, status, assigneeId,
//       issueSetIds, Priority} -> IssueDto. The fields sent replace the issue's: Title is required, a null or absent
//       description, dueDate, Priority or assigneeId clears it; type and status are applied when present; the sets are
//       replaced when issueSetIds is sent ([] clears them), else kept.
//       Rights: Permissions.canEdit for title/description/type/priority/dueDate/sets, canEditStatus, canEditAssignee.
//  GET  /api/v1/projects/{p}/issues/{id}/subjects -> [ModelRevisionSpecifier {modelStackId, modelRevisionId}]
//  PUT  /api/v1/projects/{p}/issues/{id}/subjects [ModelRevisionSpecifier] -> the stored list (stacks and
//       revisions must exist in the project; needs canEdit)
//  POST /api/v1/projects/{p}/viewpoints  any JSON object (a viewpoint) -> 201 {viewpointId}, kept as sent
//  GET  /api/v1/projects/{p}/viewpoints/{viewpointId} -> the viewpoint as it was sent
//  POST /api/v1/projects/{p}/issues/{id}/viewpoints AddViewpointDto {viewpoint:{viewpointId, type}} -> 201 ViewpointDto
//       {id, type, viewpointId}; needs canEdit. IssueDto.firstModelViewpointId is the first one added.
//  GET  /api/v1/projects/{p}/issues/{id}/comments -> [CommentDto {Id, Text, CreatedOn, CreatedBy}], oldest first
//  POST /api/v1/projects/{p}/issues/{id}/comments AddCommentDto {comment} -> 201 CommentDto; 400 when blank
//  GET  /api/v1/projects/{p}/issues/{id}/activities -> [ActivityResource {Id, IssueId, ProjectId, Type, CreatedBy,
//       CreatedOn, UserAgent:{name, version} (from the User-Agent header), Payload:{Before, After}}], oldest first: one
//       for each create (IssueCreated), field change (Issue<Title|Description|Type|Status|Priority|Assignee|DueDate>
//       Changed; assignees as {userId, organizationId}), set change (IssueSetChanged, the set ids) and model change
//       (IssueRelatedModelAdded/Removed, After: the subjects added/removed) made here; the seed's issues have none.
//  GET  /api/v1/projects/{p}/model-stacks -> [{id, name, documentMetadata:{documentNumber, title, discipline,
//       revision}, currentRevision (id of the latest visible revision), revisions:[ModelRevision]}], only the revisions the user may see (project-wide,
//       uploaded by or shared with the user). ModelRevision: {id, modelStackId, fileName, size, versionNumber,
//       uploadedOn, uploadedBy:UserInfo, projectWide, accessControlList:[{userInfo, accessLevel}]} (uploader ADMIN,
//       shared users EDITOR)
//  POST /api/v1/projects/{p}/model-stacks/{stackId}/revisions?fileName=..&projectWide=true|false  body: multipart/
//       form-data, the file in the first part with a filename -> 201 ModelRevision (size = bytes received; 400 when empty)
//  POST /api/v1/projects/{p}/model-stacks/{stackId}/revisions/{revisionId}/shares {userIds:[..]} -> ModelRevision;
//       the uploader or a project ADMIN shares with project members (others 400)
//
// OpenCDE (OpenCdeRoutes.cs). The OpenCDE client always calls https://<host> on 443: after Start, AddTlsPort(443) serves
// every route over TLS too, with the self-signed certificate localhost.pfx (localhost.pem for clients to trust).
// {base} = scheme://authority of the request; Bearer except where noted; the documents API at {base}/documents/1.0.
//  GET  /foundation/versions (no auth) -> {versions:[{api_id:"documents", version_id:"1.0", detailed_version,
//       api_base_url:"{base}/documents/1.0"}]}
//  POST /documents/1.0/upload-documents {callback:{url, expires_in}, server_context, files:[{session_file_id, document_id
//       (null: a new document), file_name}]} -> {upload_ui_url, expires_in, max_size_in_bytes}
//  GET  /documents/1.0/upload-ui/{s} (no auth; the "CDE UI") -> 302 to callback.url&upload_documents_url=
//       {base}/documents/1.0/upload-sessions/{s} (the project: server_context when the user may write there, else the
//       user's first such project), or &user_cancelled_upload=true when OpenCdeUserCancels is set
//  POST /documents/1.0/upload-sessions/{s} {files:[{session_file_id, size_in_bytes}]} -> {server_context, upload_context,
//       documents_to_upload:[{session_file_id, upload_file_parts:[{url, http_method:"PUT", additional_headers:{values:
//       [Content-Type multipart/form-data, Content-Length]}, include_authorization:true, multipart_form_data:{prefix,
//       suffix (base64)}, content_range_start, content_range_end (inclusive)}], upload_completion:{url},
//       upload_cancellation:{url}}]} in the order asked; parts of OpenCdePartSize bytes
//  PUT  .../upload-sessions/{s}/files/{f}/parts/{i}  body prefix + bytes start..end + suffix -> {part, size_in_bytes}
//  POST .../upload-sessions/{s}/files/{f}/completion -> DocumentVersion (a new document, or a new version of document_id)
//  POST .../upload-sessions/{s}/files/{f}/cancellation -> 204; the parts are dropped
//  POST /documents/1.0/select-documents {callback:{url, expires_in}, server_context, supported_file_extensions}
//       -> {select_documents_url, expires_in}
//  GET  /documents/1.0/select-ui/{s} (no auth; the "CDE UI") -> 302 to callback.url&selected_documents_url=
//       {base}/documents/1.0/selections/{s}: the latest version of every document of a supported extension in the
//       project (server_context if the user is a member, else their first); &user_cancelled_selection=true when there
//       is none or OpenCdeUserCancels is set
//  GET  /documents/1.0/selections/{s} -> {server_context, documents:[DocumentVersion]}
//  GET  /documents/1.0/documents/{d}/versions/{n}/download -> 200 the file's bytes (application/octet-stream)
//  DocumentVersion: {links:{document_version_download:{url}}, version_number, version_index, creation_date, title,
//       file_description:{name, size_in_bytes}, document_id}. Stored documents: OpenCdeDocuments.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvarixStub
{
    public sealed partial class CalvarixServer
    {
        private static readonly string[] Statuses = { "Open", "InProgress", "Solved", "Closed" };
        private static readonly string[] Types =
            { "Issue", "Design", "Clash", "Problem", "Error", "Warning", "Information", "Comment", "Rfi", "Punchlist", "Other" };
        private static readonly string[] Priorities =
            { "Uninitialized", "None", "NoPriority", "Minor", "Low", "Medium", "High", "Critical" };

        private readonly object _gate = new object();
        private readonly State _state;
        private readonly List<Route> _routes;
        private readonly Dictionary<string, Grant> _codes = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _accessTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _refreshTokens = new Dictionary<string, Grant>();
        private readonly List<JObject> _analytics = new List<JObject>();
        private readonly int _requestedPort;
        private HttpListener _listener;
        private TextWriter _log;

        public CalvarixServer(int port = 0, string seedFilePath = null)
        {
            _requestedPort = port;
            _state = State.Load(seedFilePath ?? Path.Combine(AssemblyFolder, "seed.json"));
            AccessTokenLifetime = TimeSpan.FromSeconds(_state.accessTokenLifetimeSeconds);
            _routes = BuildRoutes();
        }

        private static string AssemblyFolder => Path.GetDirectoryName(typeof(CalvarixServer).Assembly.Location) ?? ".";

        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port;
        public TimeSpan AccessTokenLifetime { get; set; }
        public PluginUpdateDescriptor PluginUpdate => _state.pluginUpdate;

        /// <summary>Where one line per request goes (method, path, status); null for none.</summary>
        public TextWriter Log
        {
            get => _log;
            set => _log = value == null ? null : TextWriter.Synchronized(value);
        }

        /// <summary>The analytics events received so far (copies).</summary>
        public IReadOnlyList<JObject> AnalyticsEvents
        {
            get { lock (_gate) return _analytics.Select(e => (JObject)e.DeepClone()).ToList(); }
        }

        /// <summary>A loopback port free at the time of the call.</summary>
        public static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            for (var attempt = 0; ; attempt++)
            {
                Port = _requestedPort != 0 ? _requestedPort : FindFreePort();
                _listener = new HttpListener();
                _listener.Prefixes.Add(BaseUrl + "/");
                try
                {
                    _listener.Start();
                    break;
                }
                catch (HttpListenerException) when (_requestedPort == 0 && attempt < 5)
                {
                    _listener.Close();
                }
            }
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            _tlsListener?.Stop();
            // Mono's Close also throws (AggregateException, IOException) when it closes a TLS connection the client aborted.
            try { listener?.Close(); } catch (Exception ex) when (ex is ObjectDisposedException || ex is AggregateException || ex is IOException) { }
        }

        private List<Route> BuildRoutes() => new List<Route>
        {
            new Route("GET", "oauth2/authorize", false, Authorize),
            new Route("POST", "oauth2/token", false, Token),
            new Route("GET", "api/v1/version", false, _ => Ok(new JObject
            {
                ["product"] = _state.server.product, ["version"] = _state.server.version,
                ["capabilities"] = new JObject { ["orthographicViewpoints"] = _state.server.orthographicViewpoints }
            })),
            new Route("GET", "plugin-updates/descriptor.json", false, UpdateDescriptor),
            new Route("POST", "analytics/events", false, PostAnalytics),
            new Route("GET", "api/v1/users/me", true, c => Ok(UserJson(c.User, null))),
            new Route("GET", "api/v1/projects", true, c => Ok(new JArray(_state.projects
                .Where(p => p.MemberOf(c.User.userId) != null).Select(p => ProjectJson(p, c.User))))),
            new Route("GET", "api/v1/projects/{}/users", true, ProjectUsers),
            new Route("GET", "api/v1/projects/{}/issue-sets", true, c => Ok(new JArray(_state.issueSets
                .Where(s => s.projectId == Project(c, false).id).Select(s => IssueSetJson(s, c))))),
            new Route("POST", "api/v1/projects/{}/issue-sets", true, AddIssueSet),
            new Route("POST", "api/v1/projects/{}/issues/query", true, QueryIssues),
            new Route("GET", "api/v1/projects/{}/issues/filter-options", true, FilterOptions),
            new Route("POST", "api/v1/projects/{}/issues/by-ids", true, IssuesByIds),
            new Route("POST", "api/v1/projects/{}/issues", true, CreateIssue),
            new Route("GET", "api/v1/projects/{}/issues/{}", true, c => Ok(IssueJson(Issue(c), c))),
            new Route("PUT", "api/v1/projects/{}/issues/{}", true, UpdateIssue),
            new Route("GET", "api/v1/projects/{}/issues/{}/subjects", true, c => Ok(SubjectsJson(Issue(c).subjects))),
            new Route("PUT", "api/v1/projects/{}/issues/{}/subjects", true, UpdateSubjects),
            new Route("POST", "api/v1/projects/{}/issues/{}/viewpoints", true, AddViewpoint),
            new Route("POST", "api/v1/projects/{}/viewpoints", true, c => Created(new JObject
                { ["viewpointId"] = StoreViewpoint(Project(c, true), c.Json()) })),
            new Route("GET", "api/v1/projects/{}/viewpoints/{}", true, c => Ok(_state.viewpoints.TryGetValue(
                Project(c, false).id + "/" + c.Args[1], out var v) ? v : throw NotFound("unknown viewpoint " + c.Args[1]))),
            new Route("GET", "api/v1/projects/{}/issues/{}/comments", true, c => Ok(new JArray(Issue(c).comments
                .OrderBy(m => m.createdOn).Select(CommentJson)))),
            new Route("POST", "api/v1/projects/{}/issues/{}/comments", true, AddComment),
            new Route("GET", "api/v1/projects/{}/issues/{}/activities", true, c => Ok(new JArray(Issue(c).activities))),
            new Route("GET", "api/v1/projects/{}/model-stacks", true, c => Ok(new JArray(_state.modelStacks
                .Where(s => s.projectId == Project(c, false).id).Select(s => StackJson(s, c.User))))),
            new Route("POST", "api/v1/projects/{}/model-stacks/{}/revisions", true, UploadRevision),
            new Route("POST", "api/v1/projects/{}/model-stacks/{}/revisions/{}/shares", true, ShareRevision),
            // OpenCDE (OpenCdeRoutes.cs)
            new Route("GET", "foundation/versions", false, FoundationVersions),
            new Route("POST", "documents/1.0/upload-documents", true, StartUpload),
            new Route("GET", "documents/1.0/upload-ui/{}", false, UploadUi),
            new Route("POST", "documents/1.0/upload-sessions/{}", true, UploadInstructions),
            new Route("PUT", "documents/1.0/upload-sessions/{}/files/{}/parts/{}", true, UploadPart),
            new Route("POST", "documents/1.0/upload-sessions/{}/files/{}/completion", true, CompleteUpload),
            new Route("POST", "documents/1.0/upload-sessions/{}/files/{}/cancellation", true, CancelUpload),
            new Route("POST", "documents/1.0/select-documents", true, StartSelection),
            new Route("GET", "documents/1.0/select-ui/{}", false, SelectionUi),
            new Route("GET", "documents/1.0/selections/{}", true, SelectedDocuments),
            new Route("GET", "documents/1.0/documents/{}/versions/{}/download", true, Download),
        };

        // ---------------------------------------------------------------- HTTP plumbing

        private async Task AcceptLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    var listener = _listener;
                    if (listener == null || !listener.IsListening) return;
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException
                                           || ex is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            Answer answer;
            try
            {
                answer = Dispatch(new Call(request, ReadAll(request.InputStream)));
            }
            catch (HttpError e)
            {
                answer = new Answer(e.Status, e.OAuth
                    ? new JObject { ["error"] = e.Code, ["error_description"] = e.Message }
                    : new JObject { ["error"] = e.Code, ["message"] = e.Message });
                if (e.Status == 401)
                    answer.Headers["WWW-Authenticate"] = $"Bearer error=\"{e.Code}\", error_description=\"{e.Message}\"";
            }
            catch (Exception e)
            {
                answer = new Answer(500, new JObject { ["error"] = "server_error", ["message"] = e.ToString() });
            }
            try
            {
                var response = context.Response;
                response.StatusCode = answer.Status;
                foreach (var header in answer.Headers) response.AddHeader(header.Key, header.Value);
                var bytes = answer.Raw ?? Encoding.UTF8.GetBytes(answer.Body?.ToString(Formatting.None) ?? "");
                response.ContentType = answer.Raw != null ? "application/octet-stream" : "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
            {
                // The client went away.
            }
            Log?.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} -> {answer.Status}");
        }

        private Answer Dispatch(Call call)
        {
            var segments = call.Request.Url.AbsolutePath.Trim('/').Split('/');
            var pathKnown = false;
            foreach (var route in _routes)
            {
                var args = route.Match(segments);
                if (args == null) continue;
                pathKnown = true;
                if (route.Method != call.Request.HttpMethod) continue;
                call.Args = args;
                lock (_gate)
                {
                    call.User = Authenticate(call.Request, route.NeedsUser);
                    return route.Handler(call);
                }
            }
            throw pathKnown
                ? new HttpError(405, "method_not_allowed", $"{call.Request.HttpMethod} is not served on this path")
                : new HttpError(404, "not_found", $"No route for {call.Request.HttpMethod} {call.Request.Url.AbsolutePath}");
        }

        private User Authenticate(HttpListenerRequest request, bool required)
        {
            var header = request.Headers["Authorization"] ?? "";
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
            string problem = null;
            if (token == null) problem = "missing access token";
            else if (!_accessTokens.TryGetValue(token, out var grant)) problem = "unknown access token";
            else if (grant.ExpiresAt <= DateTime.UtcNow)
            {
                _accessTokens.Remove(token);
                problem = "access token expired";
            }
            else return grant.User;
            if (required) throw new HttpError(401, "invalid_token", problem);
            return null;
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static Answer Ok(JToken body) => new Answer(200, body);
        private static Answer Created(JToken body) => new Answer(201, body);
        private static HttpError BadRequest(string message) => new HttpError(400, "bad_request", message);
        private static HttpError Forbidden(string message) => new HttpError(403, "forbidden", message);
        private static HttpError NotFound(string message) => new HttpError(404, "not_found", message);

        // ---------------------------------------------------------------- sign-in

        private Answer Authorize(Call c)
        {
            var q = c.Query;
            var redirectUri = q["redirect_uri"];
            if (!Uri.IsWellFormedUriString(redirectUri, UriKind.Absolute))
                throw new HttpError(400, "invalid_request", "redirect_uri is missing or not absolute", true);

            string error = null, description = null;
            var user = _state.FindUserByHint(q["login_hint"] ?? "");
            if (q["response_type"] != "code") (error, description) = ("unsupported_response_type", "response_type must be code");
            else if (string.IsNullOrEmpty(q["client_id"])) (error, description) = ("invalid_request", "client_id is missing");
            else if (string.IsNullOrEmpty(q["code_challenge"]) || q["code_challenge_method"] != "S256")
                (error, description) = ("invalid_request", "PKCE with code_challenge_method S256 is required");
            else if (user == null) (error, description) = ("access_denied", "unknown user: " + q["login_hint"]);

            var answer = new Answer(302, null);
            if (error != null)
            {
                answer.Headers["Location"] =
                    WithQuery(redirectUri, "error", error, "error_description", description, "state", q["state"]);
                return answer;
            }
            var code = NewSecret();
            _codes[code] = new Grant(user, q["client_id"], DateTime.UtcNow.AddMinutes(5))
                { Challenge = q["code_challenge"], RedirectUri = redirectUri };
            answer.Headers["Location"] = WithQuery(redirectUri, "code", code, "state", q["state"]);
            return answer;
        }

        private Answer Token(Call c)
        {
            var form = HttpUtility.ParseQueryString(c.Text);
            var clientId = form["client_id"];
            if (clientId == null || !_state.oauthClients.Contains(clientId))
                throw new HttpError(400, "invalid_client", "unknown client_id: " + clientId, true);
            Grant grant;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    var code = form["code"] ?? "";
                    if (!_codes.TryGetValue(code, out grant)) throw InvalidGrant("unknown or used code");
                    _codes.Remove(code);
                    if (grant.ExpiresAt <= DateTime.UtcNow) throw InvalidGrant("code expired");
                    if (grant.ClientId != clientId) throw InvalidGrant("code was issued to another client");
                    if (form["redirect_uri"] != null && form["redirect_uri"] != grant.RedirectUri)
                        throw InvalidGrant("redirect_uri differs from the authorization request");
                    if (S256(form["code_verifier"] ?? "") != grant.Challenge) throw InvalidGrant("PKCE verification failed");
                    var refreshToken = NewSecret();
                    _refreshTokens[refreshToken] = new Grant(grant.User, clientId, DateTime.MaxValue);
                    return IssueAccessToken(grant.User, clientId, refreshToken);
                case "refresh_token":
                    var refresh = form["refresh_token"] ?? "";
                    if (!_refreshTokens.TryGetValue(refresh, out grant)) throw InvalidGrant("unknown refresh token");
                    if (grant.ClientId != clientId) throw InvalidGrant("refresh token was issued to another client");
                    return IssueAccessToken(grant.User, clientId, refresh);
                default:
                    throw new HttpError(400, "unsupported_grant_type", "grant_type: " + form["grant_type"], true);
            }
        }

        private Answer IssueAccessToken(User user, string clientId, string refreshToken)
        {
            var accessToken = NewSecret();
            _accessTokens[accessToken] = new Grant(user, clientId, DateTime.UtcNow + AccessTokenLifetime);
            return Ok(new JObject
            {
                ["access_token"] = accessToken, ["refresh_token"] = refreshToken, ["token_type"] = "Bearer",
                ["expires_in"] = (int)Math.Ceiling(AccessTokenLifetime.TotalSeconds)
            });
        }

        private static HttpError InvalidGrant(string message) => new HttpError(400, "invalid_grant", message, true);

        private static string S256(string verifier)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier)))
                    .TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string NewSecret()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string WithQuery(string uri, params string[] pairs)
        {
            var parts = new List<string>();
            for (var i = 0; i < pairs.Length; i += 2)
                if (pairs[i + 1] != null) parts.Add(pairs[i] + "=" + Uri.EscapeDataString(pairs[i + 1]));
            return uri + (uri.Contains("?") ? "&" : "?") + string.Join("&", parts);
        }

        // ---------------------------------------------------------------- updates, analytics

        private Answer UpdateDescriptor(Call c)
        {
            var d = _state.pluginUpdate;
            var installer = d.installerUrl;
            if (installer != null && !Uri.IsWellFormedUriString(installer, UriKind.Absolute))
                installer = BaseUrl + "/" + installer.TrimStart('/');
            return Ok(new JObject
            {
                ["latestVersion"] = d.latestVersion, ["minimumVersion"] = d.minimumVersion,
                ["criticalVersion"] = d.criticalVersion, ["updateDeadline"] = d.updateDeadline,
                ["installerUrl"] = installer, ["releaseNotes"] = d.releaseNotes
            });
        }

        private Answer PostAnalytics(Call c)
        {
            // No token needed; a valid one names the user.
            var body = c.Json();
            var events = body is JArray array ? array.ToList() : new List<JToken> { body };
            if (events.Any(e => !(e is JObject o) || string.IsNullOrWhiteSpace(Str(Get(o, "event")))))
                throw BadRequest("every event needs a name in \"event\"");
            foreach (JObject e in events)
            {
                var kept = (JObject)e.DeepClone();
                kept["receivedOn"] = DateTime.UtcNow;
                kept["userId"] = c.User?.userId;
                _analytics.Add(kept);
            }
            return Ok(new JObject { ["accepted"] = events.Count });
        }

        // ---------------------------------------------------------------- projects, users

        private Project Project(Call c, bool write)
        {
            var project = long.TryParse(c.Args[0], out var id) ? _state.projects.FirstOrDefault(p => p.id == id) : null;
            if (project == null) throw NotFound("unknown project " + c.Args[0]);
            var member = project.MemberOf(c.User.userId);
            if (member == null) throw Forbidden("not a member of project " + id);
            if (write && member.accessLevel == "VIEWER") throw Forbidden("viewers cannot change project " + id);
            return project;
        }

        private static string LevelOf(Project p, User u) => p.MemberOf(u.userId)?.accessLevel;

        private JObject ProjectJson(Project p, User u)
        {
            var canWrite = LevelOf(p, u) != "VIEWER";
            return new JObject
            {
                ["id"] = p.id, ["name"] = p.name, ["shortName"] = p.shortName, ["enabledForBim"] = p.enabledForBim,
                ["accessLevel"] = LevelOf(p, u),
                ["permissions"] = new JObject { ["canCreateIssue"] = canWrite, ["canCreateIssueSet"] = canWrite },
                ["legacyFeatures"] = JObject.FromObject(p.legacyFeatures)
            };
        }

        private Answer ProjectUsers(Call c)
        {
            var project = Project(c, false);
            return Ok(new JArray(project.members.Select(m => UserJson(_state.FindUser(m.userId), m))));
        }

        private static JObject UserJson(User u, Member member)
        {
            var json = new JObject
            {
                ["userId"] = u.userId, ["organizationId"] = u.organizationId, ["organizationName"] = u.organizationName,
                ["userFirstName"] = u.userFirstName, ["userLastName"] = u.userLastName, ["title"] = u.title,
                ["email"] = u.email
            };
            if (member != null)
            {
                json["accessLevel"] = member.accessLevel;
                json["isAssignable"] = member.accessLevel != "VIEWER";
            }
            return json;
        }

        private JToken UserDetails(long? userId)
        {
            var user = userId == null ? null : _state.FindUser(userId.Value);
            return user == null ? null : new JObject { ["userId"] = user.userId, ["organizationId"] = user.organizationId };
        }

        private JToken Actor(long? userId)
        {
            var user = userId == null ? null : _state.FindUser(userId.Value);
            return user == null ? null : new JObject
            {
                ["issueActorType"] = "CalvarixUser", ["calvarixOrganizationId"] = user.organizationId,
                ["calvarixUserId"] = user.userId, ["externalUserId"] = null
            };
        }

        private long AssignableMember(Project p, long userId)
        {
            var member = p.MemberOf(userId);
            if (member == null || member.accessLevel == "VIEWER")
                throw BadRequest($"user {userId} is not an assignable member of project {p.id}");
            return userId;
        }

        // ---------------------------------------------------------------- issue sets

        private JObject IssueSetJson(IssueSet s, Call c)
        {
            var me = c.User.userId;
            var owner = s.owners.Contains(me) || LevelOf(Project(c, false), c.User) == "ADMIN";
            var contributor = owner || s.contributors.Contains(me);
            return new JObject
            {
                ["Id"] = s.id, ["Name"] = s.name, ["Status"] = s.status, ["IssueIds"] = new JArray(s.issueIds),
                ["Comments"] = new JArray(s.comments.Select(t => new JObject { ["comment"] = t })),
                ["Owners"] = new JArray(s.owners.Select(id => UserDetails(id))),
                ["Viewers"] = new JArray(s.viewers.Select(id => UserDetails(id))),
                ["Contributors"] = new JArray(s.contributors.Select(id => UserDetails(id))),
                ["Permission"] = new JObject
                {
                    ["canEdit"] = owner, ["canAddIssues"] = contributor, ["canRemoveIssues"] = contributor,
                    ["canClose"] = owner, ["canArchive"] = owner
                },
                ["startDate"] = s.startDate, ["endDate"] = s.endDate
            };
        }

        private Answer AddIssueSet(Call c)
        {
            var project = Project(c, true);
            var body = c.Object();
            var name = Str(Get(body, "Name"))?.Trim();
            if (string.IsNullOrEmpty(name)) throw BadRequest("Name is required");
            var set = new IssueSet
            {
                id = Guid.NewGuid(), projectId = project.id, name = name,
                startDate = Str(Get(body, "startDate")), endDate = Str(Get(body, "endDate"))
            };
            foreach (var item in Items(Get(body, "IssueIds")))
            {
                var id = ParseGuid(item is JObject o ? Get(o, "issueId") : item, "IssueIds");
                if (!_state.issues.Any(i => i.id == id && i.projectId == project.id))
                    throw BadRequest($"issue {id} is not in project {project.id}");
                if (!set.issueIds.Contains(id)) set.issueIds.Add(id);
            }
            set.owners.Add(c.User.userId);
            foreach (var item in Items(Get(body, "Members")).OfType<JObject>())
            {
                var userId = Long(Get(item, "UserId")) ?? throw BadRequest("a member needs a UserId");
                if (project.MemberOf(userId) == null) throw BadRequest($"user {userId} is not in project {project.id}");
                var role = Vocabulary(Get(item, "Role"), new[] { "Member", "Owner" }, "Role");
                var list = role == "Owner" ? set.owners : set.contributors;
                if (!set.owners.Contains(userId) && !set.contributors.Contains(userId)) list.Add(userId);
            }
            foreach (var issue in _state.issues.Where(i => set.issueIds.Contains(i.id)))
                Record(issue, c, "IssueSetChanged", new JArray(_state.SetsOf(issue).Select(s => s.id)),
                    new JArray(_state.SetsOf(issue).Select(s => s.id).Append(set.id)));
            _state.issueSets.Add(set);
            return Created(IssueSetJson(set, c));
        }

        // ---------------------------------------------------------------- issues

        private Issue Issue(Call c)
        {
            var project = Project(c, false);
            var issue = Guid.TryParse(c.Args[1], out var id)
                ? _state.issues.FirstOrDefault(i => i.id == id && i.projectId == project.id) : null;
            return issue ?? throw NotFound($"unknown issue {c.Args[1]} in project {project.id}");
        }

        private JObject Permissions(Issue i, Call c)
        {
            var level = LevelOf(Project(c, false), c.User);
            var canEdit = level == "ADMIN" || (level != "VIEWER" && i.ownerUserIds.Contains(c.User.userId));
            return new JObject
            {
                ["canEdit"] = canEdit, ["canEditStatus"] = canEdit || (level != "VIEWER" && i.assigneeUserId == c.User.userId),
                ["canEditAssignee"] = canEdit, ["canComment"] = level != "VIEWER"
            };
        }

        private JObject IssueJson(Issue i, Call c) => new JObject
        {
            ["id"] = i.id, ["issueNumber"] = i.issueNumber, ["title"] = i.title, ["description"] = i.description,
            ["type"] = i.type, ["status"] = i.status, ["priority"] = i.priority, ["dueDate"] = i.dueDate,
            ["archived"] = false, ["assignee"] = UserDetails(i.assigneeUserId),
            ["owners"] = new JArray(i.ownerUserIds.Select(id => UserDetails(id))),
            ["OpenSets"] = new JArray(_state.SetsOf(i).Where(s => s.status == "Open")
                .Select(s => new JObject { ["Id"] = s.id, ["Name"] = s.name })),
            ["Permissions"] = Permissions(i, c),
            ["createdBy"] = Actor(i.createdBy), ["createdOn"] = i.createdOn,
            ["lastModifiedBy"] = Actor(i.lastModifiedBy), ["lastModifiedOn"] = i.lastModifiedOn,
            ["clashMetadata"] = i.clashMetadata, ["firstModelViewpointId"] = i.viewpointIds.FirstOrDefault()
        };

        private Answer QueryIssues(Call c)
        {
            var project = Project(c, false);
            var q = c.Object();
            var me = c.User.userId;
            var statuses = Items(Get(q, "statuses")).Select(t => Vocabulary(t, Statuses, "statuses")).ToList();
            var priorities = Items(Get(q, "priorities")).Select(t => Vocabulary(t, Priorities, "priorities")).ToList();
            var types = Items(Get(q, "types")).Select(t => Vocabulary(t, Types, "types")).ToList();
            var setIds = Items(Get(q, "issueSetIds"))
                .Select(t => Str(t) == null ? (Guid?)null : ParseGuid(t, "issueSetIds")).ToList();
            var assignees = Items(Get(q, "assigneeUserIds")).Select(Long).ToList();
            var ownedByMe = (bool?)Get(q, "ownedByMe") ?? false;
            var overdueBy = Date(Get(q, "overdueByDate"), "overdueByDate");
            var search = Str(Get(q, "searchQuery"))?.Trim();

            var found = _state.issues.Where(i => i.projectId == project.id
                    && (statuses.Count == 0 || statuses.Contains(i.status))
                    && (priorities.Count == 0 || priorities.Contains(i.priority ?? "NoPriority"))
                    && (types.Count == 0 || types.Contains(i.type))
                    && (setIds.Count == 0 || _state.SetsOf(i).Any(s => setIds.Contains(s.id))
                        || (setIds.Contains(null) && !_state.SetsOf(i).Any()))
                    && (assignees.Count == 0 || assignees.Contains(i.assigneeUserId))
                    && (!ownedByMe || i.ownerUserIds.Contains(me))
                    && (overdueBy == null || (i.dueDate < overdueBy && i.status != "Solved" && i.status != "Closed"))
                    && (string.IsNullOrEmpty(search) || new[] { i.title, i.description, i.issueNumber }
                        .Any(t => t != null && t.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)))
                .OrderByDescending(i => long.TryParse(i.issueNumber, out var n) ? n : 0).ToList();

            var size = (int?)Get(q, "pageSize") ?? 0;
            if (size <= 0) size = 20;
            var page = Math.Max(1, (int?)Get(q, "page") ?? 1);
            var target = Str(Get(q, "targetPageIssueId"));
            if (!string.IsNullOrEmpty(target))
            {
                var index = found.FindIndex(i => i.id == ParseGuid(target, "targetPageIssueId"));
                if (index >= 0) page = index / size + 1;
            }
            var metadata = new JObject
            {
                ["number"] = page, ["size"] = size, ["totalElements"] = found.Count,
                ["totalPages"] = (found.Count + size - 1) / size
            };
            var content = new JArray(found.Skip((page - 1) * size).Take(size).Select(i => IssueJson(i, c)));
            return Ok(string.Equals(c.Query["shape"], "legacy", StringComparison.OrdinalIgnoreCase)
                ? new JObject { ["page"] = metadata, ["embedded"] = new JObject { ["issueResourceList"] = content } }
                : new JObject { ["metadata"] = metadata, ["content"] = content });
        }

        private Answer FilterOptions(Call c)
        {
            var project = Project(c, false);
            return Ok(new JObject
            {
                ["assignedUserIds"] = new JArray(_state.issues.Where(i => i.projectId == project.id)
                    .Select(i => i.assigneeUserId).Distinct().OrderBy(id => id ?? long.MaxValue))
            });
        }

        private Answer IssuesByIds(Call c)
        {
            var project = Project(c, false);
            var ids = Items(c.Json()).Select(t => ParseGuid(t, "ids"));
            return Ok(new JArray(ids.Select(id => _state.issues.FirstOrDefault(i => i.id == id && i.projectId == project.id))
                .Where(i => i != null).Select(i => IssueJson(i, c))));
        }

        private Answer CreateIssue(Call c)
        {
            var project = Project(c, true);
            var b = c.Object();
            var id = Get(b, "Id") == null || Str(Get(b, "Id")) == "" ? Guid.Empty : ParseGuid(Get(b, "Id"), "Id");
            if (id == Guid.Empty) id = Guid.NewGuid();
            else if (_state.issues.Any(i => i.id == id)) throw new HttpError(409, "conflict", $"issue {id} exists");
            var now = DateTime.UtcNow;
            var issue = new Issue
            {
                id = id, projectId = project.id, createdBy = c.User.userId, createdOn = now,
                lastModifiedBy = c.User.userId, lastModifiedOn = now, ownerUserIds = { c.User.userId },
                issueNumber = (_state.issues.Where(i => i.projectId == project.id)
                    .Select(i => long.TryParse(i.issueNumber, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString(),
                title = Title(Str(Get(b, "Title"))), description = Description(Str(Get(b, "Description")) ?? ""),
                type = Get(b, "Type") == null ? "Issue" : Vocabulary(Get(b, "Type"), Types, "Type"),
                status = Get(b, "Status") == null ? "Open" : Vocabulary(Get(b, "Status"), Statuses, "Status"),
                priority = Get(b, "Priority") == null ? null : Vocabulary(Get(b, "Priority"), Priorities, "Priority"),
                dueDate = Date(Get(b, "DueDate"), "DueDate"),
                clashMetadata = Get(b, "ClashMetadata")?.DeepClone()
            };
            var assignee = Long(Get(b, "AssigneeUserId"));
            if (assignee != null && assignee != 0) issue.assigneeUserId = AssignableMember(project, assignee.Value);
            var sets = SetsIn(project, Items(Get(b, "IssueSetIds")).Select(t => ParseGuid(t, "IssueSetIds")));
            _state.issues.Add(issue);
            sets.ForEach(s => s.issueIds.Add(issue.id));
            Record(issue, c, "IssueCreated");
            return Created(IssueJson(issue, c));
        }

        private Answer UpdateIssue(Call c)
        {
            var issue = Issue(c);
            var project = Project(c, true);
            var permissions = Permissions(issue, c);
            var b = c.Object();
            void Require(string right, string field)
            {
                if (!(bool)permissions[right]) throw Forbidden($"no right to change {field} of issue {issue.issueNumber}");
            }

            // Validate everything first, then apply, so a refused update changes nothing.
            var title = Title(Str(Get(b, "Title")));
            var description = Description(Str(Get(b, "description")) ?? "");
            var type = Get(b, "type") == null ? issue.type : Vocabulary(Get(b, "type"), Types, "type");
            var status = Get(b, "status") == null ? issue.status : Vocabulary(Get(b, "status"), Statuses, "status");
            var priority = Get(b, "Priority") == null ? null : Vocabulary(Get(b, "Priority"), Priorities, "Priority");
            var dueDate = Date(Get(b, "dueDate"), "dueDate");
            var assignee = Long(Get(b, "assigneeId")) is long a ? AssignableMember(project, a) : (long?)null;
            var sets = Get(b, "issueSetIds") == null ? null
                : SetsIn(project, Items(Get(b, "issueSetIds")).Select(t => ParseGuid(t, "issueSetIds")));
            var setsChanged = sets != null && !new HashSet<IssueSet>(sets).SetEquals(_state.SetsOf(issue));

            if (title != issue.title) Require("canEdit", "the title");
            if (description != issue.description) Require("canEdit", "the description");
            if (type != issue.type) Require("canEdit", "the type");
            if (priority != issue.priority) Require("canEdit", "the priority");
            if (dueDate != issue.dueDate) Require("canEdit", "the due date");
            if (setsChanged) Require("canEdit", "the issue sets");
            if (status != issue.status) Require("canEditStatus", "the status");
            if (assignee != issue.assigneeUserId) Require("canEditAssignee", "the assignee");

            void Changed(string activityType, JToken before, JToken after)
            {
                if (!JToken.DeepEquals(before, after)) Record(issue, c, activityType, before, after);
            }
            Changed("IssueTitleChanged", issue.title, title);
            Changed("IssueDescriptionChanged", issue.description, description);
            Changed("IssueTypeChanged", issue.type, type);
            Changed("IssueStatusChanged", issue.status, status);
            Changed("IssuePriorityChanged", issue.priority, priority);
            Changed("IssueAssigneeChanged", UserDetails(issue.assigneeUserId), UserDetails(assignee));
            Changed("IssueDueDateChanged", issue.dueDate, dueDate);
            if (setsChanged)
                Record(issue, c, "IssueSetChanged", new JArray(_state.SetsOf(issue).Select(s => s.id)), new JArray(sets.Select(s => s.id)));
            (issue.title, issue.description, issue.type, issue.status) = (title, description, type, status);
            (issue.priority, issue.dueDate, issue.assigneeUserId) = (priority, dueDate, assignee);
            if (sets != null)
            {
                foreach (var set in _state.SetsOf(issue).ToList()) set.issueIds.Remove(issue.id);
                sets.ForEach(s => s.issueIds.Add(issue.id));
            }
            issue.lastModifiedBy = c.User.userId;
            issue.lastModifiedOn = DateTime.UtcNow;
            return Ok(IssueJson(issue, c));
        }

        private List<IssueSet> SetsIn(Project project, IEnumerable<Guid> ids) => ids.Distinct().Select(id =>
            _state.issueSets.FirstOrDefault(s => s.id == id && s.projectId == project.id)
            ?? throw BadRequest($"issue set {id} is not in project {project.id}")).ToList();

        private static string Title(string title)
        {
            title = title?.Trim();
            if (string.IsNullOrEmpty(title) || title.Length > 255) throw BadRequest("Title must have 1 to 255 characters");
            return title;
        }

        private static string Description(string description) =>
            description != null && description.Length > 1000
                ? throw BadRequest("description is longer than 1000 characters") : description;

        private static JArray SubjectsJson(IEnumerable<Subject> subjects) => new JArray(subjects.Select(s =>
            new JObject { ["modelStackId"] = s.modelStackId, ["modelRevisionId"] = s.modelRevisionId }));

        /// <summary>Adds an activity of the calling user to the issue's history.</summary>
        private void Record(Issue issue, Call c, string type, JToken before = null, JToken after = null)
        {
            var agent = (c.Request.UserAgent ?? "").Split(' ')[0].Split('/');
            issue.activities.Add(new JObject
            {
                ["Id"] = Guid.NewGuid(), ["IssueId"] = issue.id, ["ProjectId"] = issue.projectId, ["Type"] = type,
                ["CreatedBy"] = Actor(c.User.userId), ["CreatedOn"] = DateTime.UtcNow,
                ["UserAgent"] = new JObject { ["name"] = agent[0], ["version"] = agent.Length > 1 ? agent[1] : null },
                ["Payload"] = new JObject { ["Before"] = before, ["After"] = after }
            });
        }

        private Answer UpdateSubjects(Call c)
        {
            var issue = Issue(c);
            var project = Project(c, true);
            if (!(bool)Permissions(issue, c)["canEdit"]) throw Forbidden("no right to change the models of this issue");
            var subjects = new List<Subject>();
            foreach (var item in Items(c.Json()).OfType<JObject>())
            {
                var stackId = Str(Get(item, "modelStackId"));
                var revisionId = Str(Get(item, "modelRevisionId"));
                var stack = _state.modelStacks.FirstOrDefault(s => s.id == stackId && s.projectId == project.id)
                            ?? throw BadRequest($"model stack {stackId} is not in project {project.id}");
                if (revisionId != null && stack.revisions.All(r => r.id != revisionId))
                    throw BadRequest($"revision {revisionId} is not in model stack {stackId}");
                if (subjects.All(s => s.modelStackId != stackId))
                    subjects.Add(new Subject { modelStackId = stackId, modelRevisionId = revisionId });
            }
            var added = subjects.Where(s => issue.subjects.All(o => o.modelStackId != s.modelStackId)).ToList();
            var removed = issue.subjects.Where(o => subjects.All(s => s.modelStackId != o.modelStackId)).ToList();
            if (added.Count > 0) Record(issue, c, "IssueRelatedModelAdded", null, SubjectsJson(added));
            if (removed.Count > 0) Record(issue, c, "IssueRelatedModelRemoved", null, SubjectsJson(removed));
            issue.subjects = subjects;
            issue.lastModifiedBy = c.User.userId;
            issue.lastModifiedOn = DateTime.UtcNow;
            return Ok(SubjectsJson(issue.subjects));
        }

        private string StoreViewpoint(Project project, JToken viewpoint)
        {
            if (!(viewpoint is JObject)) throw BadRequest("a viewpoint is a JSON object");
            var id = Guid.NewGuid().ToString();
            _state.viewpoints[project.id + "/" + id] = viewpoint;
            return id;
        }

        private Answer AddViewpoint(Call c)
        {
            var issue = Issue(c);
            if (!(bool)Permissions(issue, c)["canEdit"]) throw Forbidden("no right to add viewpoints to this issue");
            var viewpoint = Get(c.Object(), "viewpoint") as JObject ?? throw BadRequest("viewpoint is required");
            var viewpointId = Str(Get(viewpoint, "viewpointId"));
            if (viewpointId == null || !_state.viewpoints.ContainsKey(issue.projectId + "/" + viewpointId))
                throw BadRequest("unknown viewpointId " + viewpointId);
            issue.viewpointIds.Add(viewpointId);
            return Created(new JObject
                { ["id"] = Guid.NewGuid(), ["type"] = Str(Get(viewpoint, "type")) ?? "MODEL", ["viewpointId"] = viewpointId });
        }

        private JObject CommentJson(Comment m) => new JObject
            { ["Id"] = m.id, ["Text"] = m.text, ["CreatedOn"] = m.createdOn, ["CreatedBy"] = Actor(m.createdBy) };

        private Answer AddComment(Call c)
        {
            var issue = Issue(c);
            if (!(bool)Permissions(issue, c)["canComment"]) throw Forbidden("no right to comment on this issue");
            var text = Str(Get(c.Object(), "comment"))?.Trim();
            if (string.IsNullOrEmpty(text)) throw BadRequest("comment is empty");
            var comment = new Comment { text = text, createdBy = c.User.userId, createdOn = DateTime.UtcNow };
            issue.comments.Add(comment);
            return Created(CommentJson(comment));
        }

        // ---------------------------------------------------------------- model stacks

        private JObject RevisionJson(Revision r, ModelStack s) => new JObject
        {
            ["id"] = r.id, ["modelStackId"] = s.id, ["fileName"] = r.fileName, ["size"] = r.size,
            ["versionNumber"] = r.versionNumber, ["uploadedOn"] = r.uploadedOn,
            ["uploadedBy"] = UserJson(_state.FindUser(r.uploadedBy), null), ["projectWide"] = r.projectWide,
            ["accessControlList"] = new JArray(new[] { (r.uploadedBy, "ADMIN") }
                .Concat(r.sharedWith.Select(id => (id, "EDITOR")))
                .Select(e => new JObject { ["userInfo"] = UserJson(_state.FindUser(e.Item1), null), ["accessLevel"] = e.Item2 }))
        };

        private JObject StackJson(ModelStack s, User me)
        {
            var visible = s.revisions.Where(r => r.VisibleTo(me.userId)).OrderBy(r => r.versionNumber).ToList();
            var current = visible.LastOrDefault();
            return new JObject
            {
                ["id"] = s.id, ["name"] = s.name,
                ["documentMetadata"] = new JObject
                {
                    ["documentNumber"] = s.documentNumber, ["title"] = s.name, ["discipline"] = s.discipline,
                    ["revision"] = current?.versionNumber.ToString(CultureInfo.InvariantCulture)
                },
                ["currentRevision"] = current?.id,
                ["revisions"] = new JArray(visible.Select(r => RevisionJson(r, s)))
            };
        }

        private ModelStack Stack(Call c, Project project) =>
            _state.modelStacks.FirstOrDefault(s => s.id == c.Args[1] && s.projectId == project.id)
            ?? throw NotFound($"unknown model stack {c.Args[1]} in project {project.id}");

        private Answer UploadRevision(Call c)
        {
            var project = Project(c, true);
            var stack = Stack(c, project);
            var content = MultipartFile(c.Body, c.Request.ContentType ?? "");
            var fileName = (c.Query["fileName"] ?? "").Split('/', '\\').Last().Trim();
            if (fileName == "") throw BadRequest("fileName is required");
            if (content == null || content.Length == 0) throw BadRequest("the uploaded file is empty");
            var revision = new Revision
            {
                id = "rev-" + Guid.NewGuid().ToString("N"), fileName = fileName, size = content.Length,
                versionNumber = stack.revisions.Select(r => r.versionNumber).DefaultIfEmpty(0).Max() + 1,
                uploadedBy = c.User.userId, uploadedOn = DateTime.UtcNow,
                projectWide = bool.TryParse(c.Query["projectWide"], out var wide) && wide
            };
            stack.revisions.Add(revision);
            return Created(RevisionJson(revision, stack));
        }

        private Answer ShareRevision(Call c)
        {
            var project = Project(c, true);
            var stack = Stack(c, project);
            var revision = stack.revisions.FirstOrDefault(r => r.id == c.Args[2] && r.VisibleTo(c.User.userId))
                           ?? throw NotFound($"unknown model revision {c.Args[2]} in model stack {stack.id}");
            if (revision.uploadedBy != c.User.userId && LevelOf(project, c.User) != "ADMIN")
                throw Forbidden("only the uploader or a project admin shares a revision");
            var userIds = Items(Get(c.Object(), "userIds")).Select(t => Long(t) ?? throw BadRequest("null user id")).ToList();
            foreach (var id in userIds.Where(id => project.MemberOf(id) == null))
                throw BadRequest($"user {id} is not in project {project.id}");
            revision.sharedWith.AddRange(userIds.Distinct().Where(id => id != revision.uploadedBy && !revision.sharedWith.Contains(id)));
            return Ok(RevisionJson(revision, stack));
        }

        /// <summary>The bytes of the first part of a multipart/form-data body that has a filename; null when none has.</summary>
        private static byte[] MultipartFile(byte[] body, string contentType)
        {
            var boundaryParameter = contentType.Split(';').Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                ?? throw BadRequest("multipart body without boundary");
            var delimiter = Encoding.ASCII.GetBytes("--" + boundaryParameter.Substring(9).Trim('"'));
            var nextDelimiter = Encoding.ASCII.GetBytes("\r\n").Concat(delimiter).ToArray();
            var position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                var headersStart = position + delimiter.Length;
                if (headersStart + 2 > body.Length || (body[headersStart] == '-' && body[headersStart + 1] == '-')) break;
                var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headersStart);
                var next = headersEnd < 0 ? -1 : IndexOf(body, nextDelimiter, headersEnd + 4);
                if (next < 0) throw BadRequest("malformed multipart body");
                if (Encoding.UTF8.GetString(body, headersStart, headersEnd - headersStart).Contains("filename=\""))
                    return body.Skip(headersEnd + 4).Take(next - headersEnd - 4).ToArray();
                position = next + 2;
            }
            return null;
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int start)
        {
            for (var i = start; i <= haystack.Length - needle.Length; i++)
            {
                var j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        // ---------------------------------------------------------------- JSON input helpers

        private static JToken Get(JObject o, string name)
        {
            var value = o.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return value == null || value.Type == JTokenType.Null ? null : value;
        }

        private static IEnumerable<JToken> Items(JToken t) =>
            t == null ? Enumerable.Empty<JToken>() : t is JArray a ? a : throw BadRequest("a list was expected");

        private static string Str(JToken t) =>
            t == null || t.Type == JTokenType.Null ? null : t is JValue ? (string)t : throw BadRequest("not a value: " + t);

        private static long? Long(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null) return null;
            return long.TryParse((string)t, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n)
                ? n : throw BadRequest("not a number: " + t);
        }

        private static Guid ParseGuid(JToken t, string field) =>
            Guid.TryParse(Str(t), out var g) ? g : throw BadRequest($"{field}: not an id: {t}");

        private static DateTime? Date(JToken t, string field)
        {
            var text = Str(t);
            if (string.IsNullOrEmpty(text)) return null;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d)
                ? d : throw BadRequest($"{field}: not a date: {text}");
        }

        /// <summary>A name (any case) or the number in the order of the Common enum; answers the name.</summary>
        private static string Vocabulary(JToken t, string[] names, string field)
        {
            if (t?.Type == JTokenType.Integer && (long)t >= 0 && (long)t < names.Length) return names[(long)t];
            var text = Str(t);
            return names.FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase))
                   ?? throw BadRequest($"{field}: unknown value {t}; known: {string.Join(", ", names)}");
        }

        // ---------------------------------------------------------------- small types

        private sealed class Route
        {
            private readonly string[] _segments;

            public Route(string method, string path, bool needsUser, Func<Call, Answer> handler)
            {
                (Method, NeedsUser, Handler) = (method, needsUser, handler);
                _segments = path.Split('/');
            }

            public string Method { get; }
            public bool NeedsUser { get; }
            public Func<Call, Answer> Handler { get; }

            /// <summary>The values of the {} segments, or null when the path does not match.</summary>
            public string[] Match(string[] segments)
            {
                if (segments.Length != _segments.Length) return null;
                var args = new List<string>();
                for (var i = 0; i < segments.Length; i++)
                {
                    if (_segments[i] == "{}") args.Add(Uri.UnescapeDataString(segments[i]));
                    else if (!string.Equals(_segments[i], segments[i], StringComparison.OrdinalIgnoreCase)) return null;
                }
                return args.ToArray();
            }
        }

        private sealed class Call
        {
            public Call(HttpListenerRequest request, byte[] body) => (Request, Body) = (request, body);

            public HttpListenerRequest Request { get; }
            public byte[] Body { get; }
            public string[] Args { get; set; }
            public User User { get; set; }
            public NameValueCollection Query => Request.QueryString;
            public string Text => Encoding.UTF8.GetString(Body);

            public JToken Json()
            {
                try
                {
                    using (var reader = new JsonTextReader(new StringReader(Text)) { DateParseHandling = DateParseHandling.None })
                        return JToken.ReadFrom(reader);
                }
                catch (JsonException e)
                {
                    throw BadRequest("the body is not JSON: " + e.Message);
                }
            }

            public JObject Object() => Json() as JObject ?? throw BadRequest("a JSON object was expected");
        }

        private sealed class Answer
        {
            public Answer(int status, JToken body) => (Status, Body) = (status, body);
            public int Status { get; }
            public JToken Body { get; }
            public byte[] Raw { get; set; }
            public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        }

        private sealed class HttpError : Exception
        {
            public HttpError(int status, string code, string message, bool oauth = false) : base(message)
                => (Status, Code, OAuth) = (status, code, oauth);
            public int Status { get; }
            public string Code { get; }
            public bool OAuth { get; }
        }

        private sealed class Grant
        {
            public Grant(User user, string clientId, DateTime expiresAt) => (User, ClientId, ExpiresAt) = (user, clientId, expiresAt);
            public User User { get; }
            public string ClientId { get; }
            public DateTime ExpiresAt { get; }
            public string Challenge { get; set; }
            public string RedirectUri { get; set; }
        }
    }
}
