/*
 * Public contract for opening token-tracked dialogs and windows, activating one by token, and
 * force-closing all of them.
 */
using System;
using Prism.Services.Dialogs;


namespace CalsaTo.Integrations.Dialogs;

public interface IDesignIssueDialogService
{
	WindowToken ShowManagedDialog(string dialogName, IDialogParameters parameters, Action<IDialogResult> callback = null);

	WindowToken ShowManagedWindow(string dialogName, IDialogParameters parameters, Action<IDialogResult> callback);

	void WindowsForceClose();

	void Activate(WindowToken windowToken);
}
