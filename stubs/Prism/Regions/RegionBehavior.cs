// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Collections.Generic;

namespace Prism.Regions;

public interface IRegionBehavior
{
    IRegion Region { get; set; }

    void Attach();
}

public abstract class RegionBehavior : IRegionBehavior
{
    public IRegion Region { get; set; }

    public void Attach() => OnAttach();

    protected abstract void OnAttach();
}

public interface IRegionBehaviorCollection
{
    IRegionBehavior this[string key] { get; }

    bool ContainsKey(string key);

    void Add(string key, IRegionBehavior behavior);
}

/// <summary>A behavior added under a key is given the region and attached.</summary>
public class RegionBehaviorCollection(IRegion region) : IRegionBehaviorCollection
{
    private readonly Dictionary<string, IRegionBehavior> _behaviors = new();

    public IRegionBehavior this[string key] => _behaviors[key];

    public bool ContainsKey(string key) => _behaviors.ContainsKey(key);

    public void Add(string key, IRegionBehavior behavior)
    {
        _behaviors.Add(key, behavior);
        behavior.Region = region;
        behavior.Attach();
    }
}

/// <summary>Handed to region adapters; this stand-in makes no behaviors itself.</summary>
public interface IRegionBehaviorFactory
{
}

public class RegionBehaviorFactory : IRegionBehaviorFactory
{
}
