using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Filters;

namespace CalsaTo.Integrations.Mvvm.Issues.Views;

/// <summary>
/// Interaction logic for IssueFiltersView.xaml, the filters panel the issues list navigates to.
/// </summary>
public partial class IssueFiltersView : UserControl
{
    public IssueFiltersView(IssueFiltersViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
