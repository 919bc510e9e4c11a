using System.Windows;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;

/// <summary>
/// Interaction logic for IssueBimClashMetadataView.xaml. It is added to the "IssueDetailsContent"
/// region; a click on a clash item hands it to the BIM clash view model, which selects it and
/// points the camera.
/// </summary>
public partial class IssueBimClashMetadataView : UserControl
{
    public IssueBimClashMetadataView() => InitializeComponent();

    private void OnClashItemClick(object sender, RoutedEventArgs e)
    {
        if (((FrameworkElement)sender).DataContext is ClashTreeItemViewModel item
            && DataContext is IssueDetailsViewModel { IssueViewModel.BimClashMetadataViewModel: { } clashViewModel })
        {
            clashViewModel.ItemWithUpdatedSelection = item;
        }
    }
}
