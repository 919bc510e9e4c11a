// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;

namespace Prism.Regions;

public interface IRegionCollection : IEnumerable<IRegion>
{
    IRegion this[string regionName] { get; }

    void Add(IRegion region);

    bool Remove(string regionName);
}

/// <summary>
/// The regions of one region manager: an added region gets the manager and a navigation service,
/// a removed one loses the manager.
/// </summary>
public class RegionCollection(IRegionManager regionManager, IContainerProvider container) : IRegionCollection
{
    private readonly List<IRegion> _regions = new();

    public IRegion this[string regionName] =>
        _regions.FirstOrDefault(r => r.Name == regionName) ?? throw new KeyNotFoundException($"No region '{regionName}'.");

    public void Add(IRegion region)
    {
        _regions.Add(region);
        region.NavigationService ??= new RegionNavigationService(region, container);
        region.RegionManager = regionManager;
    }

    public bool Remove(string regionName)
    {
        var region = _regions.FirstOrDefault(r => r.Name == regionName);
        if (region == null)
        {
            return false;
        }
        _regions.Remove(region);
        region.RegionManager = null;
        return true;
    }

    public IEnumerator<IRegion> GetEnumerator() => _regions.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
