// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Windows;

namespace Prism.Regions.Behaviors;

public interface IHostAwareRegionBehavior : IRegionBehavior
{
    DependencyObject HostControl { get; set; }
}
