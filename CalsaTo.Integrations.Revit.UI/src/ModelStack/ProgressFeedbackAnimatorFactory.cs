/*
 * Declares a factory that builds a progress animator from a given message and title.
 */
namespace CalsaTo.Integrations.Revit.UI.ModelStack;

public interface ProgressFeedbackAnimatorFactory
{
    ProgressFeedbackAnimator Create(string message, string title);
}
