using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Dialogs.Views;

/// <summary>
/// Interaction logic for ProgressDialogView.xaml; the dialog service gives it the
/// ProgressDialogViewModel of the same name.
/// </summary>
public partial class ProgressDialogView : UserControl
{
    public ProgressDialogView() => InitializeComponent();
}
