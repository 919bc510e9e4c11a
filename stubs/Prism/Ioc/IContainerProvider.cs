// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using Prism.Mvvm;

namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);

    /// <summary>Resolves the registration made under name, such as a view registered for navigation.</summary>
    object Resolve(Type type, string name);
}

public interface IContainerRegistry
{
    IContainerRegistry RegisterInstance(Type type, object instance);

    IContainerRegistry RegisterSingleton(Type from, Type to);

    IContainerRegistry Register(Type from, Type to);

    IContainerRegistry Register(Type from, Type to, string name);
}

public interface IContainerExtension : IContainerProvider, IContainerRegistry
{
}

public static class ContainerExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
        registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

    /// <summary>Registers the view under its type name for navigation; navigation gives it a TViewModel.</summary>
    public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry)
    {
        ViewModelLocationProvider.Register<TView, TViewModel>();
        return registry.Register(typeof(object), typeof(TView), typeof(TView).Name);
    }
}
