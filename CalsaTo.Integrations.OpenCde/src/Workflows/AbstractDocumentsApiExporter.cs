/*
 * Uploads model files to a documents service behind a progress dialog. ExecuteAsync resolves
 * services, creates a temporary folder and opens the dialog on the UI thread. The dialog's opened
 * callback runs ProgressDialogOpened, which gets the files from the subclass through
 * PrepareAndGetModelFileNames, checks them and uploads them with progress forwarded to the dialog.
 * Any failure is mapped to a Result through HandleException. Cancelling in the dialog cancels a
 * shared token that the upload observes, and analytics events record the transfer's outcome,
 * duration and size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.IO;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog.ProgressDataReporters;
using CalsaTo.Integrations.OpenCde.Core;
using CalsaTo.Integrations.OpenCde.DocumentsApi;
using CalsaTo.Integrations.Dialogs;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Properties = CalsaTo.Integrations.Common.UI.Properties;


namespace CalsaTo.Integrations.OpenCde.Workflows
{
    public abstract class AbstractDocumentsApiExporter : AbstractDocumentsApiOperation
    {
        /// <summary>
        /// Pairs a local file with the name it gets on the server.
        /// </summary>
        public class FilePathInfo
        {
            public string LocalFullFilePath { get; set; }

            public string RemoteBaseFilePath { get; set; }

            public FilePathInfo(string localFullFilePath, string remoteBaseFilePath)
            {
                LocalFullFilePath = localFullFilePath;
                RemoteBaseFilePath = remoteBaseFilePath;
            }

            /// <summary>
            /// Defaults the remote name to the local file name, so C:\Work\model.ifc is uploaded as
            /// model.ifc.
            /// </summary>
            public FilePathInfo(string localFullFilePath)
            {
                LocalFullFilePath = localFullFilePath;
                RemoteBaseFilePath = Path.GetFileName(localFullFilePath);
            }

            public override string ToString()
            {
                // Used in the error raised when the remote name is missing.
                return $"[Local full file path: '{LocalFullFilePath}', remote base file name: '{RemoteBaseFilePath}']";
            }
        }

        /// <summary>
        /// Base name of the per-run cache folder under the local temporary directory.
        /// </summary>
        private const string _pluginTempSubFolderTemplate = "CalvarixPluginOpenCDECache";

        /// <summary>
        /// These services are filled by InitWorkflow on each ExecuteAsync call and are null before
        /// it; logging and analytics are still accessed with null checks.
        /// </summary>
        private IApplicationLoggingService _loggingService;

        private IHostApplicationService _hostApplicationService;

        private Analytics _analytics;

        private DocumentsApiHelper _docApiHelper;

        private AbstractApplicationUiService _applicationUiService;

        private IDesignIssueDialogService _designIssueDialogService;

        /// <summary>
        /// Subclasses write or locate the model files, may use the given temporary folder, and
        /// return the list to upload; null or an empty list ends the workflow as cancelled.
        /// </summary>
        protected abstract List<FilePathInfo> PrepareAndGetModelFileNames(string tempFolderPath);


        /// <summary>
        /// The upload itself runs from the dialog's opened callback, so the returned task completes
        /// only when that callback has finished the workflow.
        /// </summary>
        public Task<Result> ExecuteAsync()
        {
            _analytics?.DocumentsApiUploadClicked(Areas.Model);
            // Completed either by the dialog callback or by the failure path below; TrySetResult
            // keeps a second completion from throwing.
            var resultSource = new TaskCompletionSource<Result>();

            InitWorkflow();

            // Declared outside the try so the finally block can remove the folder; it stays null
            // if creation fails, which the delete method treats as nothing to do.
            string tempFolderPath = null;
            try
            {
                tempFolderPath = CreateTempFolder();

                // Shared by the cancel action and the upload, so the dialog's cancel button
                // reaches the transfer.
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

                UiProgressDataReporter uiProgressDataReporter = new UiProgressDataReporter();

                // Passed to the dialog and signalled through Interact when the client reports that
                // data transfer has started.
                InteractionProvider activationProvider = new InteractionProvider();

                // The opened callback awaits the whole upload and then completes resultSource with
                // its Result; it captures the same folder path, reporter and token created here.
                DialogParameters dialogParameters = new DialogParameters
                {
                    {"OwnerWindowHandle", _applicationUiService.MainWindow.Handle},
                    {"ProgressDataProviderParameterKey", uiProgressDataReporter},
                    {"TitleParameterKey", Properties.Resources.PROGRESS_TITLE_OPEN_CDE_DOCUMENTS_API_EXPORT},
                    {"CloseWarningTextParameterKey",  string.Format(Properties.Resources.PROGRESS_NOTE_OPEN_CDE_DOCUMENTS_API_EXPORT, _hostApplicationService.HostApplicationShortName)},
                    {"SubTitleTextParameterKey", Properties.Resources.PROGRESS_PROGRESS},
                    {"SpecificRemainingText", string.Empty},
                    {"GeneralRemainingTextParameterKey", Properties.Resources.PROGRESS_LOADING},
                    {"DialogOpenedActionParameterKey", new Func<Task>(async () => resultSource.TrySetResult(await ProgressDialogOpened(activationProvider, tempFolderPath, uiProgressDataReporter, cancellationTokenSource))) },
                    {"CancelRequestedActionParameterKey", new Action(() => cancellationTokenSource.Cancel())},
                    {"ActivationProviderParameterKey", activationProvider }
                };

                // Disabling controls and showing the dialog go through the UI dispatcher because
                // both touch windows.
                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                    {
                        DisabledUnrelatedControls();

                        _designIssueDialogService.ShowManagedDialog(
                            "ProgressDialogView", dialogParameters,
                            dialogResult => { });
                    }
                );
            }
            catch (Exception ex)
            {
                // Failures before or while showing the dialog, such as a temp folder error, go to
                // the host error handler, and the task completes as Failure.
                HostAppHandleError(ex);
                resultSource.TrySetResult(Result.Failure);
            }
            finally
            {
                // Runs on success and on failure; the delete never throws, so the re-enable step
                // is still reached.
                DeleteTempFolderSilently(tempFolderPath);

                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                    {
                        EnabledUnrelatedControls();
                    }
                );
            }

            return resultSource.Task;
        }

        private async Task<Result> ProgressDialogOpened(InteractionProvider activationProvider, string tempFolderPath, UiProgressDataReporter uiProgressReporter, CancellationTokenSource cancellationTokenSource)
        {
            DocumentsApiClient.DataTransferStartEventArgs dataTransferEventArgs = null;
            try
            {
                var documentsApiClient = _docApiHelper.GetDocumentsApiClient();

                // Stores the transfer start details for the analytics duration and size; they stay
                // null if the upload fails before the transfer begins.
                documentsApiClient.DataTransferStart += (sender, args) =>
                {
                    activationProvider.Interact();
                    dataTransferEventArgs = args;
                };

                List<FilePathInfo> modelFilePathInfos = PrepareAndGetModelFileNames(tempFolderPath);

                if (modelFilePathInfos == null || !modelFilePathInfos.Any())
                {
                    return Result.Cancelled;
                }

                // All files are checked before any upload, so one missing file or remote name
                // stops the whole batch.
                foreach (var modelFilePathInfo in modelFilePathInfos)
                {
                    if (!File.Exists(modelFilePathInfo.LocalFullFilePath))
                    {
                        // UserInfoException carries its own text and title, which HandleException
                        // shows unchanged.
                        throw new UserInfoException(
                            string.Format(Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_FILE_NOT_EXIST_ERROR_TEXT_TEMPLATE,
                                modelFilePathInfo.LocalFullFilePath),
                            Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_FILE_NOT_EXIST_ERROR_TITLE);
                    }

                    if (modelFilePathInfo.RemoteBaseFilePath == null)
                    {
                        throw new OpenCdeException(
                            $"Remote base file path is not specified: {modelFilePathInfo}");
                    }
                }

                // Upload ids are 1-based positions in the list: "1", "2" and so on.
                List<DocumentFile> docApiFilesToUpload = modelFilePathInfos.Select((modelFilePathInfo, index) => new DocumentFile
                {
                    FileName = modelFilePathInfo.LocalFullFilePath,
                    RemoteBaseFileNameOverride = modelFilePathInfo.RemoteBaseFilePath,
                    UploadFileId = (index + 1).ToString()
                }).ToList();

                // The current project id is the server context the upload starts from.
                string initialServerContext = _docApiHelper.GetCurrentProjectId().ToString();

                // The progress handler turns the 0–100 percentage into a fraction, so 50 becomes
                // 0.5; the upload result supplies the server context it ended in.
                string serverContext = (await documentsApiClient.UploadDocumentsAsync(docApiFilesToUpload, initialServerContext,
                    (sender, args) => { uiProgressReporter.Report(args.ProgressPercentage / 100f, args.RemainingTime); },
                    cancellationTokenSource.Token)).ServerContext;

                // When the upload ends in a different context than it started in, a context change
                // is requested before success is reported.
                if (serverContext != initialServerContext)
                {
                    await RequestServerContextChangeAsync(serverContext, cancellationTokenSource.Token);
                }

                AnalyticsReportUploadEnded(dataTransferEventArgs, true);

                ShowMessageDialog(
                    Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_COMPLETED_MESSAGE_TITLE,
                    Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_COMPLETED_MESSAGE_TEXT);
            }
            catch (Exception ex)
            {
                // Aborts the dialog's progress before the error is handled and shown.
                uiProgressReporter.Abort();

                return HandleException(ex, dataTransferEventArgs);
            }
            finally
            {
                // Complete also runs after Abort and after the early cancelled return; its own
                // failure is only logged, so it cannot replace the Result already chosen.
                try
                {
                    uiProgressReporter.Complete();
                }
                catch (Exception ex)
                {
                    _loggingService?.LogError(ex);
                }
            }

            return Result.Success;
        }

        private void InitWorkflow()
        {
            // Resolves fresh service instances from the container on each run.
            IContainerProvider containerProvider = GetContainerProvider();

            _loggingService = containerProvider.Resolve<IApplicationLoggingService>();
            _hostApplicationService = containerProvider.Resolve<IHostApplicationService>();
            _applicationUiService = containerProvider.Resolve<AbstractApplicationUiService>();
            _designIssueDialogService = containerProvider.Resolve<IDesignIssueDialogService>();
            _analytics = containerProvider.Resolve<Analytics>();
            _docApiHelper = new DocumentsApiHelper(containerProvider);
        }

        private void AnalyticsReportUploadEnded(DocumentsApiClient.DataTransferStartEventArgs dataTransferEventArgs, bool isSuccessful)
        {
            // Duration runs from the client's transfer start until now; with no start event, both
            // duration and size are null.
            TimeSpan? duration = dataTransferEventArgs == null ? (TimeSpan?)null : DateTime.Now - dataTransferEventArgs.TransferStartTime;
            _analytics?.DocumentsApiUploadingEnded(Areas.Model, isSuccessful, dataTransferEventArgs?.TotalDataSize, duration);
        }

        private Result HandleException(Exception ex, DocumentsApiClient.DataTransferStartEventArgs dataTransferEventArgs)
        {
            // A cancellation records only the cancel event, not an unsuccessful upload end.
            if (ex is OperationCanceledException)
            {
                _analytics?.DocumentsApiDownloadingCancelledByUser(Areas.Model);
            }
            else
            {
                AnalyticsReportUploadEnded(dataTransferEventArgs, false);
            }

            // The checks run in this order, so TaskCanceledException, which derives from
            // OperationCanceledException, also yields Cancelled, and anything unmatched gets the
            // general error message.
            if (ex is OperationCanceledException)
            {
                HandleError(ex,
                    Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_CANCELED_MESSAGE_TEXT,
                    Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_CANCELED_MESSAGE_TITLE);

                return Result.Cancelled;
            }

            if (ex is UserInfoException userInfoException)
            {
                HandleError(ex, userInfoException.UserMessageText, userInfoException.UserMessageTitle);
                return Result.Failure;
            }

            // Only an exception that is itself a WebException gets the network message; one
            // wrapped in another exception falls through to the general message.
            if (ex is WebException)
            {
                HandleError(ex,
                    Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_NETWORK_ERROR_TEXT, 
                    Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_NETWORK_ERROR_TITLE);

                return Result.Failure;
            }

            HandleError(ex, 
                Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_GENERAL_ERROR_TEXT, 
                Properties.Resources.DOCUMENTS_API_FILE_UPLOAD_GENERAL_ERROR_TITLE);

            return Result.Failure;
        }

        private string CreateTempFolder()
        {
            try
            {
                // The parent is %LOCALAPPDATA%\Temp, and it must already exist.
                string localAppDataEnv = Environment.GetEnvironmentVariable("LOCALAPPDATA");
                if (string.IsNullOrEmpty(localAppDataEnv))
                {
                    throw new OpenCdeException(
                        "Can't find TEMP folder, environment variable %LOCALAPPDATA% is not defined");
                }

                string tempFolderParentPath = Path.Combine(localAppDataEnv, "Temp");
                if (!Directory.Exists(tempFolderParentPath))
                {
                    throw new OpenCdeException(
                        "System temporary folder does not exist: " + tempFolderParentPath);
                }

                // The folder name comes from IOUtils.GetIndexedAvailableFilePath applied to the
                // cache base name, with null and 10000000 as its other arguments; CreateDirectory
                // returns the created folder, whose full path is kept.
                string pluginTempFolderPath = Directory
                    .CreateDirectory(IOUtils.GetIndexedAvailableFilePath(
                        Path.Combine(tempFolderParentPath, _pluginTempSubFolderTemplate), null, 10000000))
                    .FullName;

                _loggingService?.LogInformation("Temp folder created: " + pluginTempFolderPath);

                return pluginTempFolderPath;
            }
            catch(Exception ex)
            {
                // Every failure here, including the two checks above, is rethrown as one
                // OpenCdeException, with the cause kept as the inner exception.
                throw new OpenCdeException("Can't generate or create temp folder for temporary file storage", ex);
            }
        }

        /// <summary>
        /// Never throws: returns true when there is no path or the folder is gone or deleted, and
        /// false after logging a warning when deletion fails.
        /// </summary>
        private bool DeleteTempFolderSilently(string tempFolder)
        {
            try
            {
                if (string.IsNullOrEmpty(tempFolder))
                {
                    return true;
                }
                if (Directory.Exists(tempFolder))
                {
                    // The recursive delete removes everything inside, including any files the
                    // subclass wrote there.
                    Directory.Delete(tempFolder, true);
                }

                _loggingService?.LogInformation("Temp folder deleted: " + tempFolder);
                return true;
            }
            catch (Exception ex)
            {
                _loggingService?.LogWarning($"Error deleting temp folder, plugin continues to work without cleaning it up: {tempFolder}\n{ex}");
                return false;
            }
        }
    }
}
