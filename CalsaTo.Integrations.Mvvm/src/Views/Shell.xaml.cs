/*
 * Content control for the shell that keeps the region manager passed to its constructor and
 * exposes it as a read-only property.
 */
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Views;

/// <summary>
/// Interaction logic for Shell.xaml
/// </summary>
public partial class Shell : ContentControl
{
    public Shell(IControllerRegionManager regionManager)
    {
        // Null is rejected before InitializeComponent, so RegionManager is already set when the
        // XAML loads.
        RegionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        InitializeComponent();
    }

    public IControllerRegionManager RegionManager { get; }
}
