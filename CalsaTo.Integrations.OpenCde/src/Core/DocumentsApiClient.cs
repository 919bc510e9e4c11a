/*
 * Drives document upload and download against an OpenCDE Documents API, where the user picks or
 * describes documents in a web browser while the client waits for that browser to call back a
 * local URL. Both flows first ask the foundation client for the advertised API versions and pick
 * the documents 1.0 entry. They then post a start request whose response gives the browser URL.
 * For uploads, the callback yields a URL that returns per-file part instructions; each file's
 * parts are sent in parallel and the file is committed before the next one starts. For downloads,
 * each selected version is fetched into a temporary file, with redirects followed by hand, checked
 * for size and then moved to the name produced by the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.IO;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.OpenCde.Dto;
using CalsaTo.Integrations.OpenCde.Dto.Documents;
using CalsaTo.Integrations.OpenCde.Dto.Documents.Download;
using CalsaTo.Integrations.OpenCde.Dto.Documents.Upload;
using CalsaTo.Integrations.OpenCde.DocumentsApi;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Core
{
    public class DocumentsApiClient : ApiClientBase
    {
        public override IApplicationLoggingService Logger
        {
            get => base.Logger;
            // Setting the logger also sets it on the foundation client, so version discovery
            // inside the flows logs to the same target as this client.
            set
            {
                _foundationApiClient.Logger = value;
                base.Logger = value;
            }
        }

        /// <summary>
        /// When true, the commit call for each uploaded file is skipped and a null entry is added
        /// to the result instead, so the returned list still lines up by index with the input
        /// files.
        /// </summary>
        public bool DiagnosticsSkipUploadCompletion { get; set; }

        /// <summary>
        /// Read only in DownloadSelectedDocumentsAsync: when true, an existing file at the target
        /// name is deleted before the temp file is moved there; when false, File.Move throws if the
        /// target already exists.
        /// </summary>
        public bool OverwriteDownloadFiles { get; set; }

        /// <summary>
        /// Passed to MultithreadingUtils.RunParallelAsync for the parts of a single file; parts of
        /// different files are not in flight together, because files are uploaded one after
        /// another.
        /// </summary>
        public int MaxParallelUploadParts { get; set; } = 4;

        /// <summary>
        /// Counts requests per download, not only redirects: with the default 5 the loop may send
        /// up to 6 GET requests, the first one plus five redirects, before it gives up.
        /// </summary>
        public int MaxRequestRedirectCount { get; set; } = 5;

        private readonly FoundationApiClient _foundationApiClient;
        /// <summary>
        /// Sent as ExpiresIn in both the upload callback and the select-documents callback
        /// settings.
        /// </summary>
        private const int _documentUploadExpiresIn = 3600;

        public DocumentsApiClient(string host) : base(host)
        {
            _foundationApiClient = new FoundationApiClient(host); 
        }

        /// <summary>
        /// Fetches the user's project list from a fixed path on the client's host; unlike the two
        /// flows, it does not go through version discovery.
        /// </summary>
        public async Task<List<ProjectWithAccessDto>> GetAllProjectsForUserAsync(
            CancellationToken cancellationToken = default)
        {
            return await UserGetDtoAsync<List<ProjectWithAccessDto>>(
                "/bim-private-api/models/v1/projects", cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Picks the first entry whose ApiId is exactly "documents" and whose Version is exactly
        /// "1.0". A null versions object and a missing match both end in OpenCdeException, so
        /// callers can use ApiBaseUrl without a null check.
        /// </summary>
        public R30VersionDto DiscoverDocumentsApi(R30VersionsDto versions)
        {
            R30VersionDto docApiVer = versions?.Versions
                .Where(v => v.ApiId == "documents" && v.Version == "1.0").FirstOrDefault();
            if (docApiVer == null)
            {
                throw new OpenCdeException("Supported Documents API is not found");
            }

            return docApiVer;
        }

        /// <summary>
        /// Sends one part of a file. The body is streamed as the instruction's multipart prefix,
        /// then the file bytes from ContentRangeStart to ContentRangeEnd, then the suffix, so the
        /// file is never loaded whole into memory.
        /// </summary>
        private async Task UploadFilePartAsync(UploadFilePartInstruction uploadPartInfo, string fileName,
            ProgressReporter progressReporter, CancellationToken cancellationToken = default)
        {
            string uploadPartUri = uploadPartInfo.Url;
            Headers partHeaders = uploadPartInfo.AdditionalHeaders;
            HttpMethod partMethod = new HttpMethod(uploadPartInfo.HttpMethod);
            // Range ends are inclusive: start 0 and end 1023 give 1024 bytes.
            long partDataSize = uploadPartInfo.ContentRangeEnd - uploadPartInfo.ContentRangeStart + 1;

            // Each part opens its own stream, and FileShare.ReadWrite lets the other parts running
            // in parallel open the same file at the same time.
            using (var filePartStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                MemoryStream multiFormDataPrefixStream = new MemoryStream(uploadPartInfo.MultipartFormData.Prefix);

                // The sub-stream carries the token so that a cancel can stop reading in the middle
                // of a part.
                var filePartSubStream = new ReadingSubStream(filePartStream,
                    uploadPartInfo.ContentRangeStart, partDataSize)
                {
                    CancellationToken = cancellationToken
                };

                var multiFormDataSuffixStream = 
                    new MemoryStream(uploadPartInfo.MultipartFormData.Suffix);

                var splitStream = new ReadingMultiStream(
                    new Stream[] {multiFormDataPrefixStream, filePartSubStream, multiFormDataSuffixStream});

                var sendParams = new BinarySendParameters
                {
                    RequestUri = uploadPartUri,
                    HttpMethod = partMethod,
                    SendAccessToken = true,
                    UserRequestStream = splitStream,
                    UserResponseStream = null,
                    AdditionalRequestHeaders = partHeaders,
                    SendDataCancelMessage = "File uploading canceled"
                };

                await PolyBinarySendAsync(sendParams, cancellationToken).ConfigureAwait(false);

                // Progress is counted only after the whole part has been sent, so the reported
                // value moves in steps of one part size.
                progressReporter.AddJobComplete(partDataSize);

                // Checked after sending so that a part which finished while a cancel arrived still
                // throws OperationCanceledException, which UploadDocumentsAsync catches to send
                // the cancellation notice.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// The total job size is the sum of the current lengths of the files to upload. Aggregate
        /// without a seed needs at least one file, which UploadDocumentsAsync ensures by rejecting
        /// an empty list.
        /// </summary>
        private ProgressReporter CreateUploadProgressReporter(IList<DocumentFile> documentFiles,
            ProgressChangedEventHandler progressHandler)
        {
            var progressReporter = new ProgressReporter(
                documentFiles.Select(docFile =>
                {
                    string fileName = docFile.GetLatestFileToUpload();
                    var fileInfo = new FileInfo(fileName);
                    return fileInfo.Length;
                }).Aggregate((long sum, long term) => sum + term), 1);
            progressReporter.ProgressChanged += progressHandler;
            return progressReporter;
        }

        /// <summary>
        /// Returns one entry per input file, in input order, after each file has been committed. An
        /// exception stops the flow at the current file; files committed before it are not rolled
        /// back here.
        /// </summary>
        public async Task<DocumentVersions> UploadDocumentsAsync(
            IList<DocumentFile> documentFiles,
            string serverContext,
            ProgressChangedEventHandler progressHandler = null,
            CancellationToken cancellationToken = default)
        {
            if (documentFiles == null || documentFiles.Count == 0)
            {
                throw new ArgumentException("No input files specified");
            }

            // Each file is registered with its UploadFileId, the existing document id when the
            // file is a new version of a known document (null otherwise), and a remote name: the
            // override if one is set, else the local file name without its folder.
            var registerUploadFiles = documentFiles.Select(documentFile =>
                new RegisterUploadFile(
                    documentFile.UploadFileId,
                    documentFile.DocumentVersion?.DocumentId,
                    // The calling client may override a document file name by user
                    documentFile.RemoteBaseFileNameOverride ?? Path.GetFileName(documentFile.GetLatestFileToUpload())
                )
            ).ToList();
                
            R30VersionsDto foundationApisVer = 
                await _foundationApiClient.GetFoundationVersionsAsync(cancellationToken).ConfigureAwait(false);
            R30VersionDto documentsApiVer = DiscoverDocumentsApi(foundationApisVer);

            string startUploadDocumentsFlowUri = documentsApiVer.ApiBaseUrl + "/upload-documents"; 
            // The callback URL carries state=upload-documents; the browser is later sent back to
            // the listener with the results in its query string.
            var uploadCallback = new StartUploadDocumentsFlowCallback
            {
                CallbackUrl = _cdeCallbackUrl + "?state=upload-documents",
                ExpiresIn = _documentUploadExpiresIn
            };
            StringContent startUploadDocumentsFlowBody = ConvertObjectToJsonContent(
                new StartUploadDocumentsFlowRequest
                {
                    Callback = uploadCallback,
                    ServerContext = serverContext,
                    Files = registerUploadFiles
                });

            var startUploadDocumentsFlowResponse =
                await UserPostDtoAsync<StartUploadDocumentsFlowResponse>(startUploadDocumentsFlowUri,
                    startUploadDocumentsFlowBody, cancellationToken).ConfigureAwait(false);
            
            // Waits until the browser hits the listener at the callback URL; only the URL of that
            // request is used afterwards.
            Uri uploadDocumentsOutput = (await OpenWebBrowserAndListenAsync(
                startUploadDocumentsFlowResponse.UploadUiUrl,
                _cdeCallbackUrl + "/",
                Resources.OPEN_CDE_CLOSE_BROWSER_WINDOW,
                cancellationToken).ConfigureAwait(false)).Request.Url;

            string isCanceledByUser = NetworkUtils.GetQueryParameterValue(uploadDocumentsOutput,
                "user_cancelled_upload");
            // Only the exact string "true" counts as a cancel.
            if (isCanceledByUser == "true")
            {
                throw new OperationCanceledException("File description input canceled by user");
            }

            // The third argument is an error text, passed here because the flow cannot go on
            // without this URL.
            string docUploadUrl = NetworkUtils.GetQueryParameterValue(uploadDocumentsOutput,
                "upload_documents_url",
                "Invalid response from the browser. No document upload link returned");

            // File sizes are read from disk again here; the server answers with part instructions
            // for each file.
            StringContent uploadFilesDetailsBody = ConvertObjectToJsonContent(
                new UploadFilesDetails
                {
                    Files = documentFiles.Select(docFile =>
                        new UploadFileDetails
                        {
                            SessionFileId = docFile.UploadFileId,
                            // Id of file getting from Application on file browsing
                            SizeInBytes = new FileInfo(docFile.GetLatestFileToUpload()).Length
                        }).ToList()
                });

            DocumentsToUpload uploadInstructions = await UserPostDtoAsync<DocumentsToUpload>(
                docUploadUrl, uploadFilesDetailsBody, cancellationToken).ConfigureAwait(false);
            Logger.LogDebug("Files upload instructions:\n" + JsonConvert.SerializeObject(uploadInstructions));

            var documentVersions = new DocumentVersions
            {
                ServerContext = uploadInstructions.ServerContext,
                Versions = new List<DocumentVersion>()
            };

            ProgressReporter progressReporter = CreateUploadProgressReporter(documentFiles, progressHandler);

            // Subscribers learn the total byte count before any data moves.
            OnDataTransferStart(new DataTransferStartEventArgs()
            {
                TotalDataSize = progressReporter.TotalJobSize,
                TransferStartTime = progressReporter.StartTime,
                DataTransferDirection = DataTransferDirection.Upload
            });

            var dataTransferStopwatch = new Stopwatch();
            dataTransferStopwatch.Start();
            Logger.LogDebug($"File data transfer started... Max number of threads: {MaxParallelUploadParts}");

            // Upload file by file and ensure Cde upload completion (commit)  for each file
            int documentIndex = 0;
            // Instructions are matched to input files by index, so the server's Documents list is
            // expected in the same order and count as the registered files. The local file name
            // for the parts comes from documentFiles, not from the instructions.
            while (documentIndex < uploadInstructions.Documents.Count)
            {
                DocumentToUpload document = uploadInstructions.Documents[documentIndex];


                string fileName = documentFiles[documentIndex].GetLatestFileToUpload();

                Logger.LogDebug(
                    $"File is uploaded in {document.UploadFileParts.Count} chunks (File: {fileName})");
                try
                {
                    // All parts of one file must finish before that file is committed, and the
                    // next file starts only after the commit.
                    await MultithreadingUtils.RunParallelAsync(document.UploadFileParts, async (uploadPart) =>
                        {
                            await UploadFilePartAsync(uploadPart, fileName, progressReporter, cancellationToken);
                        },
                        MaxParallelUploadParts);
                }
                catch (OperationCanceledException)
                {
                    // On cancel, the server is told through the file's cancellation URL to drop
                    // the current upload. This call gets no token, and the original
                    // OperationCanceledException is then rethrown. Other exceptions skip this
                    // notice.
                    await UserPostDtoAsync<DocumentVersion>(document.UploadCancellation.Url, null)
                        .ConfigureAwait(false);
                    throw;
                }

                // Complete upload of the current file
                if (!DiagnosticsSkipUploadCompletion)
                {
                    var fileCompletionStopwatch = new Stopwatch();
                    fileCompletionStopwatch.Start();

                    // The commit returns the new DocumentVersion for this file.
                    DocumentVersion documentVersion = await UserPostDtoAsync<DocumentVersion>(
                        document.UploadCompletion.Url, null, cancellationToken).ConfigureAwait(false);

                    fileCompletionStopwatch.Stop();
                    Logger.LogDebug(
                        $"File upload completion query takes {fileCompletionStopwatch.Elapsed.TotalSeconds:0.0000} seconds (File: {fileName})");

                    documentVersions.Versions.Add(documentVersion);
                }
                else
                {
                    documentVersions.Versions.Add(null);
                }


                // Move to the next file
                documentIndex += 1;
            }

            dataTransferStopwatch.Stop();
            Logger.LogDebug(
                $"File data transfer completed and committed with completion URL in {dataTransferStopwatch.Elapsed.TotalSeconds:0.0000} seconds.");

            return documentVersions;
        }

        /// <summary>
        /// The fields are set once by each flow just before data transfer starts.
        /// </summary>
        public class DataTransferStartEventArgs : EventArgs
        {
            public long TotalDataSize;
            public DateTime TransferStartTime;
            public DataTransferDirection DataTransferDirection;
        }
        public enum DataTransferDirection
        {
            Upload,
            Download
        }

        /// <summary>
        /// Raised once per upload or download call, after the total size is known and before the
        /// first byte is sent.
        /// </summary>
        public event EventHandler<DataTransferStartEventArgs> DataTransferStart;

        private void OnDataTransferStart(DataTransferStartEventArgs args)
        {
            DataTransferStart?.Invoke(this, args);
        }

        /// <summary>
        /// Returns the server's selection together with the local paths written, in the same order
        /// as selectedDocuments.DocumentVersions. fileExtensions is forwarded in the start request
        /// as the supported extensions for the selection.
        /// </summary>
        public async Task<(SelectedDocuments selectedDocuments, List<string> downloadFileNames)> DownloadDocumentsAsync(
            string serverContext,
            List<string> fileExtensions,
            Func<DocumentVersion, string> downloadedFileNameGenerator,
            ProgressChangedEventHandler progressHandler = null,
            CancellationToken cancellationToken = default)
        {
            // Prepare and display
            if (downloadedFileNameGenerator == null)
            {
                throw new ArgumentNullException("downloadedFileNameGenerator");
            }
            var selectDocumentsCallback = new StartSelectDocumentsFlowCallback
            {
                CallbackUrl = _cdeCallbackUrl + "?state=download-documents",
                ExpiresIn = _documentUploadExpiresIn
            };
                
            var startSelectDocumentsFlowRequestDto = new StartSelectDocumentsFlowRequest
            {
                Callback = selectDocumentsCallback,
                ServerContext = serverContext,
                SupportedFileExtensions = fileExtensions
            };

            R30VersionsDto foundationApisVer = 
                await _foundationApiClient.GetFoundationVersionsAsync(cancellationToken).ConfigureAwait(false);
            R30VersionDto documentsApiVer = DiscoverDocumentsApi(foundationApisVer);

            string startSelectDocumentsFlowUri =  documentsApiVer.ApiBaseUrl + "/select-documents";
            
            StringContent selectDocumentsBody = ConvertObjectToJsonContent(startSelectDocumentsFlowRequestDto);
                
            StartSelectDocumentsFlowResponse selectDocumentsResponse =
                await UserPostDtoAsync<StartSelectDocumentsFlowResponse>(startSelectDocumentsFlowUri,
                    selectDocumentsBody, cancellationToken).ConfigureAwait(false);
            
            Uri getSelectedDocumentsOutput = (await OpenWebBrowserAndListenAsync(
                selectDocumentsResponse.SelectDocumentsUrl,
                _cdeCallbackUrl + "/",
                Resources.OPEN_CDE_CLOSE_BROWSER_WINDOW,
                cancellationToken).ConfigureAwait(false)).Request.Url;

            // Follows the same cancel rule as uploads, under its own parameter name.
            string isCanceledByUser = NetworkUtils.GetQueryParameterValue(getSelectedDocumentsOutput,
                "user_cancelled_selection");
            if (string.Equals(isCanceledByUser, "true"))
            {
                throw new OperationCanceledException("User canceled selection of the documents for downloading");
            }

            string selectDocumentsUri = NetworkUtils.GetQueryParameterValue(getSelectedDocumentsOutput,
                "selected_documents_url",
                "No URI received for getting info about selected documents for downloading");

            SelectedDocuments selectedDocuments =
                await UserGetDtoAsync<SelectedDocuments>(selectDocumentsUri, cancellationToken);

            List<string> downloadFileNames =
                await DownloadSelectedDocumentsAsync(selectedDocuments, downloadedFileNameGenerator, progressHandler, cancellationToken);

            string logMsg = "Local files names OpenCDE documents saved to:\n" + string.Join("\n", downloadFileNames);
            Logger?.LogDebug(logMsg);
            
            return (selectedDocuments, downloadFileNames);
        }

        /// <summary>
        /// The total equals the sum of the sizes the server reports. With no selected versions,
        /// Aggregate has no seed and throws InvalidOperationException.
        /// </summary>
        private ProgressReporter CreateDownloadProgressReporter(
            SelectedDocuments selectedDocuments, 
            ProgressChangedEventHandler progressHandler)
        {
            var progressReporter = new ProgressReporter(
                selectedDocuments.DocumentVersions.Select(
                    docVer => 
                    { 
                        return docVer.FileDescription.SizeInBytes;
                    })
                .Aggregate((long sum, long term) => sum + term), 1);
            progressReporter.ProgressChanged += progressHandler;
            return progressReporter;
        }

        /// <summary>
        /// Downloads the versions one by one in selection order. Each version goes to a temp file
        /// next to its target, is checked against the reported size and is then moved into place,
        /// so a target path never holds a partial file.
        /// </summary>
        private async Task<List<string>> DownloadSelectedDocumentsAsync(SelectedDocuments selectedDocuments,
            Func<DocumentVersion, string> downloadedFileNameGenerator,
            ProgressChangedEventHandler progressHandler,
            CancellationToken cancellationToken)
        {
            // Prepare local files for downloads
            var dataTransferStopWatch = new Stopwatch();
            dataTransferStopWatch.Start();
            Logger?.LogDebug("File data transfer started...");

            ProgressReporter progressReporter = CreateDownloadProgressReporter(selectedDocuments, progressHandler);
            OnDataTransferStart(new DataTransferStartEventArgs()
            {
                TotalDataSize = progressReporter.TotalJobSize,
                TransferStartTime = progressReporter.StartTime,
                DataTransferDirection = DataTransferDirection.Download
            });

            Logger?.LogDebug($"Overwrite existing files: {OverwriteDownloadFiles}");

            // One GUID suffix is shared by all files of the call. For example, a target of
            // report.pdf is first written as report.pdf.part_ followed by that GUID.
            string downloadFileNameTmpPostfix = ".part_" + Guid.NewGuid();
            var downloadFileNames = new List<string>();
            foreach (var documentVersion in selectedDocuments.DocumentVersions)
            {
                // The generator decides each target path. A null result stops the whole download,
                // and files already moved stay where they are.
                string downloadFileName = downloadedFileNameGenerator(documentVersion);
                if (downloadFileName == null)
                {
                    throw new OpenCdeException("File name for file downloading is not generated");
                }
                    
                downloadFileNames.Add(downloadFileName);
                string tmpDownloadFileName = downloadFileName + downloadFileNameTmpPostfix;

                LinkData definedSelectedDownloadLink = documentVersion.Links.DocumentVersionDownload;

                string downloadUri = definedSelectedDownloadLink.Url;

                // HttpMethod needs to be specified in a client
                // and Content-Length length needs to be set if specified
                // when the client uses HTTP 1.1 and POST or PUT

                // Download selected files - happens inside the loop for each file
                try
                {
                    // The same output stream receives every response in the redirect loop below.
                    using (var outputFileStream = new FileStream(tmpDownloadFileName, FileMode.Create, FileAccess.Write))
                    {
                        string curDownloadUri = downloadUri;
                        bool dataTransferred = false;
                        int redirectCount = 0;
                        while (!dataTransferred && redirectCount <= MaxRequestRedirectCount)
                        {
                            var downloadParameters = new BinarySendParameters
                            {
                                RequestUri = curDownloadUri,
                                HttpMethod = HttpMethod.Get,
                                SendAccessToken = string.Equals(new Uri(new Uri(downloadUri), curDownloadUri).Host,
                                    new Uri(downloadUri).Host, StringComparison.OrdinalIgnoreCase),
                                UserRequestStream = null,
                                UserResponseStream = outputFileStream,
                                UserResponseStreamTransferredDataHandler = (long size) => progressReporter.AddJobComplete(size),
                                IgnoreResponseStreamOnRedirectResponse = true,
                                SendDataCancelMessage = "File download canceled"
                            };
                            await PolyBinarySendAsync(downloadParameters, cancellationToken).ConfigureAwait(false);

                            // 301, 302, 303, 307 and 308 responses are followed as redirects.
                            if (downloadParameters.ResponseStatusCode == HttpStatusCode.Found
                                || downloadParameters.ResponseStatusCode == HttpStatusCode.Moved
                                || downloadParameters.ResponseStatusCode == HttpStatusCode.RedirectKeepVerb
                                || downloadParameters.ResponseStatusCode == HttpStatusCode.SeeOther
                                || downloadParameters.ResponseStatusCode == (HttpStatusCode)308)
                            {
                                // The next request goes to the Location header value. The counter
                                // rises for every request, so with MaxRequestRedirectCount 0 only
                                // the first request is made, and a redirect answer then ends in
                                // the error below.
                                curDownloadUri = downloadParameters.ResponseHeaders.Values
                                    .Find(header => string.Equals(header.Name, "Location", StringComparison.OrdinalIgnoreCase)).Value;
                            }
                            else
                            {
                                // Any non-redirect status ends the loop as the final response.
                                dataTransferred = true;
                            }

                            redirectCount += 1;
                        }

                        if (!dataTransferred)
                        {
                            throw new OpenCdeException("Too many redirects for the download link of the following file: " +
                                documentVersion.FileDescription.Name);
                        }

                        Logger?.LogDebug("File download URIs:\n" +
                            $"* Initial URI: {downloadUri}\n" +
                            $"* Redirected URI: {curDownloadUri}");
                    }
                
                    // Make the version check on transferred downloaded file before replacing a file
                    long actualDownloadFileSize = new FileInfo(tmpDownloadFileName).Length;
                    // The check runs after the stream is closed, so the length on disk is final. A
                    // mismatch throws, and the finally block removes the temp file.
                    if (actualDownloadFileSize != documentVersion.FileDescription.SizeInBytes)
                    {
                        throw new OpenCdeException($"Inconsistent size of the file {documentVersion.FileDescription.Name}.\n" +
                            $"Reported size by server: {documentVersion.FileDescription.SizeInBytes}, " +
                            $"actual size: {actualDownloadFileSize}");
                    }
                
                    // After the initial file transferring is completed, 
                    // the task can't be cancelled anymore: 
                    // check whether a file with such a name exists and overwrite or raise an exception.
                    if (OverwriteDownloadFiles)
                    {
                        // File.Delete does not throw when the target does not exist, so this also
                        // works for new files.
                        File.Delete(downloadFileName);
                    }

                    // Without overwrite, File.Move throws when the target exists, leaving the old
                    // file untouched; the finally block then removes the temp file.
                    File.Move(tmpDownloadFileName, downloadFileName);
                }
                finally
                {
                    try
                    {
                        // Runs on success too: after the move the temp name no longer exists and
                        // File.Delete returns without error. On failure it removes the partial
                        // file. A failed delete is only logged, so it does not hide the original
                        // exception.
                        File.Delete(tmpDownloadFileName);
                    }
                    catch (Exception e)
                    {
                        Logger?.LogWarning($"Can't delete temp file: {tmpDownloadFileName}.\nException: {e}");
                    }
                }
            }

            dataTransferStopWatch.Stop();
            Logger?.LogDebug($"File data transfer completed in {dataTransferStopWatch.Elapsed.TotalSeconds:0.0000} seconds.");

            return downloadFileNames;
        }
    }
}
