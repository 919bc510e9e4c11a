namespace CalsaTo.Integrations.Mvvm;

/// <summary>
/// The host's dock pane that a shell is shown in.
/// </summary>
public interface IDockPaneController
{
    void SetTitle(string title);
}
