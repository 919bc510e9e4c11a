using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Behaviors;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;
using CalsaTo.Integrations.Mvvm.Prism.Adapters;
using CalsaTo.Integrations.Mvvm.Views;
using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;

/// <summary>
/// Interaction logic for IssueDetailsView.xaml, the details tab of the issue navigation view. Its
/// stack panel hosts the "IssueDetailsContent" region the view model fills, and the view is the
/// view model's scroll controller.
/// </summary>
public partial class IssueDetailsView : UserControl, IRegionHostView, IScrollController
{
    private readonly StackPanelRegionAdapter _stackPanelRegionAdapter;

    public IssueDetailsView(IssueDetailsViewModel viewModel, StackPanelRegionAdapter stackPanelRegionAdapter)
    {
        _stackPanelRegionAdapter = stackPanelRegionAdapter;
        InitializeComponent();
        viewModel.ScrollController = this;
        DataContext = viewModel;
    }

    public void AddRegions(IRegionManager regionManager)
    {
        if (regionManager.Regions.All(r => r.Name != IssuesRegionNames.IssueDetailsContent))
        {
            regionManager.Regions.Add(_stackPanelRegionAdapter.Initialize(IssueDetailsContent, IssuesRegionNames.IssueDetailsContent));
        }
    }

    public void ScrollToTop()
    {
        ContentScrollViewer.ScrollToTop();
    }

    public void ScrollIntoView(object item)
    {
        (item as FrameworkElement)?.BringIntoView();
    }
}
