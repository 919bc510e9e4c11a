/*
 * Signature of handlers that receive a progress update for the dialog.
 */
namespace CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;

public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
