using System.Linq;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels;
using CalsaTo.Integrations.Mvvm.Prism.Adapters;
using CalsaTo.Integrations.Mvvm.Views;
using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Issues.Views;

/// <summary>
/// Interaction logic for IssueNavigationView.xaml. Its tab control hosts the "IssueDetails" region
/// that the details, models and comments views are added to.
/// </summary>
public partial class IssueNavigationView : UserControl, IRegionHostView
{
    private readonly TabControlRegionAdapter _tabControlRegionAdapter;

    public IssueNavigationView(IssueNavigationViewModel viewModel, TabControlRegionAdapter tabControlRegionAdapter)
    {
        _tabControlRegionAdapter = tabControlRegionAdapter;
        InitializeComponent();
        DataContext = viewModel;
    }

    public void AddRegions(IRegionManager regionManager)
    {
        if (regionManager.Regions.All(r => r.Name != IssuesRegionNames.IssueDetails))
        {
            regionManager.Regions.Add(_tabControlRegionAdapter.Initialize(IssueDetailsTabControl, IssuesRegionNames.IssueDetails));
        }
    }
}
