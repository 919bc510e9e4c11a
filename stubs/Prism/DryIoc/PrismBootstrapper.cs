// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using Prism.Ioc;

namespace Prism.DryIoc;

/// <summary>A bootstrapper whose container is DryIoc.</summary>
public abstract class PrismBootstrapper : PrismBootstrapperBase
{
    protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();
}
