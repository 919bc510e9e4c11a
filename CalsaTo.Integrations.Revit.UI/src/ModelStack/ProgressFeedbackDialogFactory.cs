/*
 * Creates the concrete progress dialog for a message and title; Create is virtual, so subclasses
 * can return a different dialog.
 */
using CalsaTo.Integrations.Revit.UI.Forms;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class ProgressFeedbackDialogFactory
    {
        public virtual ProgressFeedbackDialog Create(string message, string title)
        {
            return new ProgressFeedbackDialogImpl(message, title);
        }
    }
}
