using Prism.Ioc;
using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Prism.Regions;

/// <summary>
/// The region manager of one dock pane: its regions resolve views from the application container,
/// and a title set by a view goes to the pane.
/// </summary>
public class ControllerRegionManager : RegionManager, IControllerRegionManager
{
    private readonly IDockPaneController _dockPaneController;

    public ControllerRegionManager(IDockPaneController dockPaneController) : base(ContainerProvider)
    {
        _dockPaneController = dockPaneController;
    }

    /// <summary>
    /// The application container; the bootstrapper sets it when it has run.
    /// </summary>
    internal static IContainerProvider ContainerProvider { get; set; }

    public void SetDockPaneTitle(string title)
    {
        _dockPaneController?.SetTitle(title);
    }

    /// <summary>
    /// Adds the view registered under targetName to the region under that name, so that it can be
    /// found there with GetView.
    /// </summary>
    public IRegionManager AddToRegionWithName(string regionName, string targetName)
    {
        return Regions[regionName].Add(ContainerProvider.Resolve(typeof(object), targetName), targetName);
    }
}
