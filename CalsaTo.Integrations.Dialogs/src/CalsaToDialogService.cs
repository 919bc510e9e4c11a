/*
 * Extends Prism's dialog service so every window it opens gets a WindowToken, which callers can
 * later use to close or activate that window. CreateDialogWindow makes the token, stores the
 * window under it and, for modal dialogs, pushes the window on a stack. The Show methods then
 * return that token. On open, the window and its view model are wired together. On close, the
 * Closed handler removes the window from the map and the stack, runs the callback and detaches the
 * view model. The _showAsDialog and _token fields hand state from the public Show methods to the
 * base-class hooks they trigger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using CalsaTo.Integrations.Dialogs.ViewModels;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Dialogs;

public class CalsaToDialogService : DialogService, IDesignIssueDialogService
{
	/// <summary>
	/// Set by CreateDialogWindow during the base Show/ShowDialog call and read by the caller right
	/// afterwards.
	/// </summary>
	private WindowToken _token;
	private bool _showAsDialog;
	private readonly Dictionary<WindowToken, IDialogWindow> _windowsCollection = new();
	/// <summary>
	/// Modal dialogs still open; the top one becomes the owner of the next managed dialog.
	/// </summary>
	private readonly Stack<Window> _openedModalDialogs = new();

	public CalsaToDialogService(IContainerExtension containerExtension) :
		base(containerExtension) { }


	/// <summary>
	/// Copies the caller's parameters, but when a managed modal dialog is already open,
	/// OwnerWindowHandle is replaced with that dialog's handle so nested dialogs stack on it. With
	/// no modal open, the caller's handle is kept. parameters must not be null.
	/// </summary>
	public WindowToken ShowManagedDialog(string dialogName, IDialogParameters parameters, Action<IDialogResult> callback)
	{
		_showAsDialog = true;
		IDialogParameters newParams = new DialogParameters();
		
		foreach (var key in parameters.Keys)
		{
			if (key == ParameterKeys.OwnerWindowHandle && _openedModalDialogs.Count > 0)
			{
				var handle = new WindowInteropHelper(_openedModalDialogs.Peek()).Handle;
				newParams.Add(ParameterKeys.OwnerWindowHandle, handle);
			}
			else
			{
				newParams.Add(key, parameters.GetValue<object>(key));
			}
		}

		base.ShowDialog(dialogName, newParams, callback);

		return _token;
	}

	/// <summary>
	/// Parameters pass through unchanged, and because _showAsDialog is false the window is never
	/// pushed on the modal stack.
	/// </summary>
	public WindowToken ShowManagedWindow(string dialogName, IDialogParameters parameters, Action<IDialogResult> callback)
	{
		_showAsDialog = false;
		base.Show(dialogName, parameters, callback);

		return _token;
	}

	/// <summary>
	/// Throws KeyNotFoundException for a token whose window has already closed, since the Closed
	/// handler removes its entry; the view model can still cancel the close.
	/// </summary>
	public void Close(WindowToken windowToken)
	{
		var window = (Window)_windowsCollection[windowToken];
		window.Close();
	}

	public void WindowsForceClose()
	{
		// Reverse buffers all values before the loop runs, so entries removed by the Closed
		// handler during each ForceClose don't break the enumeration; Cast throws if a stored
		// window isn't a DialogWindow.
		foreach (var window in _windowsCollection.Values.Reverse().Cast<DialogWindow>())
		{
			window.ForceClose();
		}
	}

	public void Activate(WindowToken windowToken)
	{
		var window = (Window)_windowsCollection[windowToken];
		window.Activate();
	}

	protected override IDialogWindow CreateDialogWindow(string name)
	{
		IDialogWindow dialogWindow = base.CreateDialogWindow(name);

		if (dialogWindow is not Window window)
		{
			throw new InvalidOperationException(
				"Can't create a managed dialog because the DialogService returned non Window object.");
		}

		if (_showAsDialog)
		{
			_openedModalDialogs.Push(window);
		}
		
		// A fresh token per window, so two windows never share a map key.
		_token = new WindowToken();
		_windowsCollection.Add(_token, dialogWindow);
		return dialogWindow;
	}

	protected override void ConfigureDialogWindowEvents(IDialogWindow dialogWindow, Action<IDialogResult> callback)
	{
		// Setting Topmost on and straight back off raises the window above others without leaving
		// it always on top.
		void ViewModelRequestActivate()
		{
			Window window = (Window)dialogWindow;
			window.Topmost = true; // Bring the pop-up dialog to front
			window.Topmost = false;
			window.Activate();
		}

		void ViewModelRequestClose(IDialogResult dialogResult)
		{
			dialogWindow.Result = dialogResult;
			dialogWindow.Close();
		}

		void DialogWindowLoaded(object o, RoutedEventArgs e)
		{
			// Unsubscribes itself so the wiring runs only on the first Loaded event.
			dialogWindow.Loaded -= DialogWindowLoaded;
			Window window = (Window)dialogWindow;

			IDialogAware viewModel = dialogWindow.GetDialogViewModel();
			viewModel.RequestClose += ViewModelRequestClose;
            
			if (viewModel is DialogViewModel viewModelWithActivate)
			{
				var windowInteropHelper = new WindowInteropHelper(window);
				// The HWND exists once the window has loaded, so the view model gets a valid
				// handle here.
				viewModelWithActivate.DialogWindowHandle = windowInteropHelper.Handle;

				viewModelWithActivate.RequestActivate += ViewModelRequestActivate;
			}
		}

		void DialogWindowClosing(object o, CancelEventArgs e)
		{
			// A ForceClose skips the view model's CanCloseDialog veto.
			if (o is DialogWindow dialogWindow1 && dialogWindow1.ForceCloseRequested)
			{
				return;
			}
            
			if (!dialogWindow.GetDialogViewModel().CanCloseDialog())
			{
				e.Cancel = true;
			}
		}

		void DialogWindowClosed(object o, EventArgs e)
		{
			// Finds the entry by window reference; First throws if the window isn't in the map.
			var kv = _windowsCollection.First(kvp => kvp.Value == o);

			// Pops only when this window is the top modal; closing a lower one leaves the stack
			// unchanged.
			if (_openedModalDialogs.Count > 0 && _openedModalDialogs.Peek().Equals(kv.Value))
			{
				_openedModalDialogs.Pop();
			}

			_windowsCollection.Remove(kv.Key);
			dialogWindow.Closed -= DialogWindowClosed;
			dialogWindow.Closing -= DialogWindowClosing;
			var result = dialogWindow.GetDialogViewModel();
			result.RequestClose -= ViewModelRequestClose;
			if (result is DialogViewModel dialog)
			{
				dialog.RequestActivate -= ViewModelRequestActivate;
			}
            
			result.OnDialogClosed();
			// Callers always get a result object, even when the view model never sent one.
			if (dialogWindow.Result == null)
			{
				dialogWindow.Result = new DialogResult();
			}
			
			callback?.Invoke(dialogWindow.Result);
			// Clearing DataContext and Content lets the view model and view be released with the
			// window.
			dialogWindow.DataContext = null;
			dialogWindow.Content = null;
		}

		// dialogWindow.Loaded should be subscribed as the first
		dialogWindow.Loaded += DialogWindowLoaded;
		dialogWindow.Closing += DialogWindowClosing;
		dialogWindow.Closed += DialogWindowClosed;
	}

	protected override void ConfigureDialogWindowContent(string dialogName, IDialogWindow dialogWindow, IDialogParameters parameters)
	{
		base.ConfigureDialogWindowContent(dialogName, dialogWindow, parameters);

     
		// A WPF Owner set by the base class wins; otherwise a non-zero OwnerWindowHandle parameter
		// becomes the native owner, and a missing or zero value leaves the window unowned.
		if (dialogWindow.Owner == null)
		{
			var handle = parameters?.GetValue<IntPtr>(ParameterKeys.OwnerWindowHandle) ?? IntPtr.Zero;

			if (handle != IntPtr.Zero)
			{
				new WindowInteropHelper((Window)dialogWindow).Owner = handle;
			}
		}
	}
}
