// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using Prism.Ioc;

namespace Prism.Regions;

public class RegionManager : IRegionManager
{
    private readonly IContainerProvider _container;

    public RegionManager(IContainerProvider container)
    {
        _container = container;
        Regions = new RegionCollection(this, container);
    }

    public IRegionCollection Regions { get; }

    public IRegionManager AddToRegion(string regionName, string targetName)
    {
        Regions[regionName].Add(_container.Resolve(typeof(object), targetName), targetName);
        return this;
    }

    public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters = null) =>
        Regions[regionName].NavigationService.RequestNavigate(source, navigationParameters);
}
