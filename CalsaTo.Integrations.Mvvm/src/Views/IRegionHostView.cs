using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Views;

/// <summary>
/// A view whose controls host regions of their own. The view model that shows it calls AddRegions
/// with the region manager of its pane before it fills those regions.
/// </summary>
public interface IRegionHostView
{
    void AddRegions(IRegionManager regionManager);
}
