// Part of the Calvarix stand-in (see CalvarixServer.cs): the OpenCDE foundation and Documents API 1.0 routes, with the
// "CDE UI" pages the browser visits, and the documents they store (in memory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CalvarixStub
{
    /// <summary>A document kept by the OpenCDE Documents API, in the project (server context) it was uploaded to.</summary>
    public sealed class OpenCdeDocument
    {
        public string Id { get; set; }
        public long ProjectId { get; set; }
        public List<OpenCdeVersion> Versions { get; set; } = new List<OpenCdeVersion>();
    }

    public sealed class OpenCdeVersion
    {
        public int Index { get; set; }
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        public long UploadedBy { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public sealed partial class CalvarixServer
    {
        private const long MaxUploadSize = 1L << 30;
        private readonly List<OpenCdeDocument> _documents = new List<OpenCdeDocument>();
        private readonly Dictionary<string, CdeUpload> _uploads = new Dictionary<string, CdeUpload>();
        private readonly Dictionary<string, CdeSelection> _selections = new Dictionary<string, CdeSelection>();
        private TcpListener _tlsListener;
        private int _tlsBackPort = -1;

        /// <summary>Size of the parts the upload instructions cut a file into.</summary>
        public int OpenCdePartSize { get; set; } = 5 << 20;

        /// <summary>When set, the user cancels in the CDE UI: its pages answer user_cancelled_upload/selection=true.</summary>
        public bool OpenCdeUserCancels { get; set; }

        /// <summary>The documents stored so far (a snapshot).</summary>
        public IReadOnlyList<OpenCdeDocument> OpenCdeDocuments
        {
            get
            {
                lock (_gate)
                    return _documents.Select(d => new OpenCdeDocument
                        { Id = d.Id, ProjectId = d.ProjectId, Versions = d.Versions.ToList() }).ToList();
            }
        }

        /// <summary>
        /// The self-signed certificate of the TLS port (CN localhost, IP 127.0.0.1), localhost.pfx beside this assembly;
        /// localhost.pem beside it holds the certificate alone, for curl's CURL_CA_BUNDLE.
        /// </summary>
        public static X509Certificate2 TlsCertificate => new X509Certificate2(Path.Combine(AssemblyFolder, "localhost.pfx"), "");

        public static string TlsCertificatePemFile => Path.Combine(AssemblyFolder, "localhost.pem");

        /// <summary>
        /// Serves every route over TLS too, on https://127.0.0.1:port (call after Start; Stop ends it). The OpenCDE
        /// client always calls https://host on 443. An SslStream with TlsCertificate takes each connection and hands
        /// its bytes on to a plain port of this server's listener, whose requests answer with https URLs.
        /// </summary>
        public void AddTlsPort(int port = 443)
        {
            var certificate = TlsCertificate;
            var tls = new TcpListener(IPAddress.Loopback, port);
            tls.Start();
            _tlsBackPort = FindFreePort();
            _listener.Prefixes.Add($"http://127.0.0.1:{_tlsBackPort}/");
            _tlsListener = tls;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await tls.AcceptTcpClientAsync().ConfigureAwait(false);
                    }
                    catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                    {
                        return;
                    }
                    _ = Task.Run(() => ForwardTls(client, certificate));
                }
            });
        }

        private async Task ForwardTls(TcpClient client, X509Certificate2 certificate)
        {
            using (client)
            using (var back = new TcpClient())
            {
                try
                {
                    var secure = new SslStream(client.GetStream());
                    await secure.AuthenticateAsServerAsync(certificate, false,
                        SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false).ConfigureAwait(false);
                    await back.ConnectAsync(IPAddress.Loopback, _tlsBackPort).ConfigureAwait(false);
                    var plain = back.GetStream();
                    await Task.WhenAny(secure.CopyToAsync(plain), plain.CopyToAsync(secure)).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is IOException || ex is AuthenticationException || ex is SocketException
                                           || ex is ObjectDisposedException)
                {
                    // The client went away or refused the certificate.
                }
            }
        }

        private string Base(Call c) => c.Request.LocalEndPoint.Port == _tlsBackPort
            ? "https://" + c.Request.Headers["Host"]
            : c.Request.Url.GetLeftPart(UriPartial.Authority);

        private Answer FoundationVersions(Call c) => Ok(new JObject
        {
            ["versions"] = new JArray(new JObject
            {
                ["api_id"] = "documents", ["version_id"] = "1.0", ["detailed_version"] = "1.0.0",
                ["api_base_url"] = Base(c) + "/documents/1.0"
            })
        });

        // ---------------------------------------------------------------- upload

        private Answer StartUpload(Call c)
        {
            var body = c.Object();
            var upload = new CdeUpload { Id = NewSecret(), User = c.User, Callback = Callback(body), ServerContext = Str(Get(body, "server_context")) };
            foreach (var file in Items(Get(body, "files")).OfType<JObject>())
            {
                var f = new CdeUploadFile
                {
                    Id = Str(Get(file, "session_file_id")), FileName = Str(Get(file, "file_name")),
                    DocumentId = Str(Get(file, "document_id"))
                };
                if (string.IsNullOrEmpty(f.Id) || string.IsNullOrEmpty(f.FileName) || upload.Files.Any(o => o.Id == f.Id))
                    throw BadRequest("every file needs a distinct session_file_id and a file_name");
                if (f.DocumentId != null) Document(f.DocumentId, c.User);
                upload.Files.Add(f);
            }
            if (upload.Files.Count == 0) throw BadRequest("files: none given");
            _uploads[upload.Id] = upload;
            // Sessions here never expire: expires_in only echoes what the client sent in its
            // callback object. Under the OpenCDE Documents API, the expires_in a server returns
            // bounds how long upload_ui_url stays valid.
            return Ok(new JObject
            {
                ["upload_ui_url"] = Base(c) + "/documents/1.0/upload-ui/" + upload.Id,
                ["expires_in"] = Get(body, "callback")?["expires_in"], ["max_size_in_bytes"] = MaxUploadSize
            });
        }

        /// <summary>The CDE UI's upload page: the user takes the project asked for (else their first) and confirms.</summary>
        private Answer UploadUi(Call c)
        {
            var upload = _uploads.TryGetValue(c.Args[0], out var u) ? u : throw NotFound("unknown upload session");
            if (OpenCdeUserCancels) return Redirect(WithQuery(upload.Callback, "user_cancelled_upload", "true"));
            upload.ProjectId = ChooseProject(upload.User, upload.ServerContext, true);
            return Redirect(WithQuery(upload.Callback, "upload_documents_url", Base(c) + "/documents/1.0/upload-sessions/" + upload.Id));
        }

        private Answer UploadInstructions(Call c)
        {
            var upload = Upload(c);
            if (upload.ProjectId == 0) throw BadRequest("the upload was not confirmed in the CDE UI");
            var documents = new JArray();
            foreach (var details in Items(Get(c.Object(), "files")).OfType<JObject>())
            {
                var f = upload.Files.FirstOrDefault(o => o.Id == Str(Get(details, "session_file_id")))
                        ?? throw BadRequest("unknown session_file_id " + Get(details, "session_file_id"));
                f.Size = Long(Get(details, "size_in_bytes")) ?? -1;
                if (f.Size < 0 || f.Size > MaxUploadSize) throw BadRequest($"size_in_bytes of {f.Id}: 0..{MaxUploadSize}");
                var boundary = "----cde" + NewSecret();
                f.Prefix = Encoding.UTF8.GetBytes($"--{boundary}\r\nContent-Disposition: form-data; name=\"file\"; " +
                                                  $"filename=\"{f.FileName}\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                f.Suffix = Encoding.UTF8.GetBytes($"\r\n--{boundary}--\r\n");
                f.Parts = new byte[(f.Size + OpenCdePartSize - 1) / OpenCdePartSize][];
                f.State = "instructed";
                var fileUrl = $"{Base(c)}/documents/1.0/upload-sessions/{upload.Id}/files/{Uri.EscapeDataString(f.Id)}";
                documents.Add(new JObject
                {
                    ["session_file_id"] = f.Id,
                    ["upload_file_parts"] = new JArray(Enumerable.Range(0, f.Parts.Length).Select(i =>
                    {
                        var (start, end) = PartRange(f, i);
                        return new JObject
                        {
                            ["url"] = fileUrl + "/parts/" + i, ["http_method"] = "PUT", ["include_authorization"] = true,
                            ["additional_headers"] = new JObject { ["values"] = new JArray(
                                new JObject { ["name"] = "Content-Type", ["value"] = "multipart/form-data; boundary=" + boundary },
                                new JObject { ["name"] = "Content-Length", ["value"] = (f.Prefix.Length + end - start + 1 + f.Suffix.Length).ToString() }) },
                            ["multipart_form_data"] = new JObject { ["prefix"] = f.Prefix, ["suffix"] = f.Suffix },
                            ["content_range_start"] = start, ["content_range_end"] = end
                        };
                    })),
                    ["upload_completion"] = new JObject { ["url"] = fileUrl + "/completion" },
                    ["upload_cancellation"] = new JObject { ["url"] = fileUrl + "/cancellation" }
                });
            }
            return Ok(new JObject { ["server_context"] = upload.ProjectId.ToString(), ["upload_context"] = upload.Id, ["documents_to_upload"] = documents });
        }

        /// <summary>A part's body is the instructions' prefix, the file bytes start..end, then the suffix.</summary>
        private Answer UploadPart(Call c)
        {
            var f = UploadFile(c);
            var index = int.TryParse(c.Args[2], out var i) && i >= 0 && i < f.Parts.Length ? i : throw NotFound("unknown part " + c.Args[2]);
            var (start, end) = PartRange(f, index);
            var length = (int)(end - start + 1);
            var body = c.Body;
            if (body.Length != f.Prefix.Length + length + f.Suffix.Length || !body.Take(f.Prefix.Length).SequenceEqual(f.Prefix)
                || !body.Skip(f.Prefix.Length + length).SequenceEqual(f.Suffix))
                throw BadRequest($"part {index} must be the multipart prefix, bytes {start}..{end} and the suffix");
            f.Parts[index] = body.Skip(f.Prefix.Length).Take(length).ToArray();
            return Ok(new JObject { ["part"] = index, ["size_in_bytes"] = length });
        }

        private Answer CompleteUpload(Call c)
        {
            var upload = Upload(c);
            var f = UploadFile(c);
            var missing = Array.FindIndex(f.Parts, p => p == null);
            if (missing >= 0) throw BadRequest("part " + missing + " was not uploaded");
            var document = f.DocumentId != null ? Document(f.DocumentId, c.User) : new OpenCdeDocument { Id = Guid.NewGuid().ToString(), ProjectId = upload.ProjectId };
            if (f.DocumentId == null) _documents.Add(document);
            var version = new OpenCdeVersion
            {
                Index = document.Versions.Count + 1, FileName = f.FileName, Content = f.Parts.SelectMany(p => p).ToArray(),
                UploadedBy = c.User.userId, CreatedOn = DateTime.UtcNow
            };
            document.Versions.Add(version);
            f.State = "completed";
            f.Parts = null;
            return Ok(VersionJson(c, document, version));
        }

        private Answer CancelUpload(Call c)
        {
            var f = UploadFile(c);
            f.State = "cancelled";
            f.Parts = null;
            return new Answer(204, null);
        }

        private CdeUpload Upload(Call c)
        {
            var upload = _uploads.TryGetValue(c.Args[0], out var u) ? u : throw NotFound("unknown upload session");
            return upload.User == c.User ? upload : throw Forbidden("the upload session is another user's");
        }

        private CdeUploadFile UploadFile(Call c)
        {
            var f = Upload(c).Files.FirstOrDefault(o => o.Id == c.Args[1]) ?? throw NotFound("unknown session file " + c.Args[1]);
            return f.State == "instructed" ? f : throw BadRequest($"file {f.Id} is {f.State ?? "without instructions"}");
        }

        private (long start, long end) PartRange(CdeUploadFile f, int index) =>
            ((long)index * OpenCdePartSize, Math.Min(f.Size, (long)(index + 1) * OpenCdePartSize) - 1);

        // ---------------------------------------------------------------- selection and download

        private Answer StartSelection(Call c)
        {
            var body = c.Object();
            var selection = new CdeSelection
            {
                Id = NewSecret(), User = c.User, Callback = Callback(body), ServerContext = Str(Get(body, "server_context")),
                Extensions = Items(Get(body, "supported_file_extensions")).Select(e => "." + Str(e).TrimStart('.')).ToList()
            };
            _selections[selection.Id] = selection;
            // As with uploads, this selection session never expires, and expires_in merely echoes
            // the client's own value.
            return Ok(new JObject
            {
                ["select_documents_url"] = Base(c) + "/documents/1.0/select-ui/" + selection.Id,
                ["expires_in"] = Get(body, "callback")?["expires_in"]
            });
        }

        /// <summary>
        /// The CDE UI's selection page: in the project asked for (else the user's first) the user picks the latest
        /// version of every document of a supported extension; with none there, the user cancels.
        /// </summary>
        private Answer SelectionUi(Call c)
        {
            var selection = _selections.TryGetValue(c.Args[0], out var s) ? s : throw NotFound("unknown selection session");
            selection.ProjectId = ChooseProject(selection.User, selection.ServerContext, false);
            selection.Documents = _documents.Where(d => d.ProjectId == selection.ProjectId && (selection.Extensions.Count == 0
                || selection.Extensions.Contains(Path.GetExtension(d.Versions.Last().FileName), StringComparer.OrdinalIgnoreCase))).ToList();
            if (OpenCdeUserCancels || selection.Documents.Count == 0)
                return Redirect(WithQuery(selection.Callback, "user_cancelled_selection", "true"));
            return Redirect(WithQuery(selection.Callback, "selected_documents_url", Base(c) + "/documents/1.0/selections/" + selection.Id));
        }

        private Answer SelectedDocuments(Call c)
        {
            var selection = _selections.TryGetValue(c.Args[0], out var s) && s.User == c.User ? s : throw NotFound("unknown selection");
            if (selection.Documents == null) throw BadRequest("nothing was selected in the CDE UI");
            return Ok(new JObject
            {
                ["server_context"] = selection.ProjectId.ToString(),
                ["documents"] = new JArray(selection.Documents.Select(d => VersionJson(c, d, d.Versions.Last())))
            });
        }

        private Answer Download(Call c)
        {
            var document = Document(c.Args[0], c.User);
            var version = int.TryParse(c.Args[1], out var i) && i >= 1 && i <= document.Versions.Count
                ? document.Versions[i - 1] : throw NotFound("unknown version " + c.Args[1]);
            return new Answer(200, null) { Raw = version.Content };
        }

        /// <summary>A document version; of its links the client follows the download alone, the one served.</summary>
        private JObject VersionJson(Call c, OpenCdeDocument d, OpenCdeVersion v)
        {
            return new JObject
            {
                ["links"] = new JObject
                {
                    ["document_version_download"] = new JObject { ["url"] = $"{Base(c)}/documents/1.0/documents/{d.Id}/versions/{v.Index}/download" }
                },
                ["version_number"] = v.Index.ToString(), ["version_index"] = v.Index, ["creation_date"] = v.CreatedOn,
                ["title"] = Path.GetFileNameWithoutExtension(v.FileName),
                ["file_description"] = new JObject { ["name"] = v.FileName, ["size_in_bytes"] = v.Content.Length },
                ["document_id"] = d.Id
            };
        }

        private OpenCdeDocument Document(string id, User user)
        {
            var document = _documents.FirstOrDefault(d => d.Id == id) ?? throw NotFound("unknown document " + id);
            return _state.projects.Any(p => p.id == document.ProjectId && p.MemberOf(user.userId) != null)
                ? document : throw Forbidden("not a member of the document's project");
        }

        private long ChooseProject(User user, string serverContext, bool write)
        {
            var projects = _state.projects.Where(p => p.MemberOf(user.userId) != null && (!write || LevelOf(p, user) != "VIEWER")).ToList();
            return (projects.FirstOrDefault(p => p.id.ToString() == serverContext) ?? projects.FirstOrDefault()
                    ?? throw Forbidden("no project to " + (write ? "upload to" : "select from"))).id;
        }

        private static string Callback(JObject body)
        {
            var url = Str(Get(Get(body, "callback") as JObject ?? new JObject(), "url"));
            return Uri.IsWellFormedUriString(url, UriKind.Absolute) ? url : throw BadRequest("callback.url is missing or not absolute");
        }

        private static Answer Redirect(string location)
        {
            var answer = new Answer(302, null);
            answer.Headers["Location"] = location;
            return answer;
        }

        private sealed class CdeUpload
        {
            public string Id, Callback, ServerContext;
            public User User;
            public long ProjectId;
            public List<CdeUploadFile> Files = new List<CdeUploadFile>();
        }

        private sealed class CdeUploadFile
        {
            public string Id, FileName, DocumentId, State;
            public long Size;
            public byte[] Prefix, Suffix;
            public byte[][] Parts;
        }

        private sealed class CdeSelection
        {
            public string Id, Callback, ServerContext;
            public User User;
            public long ProjectId;
            public List<string> Extensions;
            public List<OpenCdeDocument> Documents;
        }
    }
}
