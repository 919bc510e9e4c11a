/*
 * Carries whether a running operation can now be cancelled; the progress dialog copies it into its
 * Cancel command's state.
 */
using System;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;

public class CancellationAvailabilityChangedEventArgs : EventArgs
{
    public CancellationAvailabilityChangedEventArgs(bool isCancellationAvailable)
    {
        IsCancellationAvailable = isCancellationAvailable;
    }

    public bool IsCancellationAvailable { get; }
}
