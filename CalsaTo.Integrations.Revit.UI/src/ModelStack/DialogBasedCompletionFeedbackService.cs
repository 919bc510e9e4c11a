/*
 * Shows the completion result to the user in a modal dialog and returns once the dialog closes.
 */
using CalsaTo.Integrations.Revit.UI.Forms;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class DialogBasedCompletionFeedbackService : CompletionFeedbackService
    {
        public void Show(bool success, string title, string message)
        {
            new CompletionFeedbackDialog(success, title, message).ShowDialog();
        }
    }
}
