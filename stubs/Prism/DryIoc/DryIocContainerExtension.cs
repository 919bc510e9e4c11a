// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using DryIoc;
using Prism.Ioc;

namespace Prism.DryIoc;

/// <summary>Prism's container interfaces over a DryIoc container.</summary>
public class DryIocContainerExtension : IContainerExtension
{
    public IContainer Instance { get; } = new Container();

    public object Resolve(Type type) => Instance.Resolve(type);

    public object Resolve(Type type, string name) => Instance.Resolve(type, name);

    public IContainerRegistry RegisterInstance(Type type, object instance)
    {
        Instance.RegisterInstance(type, instance);
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        Instance.Register(from, to, Reuse.Singleton);
        return this;
    }

    public IContainerRegistry Register(Type from, Type to)
    {
        Instance.Register(from, to, Reuse.Transient);
        return this;
    }

    public IContainerRegistry Register(Type from, Type to, string name)
    {
        Instance.Register(from, to, Reuse.Transient, name);
        return this;
    }
}
