/*
 * Turns each progress message of a publish run into a ProgressChangedEventArgs for the progress
 * dialog, computing the ratio and the two display texts against the item total fixed at
 * construction. The same object also relays cancellation availability, completion and abort as
 * events, and each event is raised only when a handler is attached.
 */
using System;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Common.UI.IssuesFromViewpoints
{
    public class PublishViewpointsUiProgressDataProvider :
        IUiProgressDataProvider,
        IProgress<IProgressMessage>
    {
        private readonly int _totalItemsCount;
        /// <summary>
        /// Both format strings come from resources: Report fills the first with the current count
        /// and the total, and the second with the whole percent.
        /// </summary>
        public readonly string RemainingItemsFormattedText = Resources.RemainingViewpointsProgressText;
        public readonly string RemainingProgressFormattedText = Resources.ProgressComptetePercentText;

        public PublishViewpointsUiProgressDataProvider(int totalItemsCount)
        {
            _totalItemsCount = totalItemsCount;
        }

        public event ProgressChangedEventHandler ProgressChanged;
        public event EventHandler ProgressCompleted;
        public event EventHandler ProgressAborted;
        public event CancellationAvailabilityChangedEventHandler CancellationAvailabilityChanged;

        public void Report(IProgressMessage message)
        {
            // Float division keeps the fraction and the int cast truncates the percent, so Current
            // 3 of 8 gives a ratio of 0.375 and a percent of 37.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs
            {
                ProgressRatio = (float) message.Current / _totalItemsCount,
                SpecificRemainingText = string.Format(
                    RemainingItemsFormattedText,
                    message.Current,
                    _totalItemsCount),
                GeneralRemainingText = string.Format(
                    RemainingProgressFormattedText,
                    (int) ((float) message.Current / _totalItemsCount * 100))
            });
        }

        public void UpdateCancellationAvailability(bool isCancellationAvailable)
        {
            CancellationAvailabilityChanged?.Invoke(this, new CancellationAvailabilityChangedEventArgs
            (
                isCancellationAvailable
            ));
        }

        public void Abort()
        {
            ProgressAborted?.Invoke(this, EventArgs.Empty);
        }

        public void Complete()
        {
            ProgressCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
