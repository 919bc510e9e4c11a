/*
 * Creates progress animators that open their dialogs through the given dialog factory, starting
 * with the given message and title.
 */
namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class ProgressFeedbackAnimatorFactoryImpl : ProgressFeedbackAnimatorFactory
    {
        private ProgressFeedbackDialogFactory progressFeedbackDialogFactory;
        public ProgressFeedbackAnimatorFactoryImpl(ProgressFeedbackDialogFactory progressFeedbackDialogFactory)
        {
            this.progressFeedbackDialogFactory = progressFeedbackDialogFactory;
        }

        /// <summary>
        /// Each call returns a new animator that has not started.
        /// </summary>
        public virtual ProgressFeedbackAnimator Create(string message, string title)
        {
            return new ProgressFeedbackAnimatorImpl(progressFeedbackDialogFactory,message, title);
        }
    }
}
