/*
 * Reads the window's DataContext as its IDialogAware view model; throws InvalidCastException for
 * any other non-null type.
 */
using Prism.Services.Dialogs;


namespace CalsaTo.Integrations.Dialogs;

public static class DialogWindowExtensions
{
	internal static IDialogAware GetDialogViewModel(this IDialogWindow dialogWindow) => (IDialogAware)dialogWindow.DataContext;
}
