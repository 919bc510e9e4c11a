// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace Prism;

/// <summary>
/// Run makes the container, registers Prism's own services (RegisterRequiredTypes), then the
/// application's (RegisterTypes), then calls OnInitialized.
/// </summary>
public abstract class PrismBootstrapperBase
{
    private IContainerExtension _containerExtension;

    public IContainerProvider Container => _containerExtension;

    public void Run()
    {
        _containerExtension = CreateContainerExtension();
        RegisterRequiredTypes(_containerExtension);
        RegisterTypes(_containerExtension);
        OnInitialized();
    }

    protected abstract IContainerExtension CreateContainerExtension();

    protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterInstance(typeof(IContainerExtension), _containerExtension);
        containerRegistry.RegisterInstance(typeof(IContainerProvider), _containerExtension);
        containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
        containerRegistry.RegisterSingleton<IRegionManager, RegionManager>();
        containerRegistry.RegisterSingleton<IRegionBehaviorFactory, RegionBehaviorFactory>();
    }

    protected virtual void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }

    protected virtual void OnInitialized()
    {
    }
}
