using System.Windows;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;

/// <summary>
/// Interaction logic for IssueViewpointsView.xaml. It is added to the "IssueDetailsContent"
/// region; a click on a thumbnail hands the clicked viewpoint to the details view model.
/// </summary>
public partial class IssueViewpointsView : UserControl
{
    public IssueViewpointsView() => InitializeComponent();

    private void OnViewpointClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is IssueDetailsViewModel viewModel)
        {
            viewModel.ViewpointClickedCommand.Execute(
                new ItemClickedRoutedEventArgs(e.RoutedEvent, sender, ((FrameworkElement)sender).DataContext, true));
        }
    }
}
