// Stand-in for the Prism library, written from the calls the project makes (not the real library).
namespace Prism.Services.Dialogs;

public enum ButtonResult
{
    None,
    OK,
    Ignore
}

public interface IDialogResult
{
    ButtonResult Result { get; }
}

public class DialogResult : IDialogResult
{
    public DialogResult()
    {
    }

    public DialogResult(ButtonResult result) => Result = result;

    public ButtonResult Result { get; }
}
