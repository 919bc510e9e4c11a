// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionPropertyChanged));

    public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
        "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(OnRegionPropertyChanged));

    private readonly IContainerProvider _container;

    public RegionManager(IContainerProvider container)
    {
        _container = container;
        Regions = new RegionCollection(this, container);
    }

    public IRegionCollection Regions { get; }

    public IRegionManager AddToRegion(string regionName, string targetName)
    {
        Regions[regionName].Add(_container.Resolve(typeof(object), targetName), targetName);
        return this;
    }

    public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters = null) =>
        Regions[regionName].NavigationService.RequestNavigate(source, navigationParameters);

    public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

    public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

    public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

    public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

    /// <summary>
    /// Once a ContentControl has both a region name and a region manager, a region of that name is
    /// added to that manager; the region's active view is shown as the control's Content.
    /// </summary>
    private static void OnRegionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ContentControl contentControl && GetRegionName(d) is { } regionName && GetRegionManager(d) is { } regionManager)
        {
            var region = new SingleActiveRegion { Name = regionName };
            region.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == nameof(IRegion.ActiveView))
                {
                    contentControl.Content = region.ActiveView;
                }
            };
            regionManager.Regions.Add(region);
        }
    }
}
