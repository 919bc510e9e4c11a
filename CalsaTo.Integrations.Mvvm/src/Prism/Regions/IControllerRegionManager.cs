using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Prism.Regions;

/// <summary>
///     Wraps IRegionManager's methods in those we actually use so as not to pollute it with a plethora of custom methods we
///     need.
/// </summary>
public interface IControllerRegionManager : IRegionManager
{
    /// <summary>
    ///     Attempts to set the Dock Pane's title if the region manager is related to dockable panels.
    /// </summary>
    /// <param name="title">New title of the dock pane.</param>
    void SetDockPaneTitle(string title);

    /// <summary>
    ///     Creates new anonymous controller region manager which is scope to the specified region.
    /// </summary>
    /// <returns>New controller's region manager.</returns>
    IRegionManager AddToRegionWithName(string regionName, string targetName);
}
