// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using DryIoc;
using Prism.Ioc;

namespace Prism.DryIoc;

public static class PrismIocExtensions
{
    public static IContainer GetContainer(this IContainerRegistry containerRegistry) =>
        ((DryIocContainerExtension)containerRegistry).Instance;
}
