/*
 * Shows a title and a message passed as dialog parameters under TitleParameter and
 * MessageParameter; the base title starts empty until the dialog opens.
 */
using CalsaTo.Integrations.Dialogs.ViewModels;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;

/// <summary>
/// The "MessageBoxView" dialog: a title and a message, closed by the user.
/// </summary>
public class MessageBoxViewModel : DialogViewModel
{
    /// <summary>
    /// Each key's value is its own name, so callers may also use the strings "TitleParameter" and
    /// "MessageParameter".
    /// </summary>
    public const string TitleParameter = nameof(TitleParameter);
    public const string MessageParameter = nameof(MessageParameter);

    private string _message;

    public MessageBoxViewModel() : base(string.Empty)
    {
    }

    public string Message
    {
        get => _message;
        private set => SetProperty(ref _message, value);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        Title = parameters.GetValue<string>(TitleParameter);
        Message = parameters.GetValue<string>(MessageParameter);
    }
}
