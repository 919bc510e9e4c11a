namespace CalsaTo.Integrations.Mvvm.Prism.Regions.Constants;

/// <summary>
/// Keys of the parameters a dock pane passes when it navigates its shell.
/// </summary>
public static class ShellRegionNavigationParameters
{
    public const string DockPaneController = nameof(DockPaneController);
}
