using System;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;

/// <summary>
/// The progress a long operation reports to the progress dialog.
/// </summary>
public interface IUiProgressDataProvider
{
    event ProgressChangedEventHandler ProgressChanged;
    event EventHandler ProgressCompleted;
    event EventHandler ProgressAborted;
    event CancellationAvailabilityChangedEventHandler CancellationAvailabilityChanged;

    void UpdateCancellationAvailability(bool isCancellationAvailable);

    void Abort();

    void Complete();
}
