/*
 * Window used for managed dialogs. It stops nested close calls from running the closing logic
 * twice, and offers a ForceClose whose flag tells the service's Closing handler to skip the view
 * model's veto.
 */
using Prism.Services.Dialogs;
using System.Windows;
using System.ComponentModel;
using System;


namespace CalsaTo.Integrations.Dialogs;

/// <summary>
/// Interaction logic for DialogWindow.xaml
/// </summary>
public partial class DialogWindow : IDialogWindow
{
	public DialogWindow() => InitializeComponent();

	protected override void OnContentRendered(EventArgs e)
	{
		base.OnContentRendered(e);

		// Magic line!
		// https://github.com/MahApps/MahApps.Metro/issues/2953#issuecomment-431416479
		InvalidateMeasure();
	}

	/// <summary>
	/// Set from the view model's RequestClose before closing; the service fills in an empty result
	/// if it's still null.
	/// </summary>
	public IDialogResult Result { get; set; }
	
	/// <summary>
	/// True from the first OnClosing until the close is cancelled or finished; repeat OnClosing
	/// calls in between return without raising Closing again.
	/// </summary>
	private bool _closingInProgress;
	public bool ForceCloseRequested { get; private set; }

	protected override void OnClosing(CancelEventArgs e)
	{
		if (_closingInProgress)
		{
			return;
		}
		
		_closingInProgress = true;
		
		base.OnClosing(e);
		
		if (e.Cancel)
		{
			// Reset so a later close attempt runs the full closing logic again.
			_closingInProgress = false;
		}
	}
	
	protected override void OnClosed(EventArgs e)
	{
		_closingInProgress = false;
		base.OnClosed(e);
	}

	/// <summary>
	/// Does nothing if a close is already under way. Close runs synchronously, so the flag is true
	/// exactly while the Closing handlers run.
	/// </summary>
	public void ForceClose()
	{
		if (_closingInProgress)
		{
			return;
		}
		
		ForceCloseRequested = true;
		Close();
		ForceCloseRequested = false;
	}
}
