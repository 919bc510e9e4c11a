/*
 * Base for Documents API workflows: subclasses supply the container, host error handling, control
 * toggling and server context switching, and the base offers two shared helpers. ShowMessageDialog
 * resolves the UI and dialog services on each call and shows a message box on the UI thread, owned
 * by the host main window. HandleError shows that message, logs the exception and then passes it
 * to the host handler.
 */
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.OpenCde.Workflows
{
  public abstract class AbstractDocumentsApiOperation
  {
    #region Workflow root specific methods

    protected abstract void DisabledUnrelatedControls();
    protected abstract void EnabledUnrelatedControls();
    protected abstract IContainerProvider GetContainerProvider();
    protected abstract void HostAppHandleError(Exception ex);
    /// <summary>
    /// Host-specific title and text; the importer treats two empty strings as "show nothing" and
    /// any null as "use the generic message".
    /// </summary>
    protected abstract (string title, string text) HostAppGetErrorStrings(Exception ex);
    /// <summary>
    /// The importer calls this with the server context a download ended on when it differs from the
    /// starting project.
    /// </summary>
    protected abstract Task RequestServerContextChangeAsync(string serverContext, CancellationToken cancellationToken);

    #endregion General

    public enum Result { Success, Failure, Cancelled };

    #region Auxiliary Methods

    #region Common methods

    /// <summary>
    /// Takes text before caption, the reverse of ShowMessageDialog's order.
    /// </summary>
    protected void HandleError(Exception ex, string text, string caption)
    {
      var containerProvider = GetContainerProvider();

      ShowMessageDialog(caption, text);

      var logger = containerProvider.Resolve<IApplicationLoggingService>();
      logger?.LogError(ex);

      HostAppHandleError(ex);
    }

    protected void ShowMessageDialog(string title, string message)
    {
      var containerProvider = GetContainerProvider();
      var applicationUiService = containerProvider.Resolve<AbstractApplicationUiService>();
      var designIssueDialogService = containerProvider.Resolve<IDesignIssueDialogService>();

      applicationUiService.UiThreadDispatcher.Invoke(() =>
      {
        var dialogParameters = new DialogParameters();
        dialogParameters.Add("OwnerWindowHandle", applicationUiService.MainWindow.Handle);
        dialogParameters.Add(MessageBoxViewModel.TitleParameter, title);
        dialogParameters.Add(MessageBoxViewModel.MessageParameter, message);

        designIssueDialogService.ShowManagedDialog("MessageBoxView", dialogParameters);
      });
    }
    #endregion // Common methods
    #endregion // Auxiliary Methods

  }
}
