/*
 * Abstract WinForms user control that gives derived views a shared loading spinner and one
 * exception handler. Derived classes supply the logger, the API service, the spinner's host
 * control and their own error-state display. HandleError uses them: it logs the exception, gives
 * access-token handling first refusal, then shows a message, unless the exception is an
 * InvalidOperationException.
 */
using System.ComponentModel;
using CalsaTo.Integrations.Common.Enums;

namespace CalsaTo.Integrations.Common.UI.Controls;
using System;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Exceptions;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Forms;
using CalsaTo.Integrations.Common.UI.Services;


[TypeDescriptionProvider(typeof(AbstractControlDescriptionProvider<CalvarixBaseUserControl, UserControl>))]
public abstract class CalvarixBaseUserControl : UserControl
{
    private IContainer components = null;

    protected CalvarixBaseUserControl()
    {
        InitializeComponent();
    }


    protected LoadingSpinner Spinner { get; set; }

    protected abstract void SetUiStateError();

    /// <summary>
    /// Disposes any current spinner before creating a new one, so at most one spinner exists per
    /// control. The returned object is the stored Spinner, so callers can dispose it with a using
    /// block.
    /// </summary>
    protected virtual IDisposable CreateSpinner()
    {
        Spinner?.Dispose();
        Spinner = null;
        Spinner = new LoadingSpinner(SpinnerHostControl, SpinnerLocation.TopRight, SpinnerSize.Medium);
        return Spinner;
    }

    protected void ClearSpinner()
    {
        Spinner?.Dispose();
        Spinner = null;
    }

    /// <summary>
    /// Checks match exact types only. An ObjectDisposedException derives from
    /// InvalidOperationException, so it skips the first branch: it is logged and its message shown
    /// like any other exception.
    /// </summary>
    protected Action<Exception> HandleError
    {
        get
        {
            return ex =>
            {
                if (ex.GetType() == typeof(InvalidOperationException))
                {
                    SetUiStateError();
                    return;
                }

                Logger.LogError(ex, null);
                if (ExceptionHelper.HandleAccessTokenUserControlError(ex, Logger, ParentForm))
                {
                    return;
                }

                // The message shown comes from the innermost exception in the chain, not from the
                // wrapper.
                if (ex.GetType() == typeof(AggregateException))
                {
                    Exception baseEx = ex.GetBaseException();
                    while (baseEx.InnerException != null)
                    {
                        baseEx = baseEx.InnerException;
                    }

                    SetUiStateError();
                    MessageBoxDialog.ShowError(baseEx.Message);
                    return;
                }

                if (ex.GetType() == typeof(BIMClientException))
                {
                    Exception baseEx = ex.GetBaseException();
                    while (baseEx.InnerException != null)
                    {
                        baseEx = baseEx.InnerException;
                    }

                    SetUiStateError();
                    MessageBoxDialog.ShowError(baseEx.Message);
                    return;
                }

                // Other exceptions are shown only while no cancellation has been requested. Errors
                // that follow a cancel stay silent but are still logged.
                if (!BimApiService.CancellationTokenSource.IsCancellationRequested)
                {
                    MessageBoxDialog.ShowError(ex.Message);
                }
            };
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }

    protected abstract IApplicationLoggingService Logger { get; }

    protected abstract IBimApiService BimApiService { get; }

    protected abstract System.Windows.Forms.Control SpinnerHostControl { get; }

    /// <summary>
    /// Notifications the host sends to the view; each derived control defines its own response.
    /// </summary>
    public abstract void OnProjectChanged();
    public abstract void ViewIsLoading();
    public abstract void ViewHasLoaded();
}
