using System;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog;

/// <summary>
/// Lets a running operation bring its progress dialog to the front.
/// </summary>
public class InteractionProvider
{
    public event Action InteractionRequested;

    public void Interact()
    {
        InteractionRequested?.Invoke();
    }
}
