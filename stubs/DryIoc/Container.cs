// Stand-in for the DryIoc library, written from the calls the project makes (not the real library).
// Every registration and resolve is handed on to a Unity container, so a later registration of a
// service replaces an earlier one, and unregistered concrete classes resolve by constructor injection.
using System;
using Unity;
using Unity.Lifetime;

namespace DryIoc;

public class Container : IContainer
{
    private readonly IUnityContainer _unity = new UnityContainer();

    public void Register(Type serviceType, Type implementationType, IReuse reuse = null, string serviceKey = null) =>
        _unity.RegisterType(serviceType, implementationType, serviceKey,
            reuse == Reuse.Singleton ? new ContainerControlledLifetimeManager() : new TransientLifetimeManager());

    public void RegisterInstance(Type serviceType, object instance) =>
        _unity.RegisterInstance(serviceType, null, instance, new ContainerControlledLifetimeManager());

    public void RegisterDelegate(Type serviceType, Func<object> factory) =>
        _unity.RegisterFactory(serviceType, null, (_, _, _) => factory(), new TransientLifetimeManager());

    public object Resolve(Type serviceType, string serviceKey = null) => _unity.Resolve(serviceType, serviceKey);
}
