using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;

/// <summary>
/// Interaction logic for IssueCommentsView.xaml, the comments tab of the issue navigation view.
/// </summary>
public partial class IssueCommentsView : UserControl
{
    public IssueCommentsView(IssueCommentsViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
