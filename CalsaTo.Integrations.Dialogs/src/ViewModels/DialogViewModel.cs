/*
 * Base view model for managed dialogs: it raises RequestClose and RequestActivate, which the
 * dialog service handles, and it receives the window handle once the window loads.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Dialogs.ViewModels;

public class DialogViewModel : BindableBase, IDialogAware
{
	public DialogViewModel(string title)
	{
		Title = title;
		// A command parameter of null closes with ButtonResult.Ignore.
		CloseDialogCommand = new DelegateCommand<ButtonResult?>(result => Close(new DialogResult(result ?? ButtonResult.Ignore)));
	}
	
	public event Action<IDialogResult> RequestClose;
	public event Action RequestActivate;
	public IntPtr DialogWindowHandle { get; set; }

	private string _title;

	public string Title
	{
		get => _title;
		set => SetProperty(ref _title, value);
	}

	public DelegateCommand<ButtonResult?> CloseDialogCommand { get; }

	/// <summary>
	/// Returning false cancels a normal close; ForceClose ignores it.
	/// </summary>
	public virtual bool CanCloseDialog()
	{
		return true;
	}

	public virtual void OnDialogClosed()
	{
	}

	public virtual void OnDialogOpened(IDialogParameters parameters)
	{
	}

	protected virtual void Close(IDialogResult dialogResult)
	{
		RequestClose?.Invoke(dialogResult);
	}

	protected virtual void Activate()
	{
		RequestActivate?.Invoke();
	}
}
