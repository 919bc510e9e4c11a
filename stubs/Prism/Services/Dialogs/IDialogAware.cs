// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;

namespace Prism.Services.Dialogs;

/// <summary>The view model of a dialog.</summary>
public interface IDialogAware
{
    event Action<IDialogResult> RequestClose;

    bool CanCloseDialog();

    void OnDialogClosed();

    void OnDialogOpened(IDialogParameters parameters);
}
