using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;

/// <summary>
/// Interaction logic for IssueAssigneeView.xaml. It is added to the "IssueDetailsContent" region and binds to
/// the issue details view model it inherits from that region's host.
/// </summary>
public partial class IssueAssigneeView : UserControl
{
    public IssueAssigneeView() => InitializeComponent();
}
