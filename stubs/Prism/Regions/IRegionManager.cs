// Stand-in for the Prism library, written from the calls the project makes (not the real library).
namespace Prism.Regions;

public interface IRegionManager
{
    IRegionCollection Regions { get; }

    /// <summary>Adds the view registered under targetName to the region.</summary>
    IRegionManager AddToRegion(string regionName, string targetName);

    /// <summary>Shows the view registered under source in the region (see RegionNavigationService).</summary>
    void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters = null);
}
