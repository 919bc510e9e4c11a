/*
 * Declares a contract for reporting an operation's outcome to the user, with a success flag, title
 * and message.
 */
namespace CalsaTo.Integrations.Revit.UI;

public interface CompletionFeedbackService
{
    void Show(bool success, string title, string message);
}
