/*
 * Keeps at most one progress animator alive at a time. It starts the animator on its own thread
 * with the first message, then updates its message and cancellation source on later calls until
 * Close stops it.
 */
using System.Threading;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class ProgressDialogServiceImpl : ProgressDialogService
    {
        private ProgressFeedbackAnimatorFactory progressFeedbackAnimatorFactory;
        private Thread thread;
        private ProgressFeedbackAnimator progressFeedbackAnimator;

        public ProgressDialogServiceImpl(ProgressFeedbackAnimatorFactory progressFeedbackAnimatorFactory)
        {
            this.progressFeedbackAnimatorFactory = progressFeedbackAnimatorFactory;
        }
        
        public virtual void ShowProgressMessage(string message, string title, CancellationTokenSource cancellationTokenSource)
        {
            if (progressFeedbackAnimator == null)
            {
                progressFeedbackAnimator = progressFeedbackAnimatorFactory.Create(message, title);
                progressFeedbackAnimator.CancellationTokenSource = cancellationTokenSource;
                // The animator shows its dialog on a new thread, so this call returns at once
                // while the dialog runs.
                thread = new Thread(progressFeedbackAnimator.ShowAnimatingMessage);
                thread.Start();
            }
            else
            {
                progressFeedbackAnimator.Message = message;
            }
            progressFeedbackAnimator.CancellationTokenSource = cancellationTokenSource;
        }

        public void Close()
        {
            if (progressFeedbackAnimator != null)
            {
                progressFeedbackAnimator.RequestStop();

                // Clearing the animator makes the next ShowProgressMessage start a new dialog and
                // thread; the old thread is not joined.
                progressFeedbackAnimator = null;
                thread = null;
            }
        }
    }
}
