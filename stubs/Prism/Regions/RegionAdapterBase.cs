// Stand-in for the Prism library, written from the calls the project makes (not the real library).
namespace Prism.Regions;

/// <summary>Makes a region for a control of type T and ties the two together.</summary>
public abstract class RegionAdapterBase<T>(IRegionBehaviorFactory regionBehaviorFactory) where T : class
{
    public IRegionBehaviorFactory RegionBehaviorFactory { get; } = regionBehaviorFactory;

    public IRegion Initialize(T regionTarget, string regionName)
    {
        var region = CreateRegion();
        region.Name = regionName;
        Adapt(region, regionTarget);
        return region;
    }

    protected abstract void Adapt(IRegion region, T regionTarget);

    protected abstract IRegion CreateRegion();
}
