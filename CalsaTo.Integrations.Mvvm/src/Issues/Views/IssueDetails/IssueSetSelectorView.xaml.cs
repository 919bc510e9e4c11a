using System.Windows;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;

/// <summary>
/// Interaction logic for IssueSetSelectorView.xaml. Its DataContext is an IssueSetSelectorViewModel:
/// a set picked in the drop-down moves from Items to SelectedItems, and a removed one moves back.
/// </summary>
public partial class IssueSetSelectorView : UserControl
{
    public IssueSetSelectorView() => InitializeComponent();

    private void OnAddSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox { SelectedItem: IssueSetViewModel issueSet } comboBox && DataContext is IssueSetSelectorViewModel viewModel)
        {
            comboBox.SelectedItem = null;
            viewModel.Items.Remove(issueSet);
            viewModel.SelectedItems.Add(issueSet);
        }
    }

    private void OnRemoveClick(object sender, RoutedEventArgs e)
    {
        if (((FrameworkElement)sender).DataContext is IssueSetViewModel issueSet && DataContext is IssueSetSelectorViewModel viewModel)
        {
            viewModel.SelectedItems.Remove(issueSet);
            viewModel.Items?.Add(issueSet);
        }
    }
}
