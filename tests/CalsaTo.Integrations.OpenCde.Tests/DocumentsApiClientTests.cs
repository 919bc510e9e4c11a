/*
 * Drives the Documents API client through whole exports and imports against the test server that
 * OpenCdeSession sets up, then checks both what the client returns and what the server stored or
 * logged. Uploads go in 16 KiB parts, the session's part size, so the expected part counts follow
 * from the file sizes. The server log, matched with regexes, shows which requests were made and
 * their status codes. Each test opens its own session and disposes it, which deletes its temporary
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.IO;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.OpenCde.DocumentsApi;
using Xunit;

namespace CalsaTo.Integrations.OpenCde.Tests
{
    /// <summary>
    /// The Documents API client as the export and import workflows use it (DocumentsApiHelper.GetDocumentsApiClient),
    /// against the server replacement, with the CDE UI's browser steps through the browser stand-in.
    /// </summary>
    public class DocumentsApiClientTests
    {
        /// <summary>
        /// Each path becomes a file to upload under its own file name, with upload ids "1", "2",
        /// ... taken from its position in the list.
        /// </summary>
        private static List<DocumentFile> Files(params string[] paths) => paths.Select((path, index) => new DocumentFile
        {
            FileName = path, RemoteBaseFileNameOverride = Path.GetFileName(path), UploadFileId = (index + 1).ToString()
        }).ToList();

        [Fact]
        public async Task Export_UploadsTwoFilesInPartsAndTheServerHoldsThem()
        {
            using (var session = new OpenCdeSession())
            {
                // With 16,384-byte parts, 100,000 bytes need 7 parts (6 × 16,384 = 98,304 falls
                // short) and 40,000 bytes need 3, which the part count below checks as 7 + 3.
                var model = session.WriteFile("Riverside.nwd", 100_000);
                var site = session.WriteFile("Riverside site.ifc", 40_000);
                // The lock keeps the list whole if the client reports progress from more than one
                // thread.
                var progress = new List<float>();

                var versions = await session.Helper.GetDocumentsApiClient().UploadDocumentsAsync(Files(model, site),
                    OpenCdeSession.Riverside, (sender, e) => { lock (progress) progress.Add(e.ProgressPercentage); });

                Assert.Equal(OpenCdeSession.Riverside, versions.ServerContext);
                Assert.Equal(new[] { "Riverside.nwd", "Riverside site.ifc" }, versions.Versions.Select(v => v.FileDescription.Name));
                var stored = session.Server.OpenCdeDocuments;
                // The server holds one document per returned version, in the same order and under
                // the same ids.
                Assert.Equal(versions.Versions.Select(v => v.DocumentId), stored.Select(d => d.Id));
                Assert.All(stored, d => Assert.Equal(1001, d.ProjectId));
                // Each document has a single version whose bytes equal the local file, so the
                // parts were joined in order.
                Assert.Equal(new[] { File.ReadAllBytes(model), File.ReadAllBytes(site) }, stored.Select(d => d.Versions.Single().Content));
                Assert.All(stored, d => Assert.Equal(101, d.Versions.Single().UploadedBy));
                Assert.Equal(7 + 3, Regex.Matches(session.ServerLog, @"PUT \S+/parts/\d+ -> 200").Count);
                Assert.Equal(100f, progress.Max());
            }
        }

        [Fact]
        public async Task Export_CancelledDuringTheTransferStopsAndCancelsTheUploadOnTheServer()
        {
            using (var session = new OpenCdeSession())
            {
                // 300,000 bytes take 19 parts of 16,384, so the range 1 to 18 below means the
                // upload started but stopped before every part was sent.
                var model = session.WriteFile("Riverside.nwd", 300_000);
                var cancellation = new CancellationTokenSource();

                // The first progress report cancels the token; ThrowsAnyAsync also accepts types
                // derived from OperationCanceledException.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => session.Helper.GetDocumentsApiClient()
                    .UploadDocumentsAsync(Files(model), OpenCdeSession.Riverside, (sender, e) => cancellation.Cancel(), cancellation.Token));

                // Cancelling leaves no document on the server, and the client ends the upload
                // there with a cancellation request answered 204.
                Assert.Empty(session.Server.OpenCdeDocuments);
                Assert.Contains("/files/1/cancellation -> 204", session.ServerLog);
                Assert.InRange(Regex.Matches(session.ServerLog, @"PUT \S+/parts/\d+ -> 200").Count, 1, 18);
            }
        }

        [Fact]
        public async Task Import_DownloadsTheSelectedDocumentsIntoTheFolderAsUploaded()
        {
            using (var session = new OpenCdeSession())
            {
                var model = session.WriteFile("Riverside.nwd", 50_000);
                var site = session.WriteFile("Riverside site.ifc", 20_000);
                await session.Helper.GetDocumentsApiClient().UploadDocumentsAsync(Files(model, site), OpenCdeSession.Riverside);
                var folder = Directory.CreateDirectory(Path.Combine(session.Folder, "downloads")).FullName;
                // A file with the first document's name is already in the folder, so the name
                // generator must pick the indexed "Riverside (1).nwd", and this file must stay
                // untouched.
                File.WriteAllText(Path.Combine(folder, "Riverside.nwd"), "kept");

                // The name generator of AbstractDocumentsApiImporter: a clean name in the folder, indexed when taken.
                var (selected, names) = await session.Helper.GetDocumentsApiClient().DownloadDocumentsAsync(
                    OpenCdeSession.Riverside, new List<string> { ".nwd", ".ifc" },
                    version => IOUtils.GetIndexedAvailableFilePath(
                        Path.Combine(folder, IOUtils.ReplaceInvalidCharsInFileName(version.FileDescription.Name))));

                Assert.Equal(OpenCdeSession.Riverside, selected.ServerContext);
                // The returned names pair with the selection in order, so each downloaded file can
                // be compared with its source.
                Assert.Equal(new[] { Path.Combine(folder, "Riverside (1).nwd"), Path.Combine(folder, "Riverside site.ifc") }, names);
                Assert.Equal(File.ReadAllBytes(model), File.ReadAllBytes(names[0]));
                Assert.Equal(File.ReadAllBytes(site), File.ReadAllBytes(names[1]));
                Assert.Equal("kept", File.ReadAllText(Path.Combine(folder, "Riverside.nwd")));
            }
        }

        [Fact]
        public async Task Import_CancelledInTheCdeUiEndsAsCancelled()
        {
            using (var session = new OpenCdeSession())
            {
                // The server makes the user cancel in the CDE UI instead of choosing documents.
                session.Server.OpenCdeUserCancels = true;

                // ThrowsAsync wants exactly OperationCanceledException, and the name generator
                // throws a different exception, so the test also fails if any file name is asked
                // for.
                await Assert.ThrowsAsync<OperationCanceledException>(() => session.Helper.GetDocumentsApiClient()
                    .DownloadDocumentsAsync(OpenCdeSession.Riverside, new List<string> { ".nwd" }, version => throw new InvalidOperationException()));

                Assert.DoesNotContain("/selections/", session.ServerLog);
            }
        }

        [Fact]
        public async Task Token_RejectedTokenIsRefreshedOnceAndTheCallSucceeds()
        {
            // The sign-in's tokens expire at once, while tokens issued afterwards live an hour, so
            // the first API call is rejected and the refreshed token then holds.
            using (var session = new OpenCdeSession(tokenLifetime: TimeSpan.Zero))
            {
                var client = session.Helper.GetDocumentsApiClient();
                var expired = client.AccessTokenInfo.AccessToken;

                var versions = await client.UploadDocumentsAsync(Files(session.WriteFile("Riverside.nwd", 1000)), OpenCdeSession.Riverside);

                Assert.Single(versions.Versions);
                Assert.NotEqual(expired, client.AccessTokenInfo.AccessToken);
                // Exactly one 401 on the upload request and two successful token requests: the
                // rejected call is retried once after a refresh, not repeatedly.
                Assert.Single(Regex.Matches(session.ServerLog, "upload-documents -> 401"));
                Assert.Equal(2, Regex.Matches(session.ServerLog, "POST /oauth2/token -> 200").Count);
            }
        }

        [Fact]
        public async Task Token_RefusedRefreshEndsTheCallWithTheRefusal()
        {
            using (var session = new OpenCdeSession(tokenLifetime: TimeSpan.Zero))
            {
                // The refresh token was issued to another client, so the server refuses the refresh.
                session.Parameters.ClientId = "YOUR_CLIENT_ID";

                // The refusal surfaces as an OAuthException carrying the OAuth error code
                // invalid_grant, and nothing is uploaded.
                var refusal = await Assert.ThrowsAsync<OAuthException>(() => session.Helper.GetDocumentsApiClient()
                    .UploadDocumentsAsync(Files(session.WriteFile("Riverside.nwd", 1000)), OpenCdeSession.Riverside));

                Assert.Contains("invalid_grant", refusal.Message);
                Assert.Empty(session.Server.OpenCdeDocuments);
            }
        }
    }
}
