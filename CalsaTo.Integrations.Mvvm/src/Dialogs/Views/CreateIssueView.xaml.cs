using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Dialogs.Views;

/// <summary>
/// Interaction logic for CreateIssueView.xaml; the dialog service gives it the CreateIssueViewModel
/// of the same name.
/// </summary>
public partial class CreateIssueView : UserControl
{
    public CreateIssueView() => InitializeComponent();
}
