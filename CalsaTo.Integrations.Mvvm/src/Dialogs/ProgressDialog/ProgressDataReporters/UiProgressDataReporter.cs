using System;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog.ProgressDataReporters;

/// <summary>
/// Turns a ratio from 0 to 1 and the time left into the progress the dialog shows.
/// </summary>
public class UiProgressDataReporter : IUiProgressDataProvider
{
    public event ProgressChangedEventHandler ProgressChanged;
    public event EventHandler ProgressCompleted;
    public event EventHandler ProgressAborted;
    public event CancellationAvailabilityChangedEventHandler CancellationAvailabilityChanged;

    /// <summary>
    /// The percentage is truncated: 0.756 shows 75 %. Without a remaining time the specific text is
    /// empty.
    /// </summary>
    public void Report(float ratio, TimeSpan? remaining)
    {
        ProgressChanged?.Invoke(this, new ProgressChangedEventArgs
        {
            ProgressRatio = ratio,
            SpecificRemainingText = remaining.HasValue ? string.Format(Resources.RemainingTimeText, remaining.Value) : string.Empty,
            GeneralRemainingText = string.Format(Resources.ProgressComptetePercentText, (int)(ratio * 100))
        });
    }

    public void UpdateCancellationAvailability(bool isCancellationAvailable)
    {
        CancellationAvailabilityChanged?.Invoke(this, new CancellationAvailabilityChangedEventArgs(isCancellationAvailable));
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
