/*
 * Shows a modeless progress window for an import or export and ties it to one cancellation token.
 * BeginProgressPopup creates and shows the ProgressForm over the parent, or resets an open one to
 * zero of TotalValue. UpdateProgress, and the progress objects from CreateCancellableProgress,
 * push the current count and remaining time to that form. The form's cancel action cancels the
 * shared token and raises UserCancelled. CloseProgressPopup reactivates the parent and disposes
 * the form, and Dispose also releases the token source.
 */
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Common.UI.Extensions;
using CalsaTo.Integrations.Common.UI.Forms;
using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Services
{

    public class ProgressPopup : IProgressPopup, IDisposable
    {
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly IHostApplicationService _hostApplicationService;
        private readonly ImportExportType _importExportType;
        private readonly IWin32Window _parent;
        /// <summary>
        /// Null before BeginProgressPopup and after CloseProgressPopup; while it is null, the
        /// CancelButtonEnabled getter reads false and the setter throws.
        /// </summary>
        private ProgressForm _progressForm;
        /// <summary>
        /// Created once per popup and never replaced, so after one cancel TaskIsCancelled stays
        /// true even if the popup is closed and begun again.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource _cancellationTokenSource;
        private bool _disposedValue;

        public int TotalValue { get; set; }

        public IProgressMessage LastProgressMessage { get; private set; }

        public Control GetProgressFormControl() => _progressForm;

        /// <summary>
        /// Raised when user clicks cancel button on progress dialog
        /// </summary>
        public event EventHandler<EventArgs> UserCancelled;

        public ProgressPopup(IWin32Window parent,
                                IApplicationLoggingService applicationLoggingService,
                                IHostApplicationService hostApplicationService,
                                int totalValue,
                                ImportExportType importExportType)
        {
            this._parent = parent;
            this._applicationLoggingService = applicationLoggingService;
            this._hostApplicationService = hostApplicationService;
            this._importExportType = importExportType;
            this.TotalValue = totalValue;

            _cancellationTokenSource = new System.Threading.CancellationTokenSource();              // Used to determine of task has been cancelled
        }

        public void BeginProgressPopup()
        {
            BeginProgressPopup(null);
        }

        /// <summary>
        /// Open progress dialog to show progress of the operation
        /// </summary>
        public void BeginProgressPopup(object argument)
        {
            // A form that is still open is reused: its progress is reset to 0 of the current
            // TotalValue with no remaining time, instead of opening a second window.
            if (_progressForm is not null)
            {
                _progressForm.Do(form =>
                {
                    form.ProgressInformationChanged(new ProgressInformationChangedEventArgs(TotalValue, 0, null));
                });
            }
            else
            {
                // CancelOperation becomes the form's cancel action; Show with the parent opens it
                // modelessly, so the caller keeps running.
                _progressForm = new ProgressForm(_applicationLoggingService, _hostApplicationService, CancelOperation, _importExportType);
                _progressForm.Show(_parent);
            }
        }

        public bool CancelButtonEnabled
        {
            get => _progressForm?.CancelButtonEnabled ?? false;
            set
            {
                if (_progressForm is null)
                {
                    throw new InvalidOperationException("_progressForm is not initialized");
                }

                _progressForm.CancelButtonEnabled = value;
            }
        }

        private void CancelOperation()
        {
            // The token is cancelled before UserCancelled is raised, so its handlers already see
            // TaskIsCancelled as true.
            _cancellationTokenSource.Cancel();
            UserCancelled?.Invoke(this, new EventArgs());
        }

        public void UpdateProgress(IProgressMessage progress)
        {
            // Stored before the form is updated; TotalValue is read on each call, so a changed
            // total shows on the next update.
            LastProgressMessage = progress;
            _progressForm.Do(form =>
            {
                form.ProgressInformationChanged(new ProgressInformationChangedEventArgs(this.TotalValue, progress.Current, progress.RemainingTime));
            });
        }

        public bool TaskIsCancelled => _cancellationTokenSource.IsCancellationRequested;

        /// <summary>
        /// Each call returns a new object over the same token, so a cancel from the form reaches
        /// all of them.
        /// </summary>
        public ICancellableProgress CreateCancellableProgress() => new CancellableProgress(_cancellationTokenSource.Token, UpdateProgress);

        public void CloseProgressPopup()
        {
            if(_progressForm is null)
            {
                return;
            }

            (_parent as Form)?.Activate();
            // Disposing the form closes it; clearing the field lets a later BeginProgressPopup
            // build a new one and makes a second close return early.
            _progressForm.Dispose();
            _progressForm = null;

        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _progressForm?.Dispose();
                    _cancellationTokenSource?.Dispose();
                }
                // The flag makes repeated Dispose calls release the form and token source only
                // once.
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
