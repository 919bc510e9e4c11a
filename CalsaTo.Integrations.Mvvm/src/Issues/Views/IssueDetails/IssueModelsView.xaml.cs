using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;

/// <summary>
/// Interaction logic for IssueModelsView.xaml, the models tab of the issue navigation view.
/// </summary>
public partial class IssueModelsView : UserControl
{
    public IssueModelsView(IssueModelsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
