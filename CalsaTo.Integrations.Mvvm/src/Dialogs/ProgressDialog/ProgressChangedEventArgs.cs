using System;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;

/// <summary>
/// The share done, from 0 to 1, with the texts the dialog shows about what remains.
/// </summary>
public class ProgressChangedEventArgs : EventArgs
{
    public float ProgressRatio { get; set; }

    public string SpecificRemainingText { get; set; }

    public string GeneralRemainingText { get; set; }
}
