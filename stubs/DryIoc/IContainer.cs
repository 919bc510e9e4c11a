// Stand-in for the DryIoc library, written from the calls the project makes (not the real library).
using System;

namespace DryIoc;

/// <summary>The registration side of the container.</summary>
public interface IRegistrator
{
    void Register(Type serviceType, Type implementationType, IReuse reuse = null, string serviceKey = null);

    void RegisterInstance(Type serviceType, object instance);

    /// <summary>Every resolve of serviceType calls factory.</summary>
    void RegisterDelegate(Type serviceType, Func<object> factory);
}

public interface IContainer : IRegistrator
{
    object Resolve(Type serviceType, string serviceKey = null);
}
