/*
 * Declares an animated progress message whose text and cancellation source are set through
 * write-only properties; RequestStop asks the animation to end.
 */
using System.Threading;

namespace CalsaTo.Integrations.Revit.UI.ModelStack;

public interface ProgressFeedbackAnimator
{
    void ShowAnimatingMessage();
    void RequestStop();
    string Message { set; }
    CancellationTokenSource CancellationTokenSource { set; }
}
