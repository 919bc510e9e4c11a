/*
 * Signature of handlers told that cancellation availability has changed.
 */
namespace CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;

public delegate void CancellationAvailabilityChangedEventHandler(object sender, CancellationAvailabilityChangedEventArgs e);
