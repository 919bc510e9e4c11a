/*
 * Drives one progress dialog, created and shown modally on whichever thread calls
 * ShowAnimatingMessage. Other threads may update its message and cancellation source, or ask it to
 * close. Values set before the dialog exists are stored and applied when it is created. A stop
 * requested before that point keeps the dialog from being shown.
 */
using CalsaTo.Integrations.Revit.UI.Forms;
using System.Threading;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class ProgressFeedbackAnimatorImpl : ProgressFeedbackAnimator
    {
        private ProgressFeedbackDialogFactory progressFeedbackDialogFactory;
        private string message;
        private string title;
        private CancellationTokenSource cancellationTokenSource;

        private ProgressFeedbackDialog progressFeedback;
        private bool stopRequested;

        public ProgressFeedbackAnimatorImpl(ProgressFeedbackDialogFactory progressFeedbackDialogFactory, string message, string title)
        {
            this.progressFeedbackDialogFactory = progressFeedbackDialogFactory;
            this.message = message;
            this.title = title;
        }

        public void ShowAnimatingMessage()
        {
            progressFeedback = progressFeedbackDialogFactory.Create(message, title);
            progressFeedback.CancellationTokenSource = cancellationTokenSource;
            // ShowDialog blocks this thread until CloseDialog is called or the user closes the
            // dialog.
            if (!stopRequested) progressFeedback.ShowDialog();
        }

        public string Message
        {
            set
            {
                message = value;
                // The dialog exists only after ShowAnimatingMessage has run on its thread; until
                // then the message is kept for its creation.
                progressFeedback?.SetMessage(message);
            }
        }

        public CancellationTokenSource CancellationTokenSource
        {
            set
            {
                cancellationTokenSource = value;
                // Before the dialog exists, the source is only stored; ShowAnimatingMessage passes
                // it to the dialog when it creates it.
                if (progressFeedback != null)
                {
                    progressFeedback.CancellationTokenSource = cancellationTokenSource;
                }
            }
        }

        public void RequestStop()
        {
            // A dialog not created yet is never shown.
            stopRequested = true;
            progressFeedback?.CloseDialog();
        }
    }
}
