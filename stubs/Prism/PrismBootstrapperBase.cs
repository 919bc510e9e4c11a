// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace Prism;

/// <summary>
/// Run makes the container, registers Prism's own services and the application's
/// (RegisterRequiredTypes), then calls OnInitialized.
/// </summary>
public abstract class PrismBootstrapperBase
{
    private IContainerExtension _containerExtension;

    public IContainerProvider Container => _containerExtension;

    public void Run()
    {
        _containerExtension = CreateContainerExtension();
        RegisterRequiredTypes(_containerExtension);
        OnInitialized();
    }

    protected abstract IContainerExtension CreateContainerExtension();

    protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterInstance(typeof(IContainerExtension), _containerExtension);
        containerRegistry.RegisterInstance(typeof(IContainerProvider), _containerExtension);
        containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
        containerRegistry.RegisterSingleton<IRegionBehaviorFactory, RegionBehaviorFactory>();
    }

    protected virtual void OnInitialized()
    {
    }
}
