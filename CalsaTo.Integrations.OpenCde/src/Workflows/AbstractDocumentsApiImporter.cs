/*
 * Runs a download-and-open workflow for document versions from a Documents API server behind a
 * progress dialog. ExecuteAsync resolves services, shows the dialog on the UI thread and hands it
 * a callback; once the dialog opens, ProgressDialogOpened asks for a folder, downloads through
 * DocumentsApiClient, reports progress and analytics, then lets the subclass open the files and
 * may switch the server context. DownloadedFileNameGenerator picks each local path and records the
 * original and unique path in a list that is later handed to OpenFilesInHostApplication.
 * Exceptions during the download are mapped by HandleException to a message and a Result, which
 * completes the task ExecuteAsync returned.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using Events = CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.IO;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog.ProgressDataReporters;
using CalsaTo.Integrations.OpenCde.Core;
using CalsaTo.Integrations.OpenCde.Dto.Documents;
using Newtonsoft.Json;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.OpenCde.Workflows
{
  using static Mvvm.Dialogs.ViewModels.MessageBoxViewModel;

  public abstract class AbstractDocumentsApiImporter : AbstractDocumentsApiOperation
  {
    #region Variables
    private IApplicationLoggingService _loggingService;
    private Analytics _analytics;
    private DocumentsApiHelper _docApiHelper;
    private AbstractApplicationUiService _applicationUiService;

    private IDesignIssueDialogService _designIssueDialogService;

    /// <summary>
    /// Set by SelectDownloadFolder at the start of each run; while it is null or empty, the name
    /// generator returns null.
    /// </summary>
    private string _downloadedFileFolder;
    /// <summary>
    /// Recreated before each download and filled by DownloadedFileNameGenerator; the whole list is
    /// passed to OpenFilesInHostApplication afterwards.
    /// </summary>
    private List<GeneratedFilePathItem> _generatedFileNames;

    /// <summary>
    /// Pairs the folder-plus-name path a file would have had with the path
    /// IOUtils.GetIndexedAvailableFilePath actually returned for it, which can differ when that
    /// name is already taken.
    /// </summary>
    protected class GeneratedFilePathItem
    {
      public string OriginalFullFilePath { get; set; }
      public string UniqueFullFilePath { get; set; }
    }
    #endregion

    #region Auxiliary Methods
    /// <summary>
    /// Receives every recorded path pair after the download; returning false makes the run fail
    /// with the open-file error message.
    /// </summary>
    protected abstract bool OpenFilesInHostApplication(List<GeneratedFilePathItem> downloadedFilePaths);
    /// <summary>
    /// Passed unchanged to DownloadDocumentsAsync as the supported extensions.
    /// </summary>
    protected abstract List<string> GetSupportedFileExtensions();
    #endregion

    /// <summary>
    /// Fills the service fields from the subclass's container; ExecuteAsync calls it on each run
    /// before the dialog parameters read _applicationUiService.
    /// </summary>
    private void InitWorkflow()
    {
      var containerProvider = GetContainerProvider();
      _loggingService = containerProvider.Resolve<IApplicationLoggingService>();
      _analytics = containerProvider.Resolve<Analytics>();
      _docApiHelper = new DocumentsApiHelper(containerProvider);
      _applicationUiService = containerProvider.Resolve<AbstractApplicationUiService>();
      _designIssueDialogService = containerProvider.Resolve<IDesignIssueDialogService>();
    }

    /// <summary>
    /// Sends success or failure with the transferred size and the duration in whole seconds; both
    /// are null when no transfer started. For example, a start 12.7 s ago reports 12, because the
    /// cast drops the fraction.
    /// </summary>
    private void AnalyticsReportDownloadEnded(DocumentsApiClient.DataTransferStartEventArgs dataTransferEventArgs, bool isSuccessful)
    {
      var dataTransferPeriod = dataTransferEventArgs == null ? (TimeSpan?)null : DateTime.Now - dataTransferEventArgs.TransferStartTime;
      _analytics?.DocumentsApiDownloadingEnded(Events.Areas.File, isSuccessful,
        dataTransferEventArgs?.TotalDataSize, (int?)dataTransferPeriod?.TotalSeconds);
    }

    /// <summary>
    /// Opens a folder picker that starts in My Documents and is owned by the host main window.
    /// Cancelling throws OperationCanceledException, which HandleException reports as a user
    /// cancel, and a path that does not exist throws UserInfoException with its own message.
    /// </summary>
    private string SelectDownloadFolder()
    {
      var folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
      var selectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
      folderBrowser.SelectedPath = selectedPath;
      folderBrowser.Description = Resources.DOCUMENTS_API_FILE_DOWNLOAD_SELECT_FOLDER_MESSAGE;
      folderBrowser.ShowNewFolderButton = true;
      var result = folderBrowser.ShowDialog(_applicationUiService.MainWindow);
      if (result != System.Windows.Forms.DialogResult.OK)
        throw new OperationCanceledException("Folder for files downloading is not selected.");

      var downloadedFileFolder = folderBrowser.SelectedPath;
      if (!Directory.Exists(downloadedFileFolder))
      {
        throw new UserInfoException(
          string.Format(Resources.DOCUMENTS_API_FILE_DOWNLOAD_FOLDER_NOT_EXIST_ERROR_TEXT_TEMPLATE, downloadedFileFolder),
          Resources.DOCUMENTS_API_FILE_DOWNLOAD_FOLDER_NOT_EXIST_ERROR_TITLE);
      }

      return downloadedFileFolder;
    }

    /// <summary>
    /// Callback for DownloadDocumentsAsync that maps a version to a local path: the file name is
    /// sanitized, joined to the chosen folder, and replaced by an available indexed path, and the
    /// pair is recorded.
    /// </summary>
    private string DownloadedFileNameGenerator(DocumentVersion documentVersion)
    {
      // Returns null when no folder has been chosen.
      if (string.IsNullOrEmpty(_downloadedFileFolder))
        return null;

      var sanitizedFileName = IOUtils.ReplaceInvalidCharsInFileName(documentVersion.FileDescription.Name);
      var defaultDownloadedFileName = Path.Combine(_downloadedFileFolder, sanitizedFileName);
      var uniqueFullPath = IOUtils.GetIndexedAvailableFilePath(defaultDownloadedFileName);

      _generatedFileNames.Add(new GeneratedFilePathItem()
      {
        OriginalFullFilePath = defaultDownloadedFileName,
        UniqueFullFilePath = uniqueFullPath
      });

      return uniqueFullPath;
    }

    /// <summary>
    /// Sends a user-cancel event for cancellation and a failed-download event for everything else,
    /// then checks in order: cancellation, network error, UserInfoException, host-specific strings,
    /// and finally a generic message carrying ex.Message.
    /// </summary>
    private Result HandleException(Exception ex, DocumentsApiClient.DataTransferStartEventArgs dataTransferEventArgs)
    {
      if (ex is OperationCanceledException)
      {
        _analytics?.DocumentsApiDownloadingCancelledByUser(Events.Areas.File);
      }
      else
      {
        AnalyticsReportDownloadEnded(dataTransferEventArgs, false);
      }

      if (ex is OperationCanceledException)
      {
        HandleError(ex,
          Resources.DOCUMENTS_API_FILE_DOWNLOAD_CANCELED_MESSAGE_TEXT,
          Resources.DOCUMENTS_API_FILE_DOWNLOAD_CANCELED_MESSAGE_TITLE);
        return Result.Cancelled;
      }

      if (ex is WebException)
      {
        HandleError(ex,
          Resources.DOCUMENTS_API_FILE_DOWNLOAD_NETWORK_ERROR_TEXT,
          Resources.DOCUMENTS_API_FILE_DOWNLOAD_NETWORK_ERROR_TITLE);
        return Result.Failure;
      }

      if (ex is UserInfoException userExc)
      {
        HandleError(ex, userExc.UserMessageText, userExc.UserMessageTitle);
        return Result.Failure;
      }

      // Two empty strings mean no message is shown; two non-null strings are shown as given; any
      // null, e.g. ("", null), falls through to the generic text.
      var hostAppErrorStrings = HostAppGetErrorStrings(ex);
      if (hostAppErrorStrings.title == "" && hostAppErrorStrings.text == "")
        return Result.Failure;
      else if (hostAppErrorStrings.title != null && hostAppErrorStrings.text != null)
      {
        // HandleError expects text then caption.
        HandleError(ex, hostAppErrorStrings.text, hostAppErrorStrings.title);
        return Result.Failure;
      }
      var messageText = string.Format(Resources.DOCUMENTS_API_FILE_DOWNLOAD_GENERAL_ERROR_TEXT_TEMPLATE, ex.Message);
      HandleError(ex, messageText, Resources.DOCUMENTS_API_FILE_DOWNLOAD_GENERAL_ERROR_TITLE);
      return Result.Failure;
    }

    /// <summary>
    /// Result is assigned by the dialog-opened callback, so the returned task completes only when
    /// that callback has finished the workflow.
    /// </summary>
    public Task<Result> ExecuteAsync()
    {
      // Completed either by the dialog-opened callback or with Failure when setup throws;
      // TrySetResult means a second completion attempt does not throw.
      var resultSource = new TaskCompletionSource<Result>();

      try
      {
        _analytics?.DocumentsApiDownloadClicked(Events.Areas.File);

        // Shared by the dialog's cancel action and the download, so the cancel button signals the
        // token the download receives.
        var cancellationTokenSource = new CancellationTokenSource();

        var uiProgressReporter = new UiProgressDataReporter();
        // Given to the dialog and activated by the DataTransferStart handler when bytes start
        // moving.
        var activationProvider = new InteractionProvider();
        InitWorkflow();

        // The opened action runs the whole workflow and sets the result, and the cancel action
        // cancels the shared token.
        var progressDataParameters = new DialogParameters
        {
          // Owner Window handle
          {"OwnerWindowHandle", _applicationUiService.MainWindow.Handle},
          // data parameters
          {"ProgressDataProviderParameterKey", uiProgressReporter},
          // texts
          {"TitleParameterKey", Resources.PROGRESS_TITLE_OPEN_CDE_DOCUMENTS_API_IMPORT},
          {"CloseWarningTextParameterKey", Resources.PROGRESS_NOTE_OPEN_CDE_DOCUMENTS_API_IMPORT},
          {"SubTitleTextParameterKey", Resources.PROGRESS_PROGRESS},
          {"SpecificRemainingText", string.Empty},
          {"GeneralRemainingTextParameterKey", Resources.PROGRESS_LOADING},
          // Actions
          {"DialogOpenedActionParameterKey", new Func<Task>(async () =>
            {
              resultSource.TrySetResult(await ProgressDialogOpened(activationProvider, uiProgressReporter, cancellationTokenSource));
            })
          },
          {"CancelRequestedActionParameterKey", new Action(() => cancellationTokenSource.Cancel())},
          // progress interactions
          {"ActivationProviderParameterKey", activationProvider},
        };

        // Controls are disabled and the dialog is shown on the UI thread; the close callback does
        // nothing because the result comes from the opened action.
        _applicationUiService.UiThreadDispatcher.Invoke(() =>
        {
          DisabledUnrelatedControls();
          _designIssueDialogService.ShowManagedDialog("ProgressDialogView", progressDataParameters, (IDialogResult dialogResult) =>
          {
            // Do nothing.
          });
        });
      }
      catch (Exception ex)
      {
        HostAppHandleError(ex);
        resultSource.TrySetResult(Result.Failure);
      }
      finally
      {
        // Re-enables controls on the UI thread whether setup succeeded or threw.
        _applicationUiService.UiThreadDispatcher.Invoke(() => EnabledUnrelatedControls());
      }

      return resultSource.Task;
    }

    /// <summary>
    /// Runs the workflow once the dialog is open and returns the Result that completes
    /// ExecuteAsync's task; on any exception the progress display is aborted and HandleException
    /// picks the Result.
    /// </summary>
    private async Task<Result> ProgressDialogOpened(InteractionProvider activationProvider,
      UiProgressDataReporter uiProgressReporter, CancellationTokenSource cancellationTokenSource)
    {
      DocumentsApiClient.DataTransferStartEventArgs dataTransferEventArgs = null;

      try
      {
        _downloadedFileFolder = SelectDownloadFolder();

        var apiClient = _docApiHelper.GetDocumentsApiClient();
        // Keeps the transfer start arguments so analytics and HandleException get the size and
        // start time, and activates the dialog.
        apiClient.DataTransferStart += (object sender, DocumentsApiClient.DataTransferStartEventArgs args) =>
        {
          // Activation
          activationProvider.Interact();
          dataTransferEventArgs = args;
        };

        // The selected project id as a string; it is compared with the server context the download
        // returns.
        var initialServerContext = _docApiHelper.GetCurrentProjectId().ToString();

        var supportedFileExtensions = GetSupportedFileExtensions();

        // Reset before the download so paths from an earlier run are not opened again.
        _generatedFileNames = new List<GeneratedFilePathItem>();
        var downloadResult = await apiClient.DownloadDocumentsAsync(initialServerContext,
          supportedFileExtensions, DownloadedFileNameGenerator,
          (sender, args) =>
          {
            // Scales the 0–100 percentage to 0–1; for example, 45 becomes 0.45.
            uiProgressReporter.Report(args.ProgressPercentage / 100.0f, args.RemainingTime);
          }, cancellationTokenSource.Token);

        var downloadResultString = JsonConvert.SerializeObject(downloadResult, Formatting.Indented);
        _loggingService?.LogDebug($"documentsDownloadResult:\n{downloadResultString}");

        AnalyticsReportDownloadEnded(dataTransferEventArgs, true);

        // Cancellation is turned off once the download has returned, before the files are opened.
        uiProgressReporter.UpdateCancellationAvailability(false);

        if (!OpenFilesInHostApplication(_generatedFileNames))
        {
          throw new UserInfoException(
            Resources.DOCUMENTS_API_FILE_DOWNLOAD_OPEN_FILE_ERROR_TEXT,
            Resources.DOCUMENTS_API_FILE_DOWNLOAD_OPEN_FILE_ERROR_TITLE);
        }

        // When the download ends on a different server context, the host is asked to switch to it
        // before the completion message is shown.
        var resultServerContext = downloadResult.Item1.ServerContext;
        if (initialServerContext != resultServerContext)
        {
          await RequestServerContextChangeAsync(resultServerContext, cancellationTokenSource.Token);
        }

        ShowMessageDialog(
          Resources.DOCUMENTS_API_FILE_DOWNLOAD_COMPLETED_MESSAGE_TITLE,
          Resources.DOCUMENTS_API_FILE_DOWNLOAD_COMPLETED_MESSAGE_TEXT
        );
      }
      catch (Exception ex)
      {
        uiProgressReporter.Abort();

        return HandleException(ex, dataTransferEventArgs);
      }
      finally
      {
        // Complete also runs after Abort; a failure here is only logged, so it cannot replace the
        // result already chosen.
        try
        {
          uiProgressReporter.Complete();
        }
        catch (Exception ex)
        {
          _loggingService?.LogError(ex);
        }
      }

      // Reached only when no exception was thrown.
      return Result.Success;
    }
  }
}
