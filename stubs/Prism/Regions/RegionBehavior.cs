// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Collections.Generic;

namespace Prism.Regions;

public interface IRegionBehavior
{
}

public abstract class RegionBehavior : IRegionBehavior
{
    public IRegion Region { get; set; }

    protected abstract void OnAttach();
}

public interface IRegionBehaviorCollection
{
    IRegionBehavior this[string key] { get; }

    bool ContainsKey(string key);
}

/// <summary>A region's behaviors by key; the project adds none, so it stays empty.</summary>
public class RegionBehaviorCollection : IRegionBehaviorCollection
{
    private readonly Dictionary<string, IRegionBehavior> _behaviors = new();

    public IRegionBehavior this[string key] => _behaviors[key];

    public bool ContainsKey(string key) => _behaviors.ContainsKey(key);
}

/// <summary>Handed to region adapters; this stand-in makes no behaviors itself.</summary>
public interface IRegionBehaviorFactory
{
}

public class RegionBehaviorFactory : IRegionBehaviorFactory
{
}
