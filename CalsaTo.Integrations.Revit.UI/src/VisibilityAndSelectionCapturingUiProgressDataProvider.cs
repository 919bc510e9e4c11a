/*
 * Maps progress within a step onto one overall ratio and raises the dialog's progress, abort,
 * completion and cancellation-availability events. Callers set a step with SetProgressStep, then
 * Report a 0–1 ratio within it.
 */
using System;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;
using Resources = CalsaTo.Integrations.Common.UI.Properties.Resources;
using IUiProgressDataProvider = CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog.IUiProgressDataProvider;

namespace CalsaTo.Integrations.Revit.UI;

public class VisibilityAndSelectionCapturingUiProgressDataProvider : IUiProgressDataProvider
{
    public static readonly string RemainingProgressFormattedText =
        CalsaTo.Integrations.Mvvm.Properties.Resources.ProgressComptetePercentText;

    private string _currentSpecificRemainingText;
    private float _startRatio;
    /// <summary>
    /// The default is one full-length step starting at 0, so Report before any SetProgressStep
    /// passes the ratio through unchanged.
    /// </summary>
    private float _stepDuration = 1f;

    public event ProgressChangedEventHandler ProgressChanged;
    public event EventHandler ProgressCompleted;
    public event EventHandler ProgressAborted;
    public event CancellationAvailabilityChangedEventHandler CancellationAvailabilityChanged;

    public void SetProgressStep(float startRatio, float stepDuration, string specificRemainingText)
    {
        _startRatio = startRatio;
        _stepDuration = stepDuration;
        _currentSpecificRemainingText = specificRemainingText;
    }

    public void Report(float ratio)
    {
        // The overall ratio also fills the general text as a whole percent, truncated.
        var percentedRatio = GetStepPercent(ratio);
        ProgressChanged?.Invoke(this,
            new ProgressChangedEventArgs
            {
                ProgressRatio = percentedRatio,
                SpecificRemainingText = _currentSpecificRemainingText,
                GeneralRemainingText = string.Format(RemainingProgressFormattedText, (int)(percentedRatio * 100))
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

    private float GetStepPercent(float ratio)
    {
        // For a step starting at 0.25 that lasts 0.25, a step ratio of 0.5 gives 0.25 + 0.5 × 0.25
        // = 0.375, shown as 37.
        return _startRatio + ratio * _stepDuration;
    }
}
