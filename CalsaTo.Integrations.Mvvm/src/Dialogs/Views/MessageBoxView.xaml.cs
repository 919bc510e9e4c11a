using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Dialogs.Views;

/// <summary>
/// Interaction logic for MessageBoxView.xaml; the dialog service gives it the MessageBoxViewModel
/// of the same name.
/// </summary>
public partial class MessageBoxView : UserControl
{
    public MessageBoxView() => InitializeComponent();
}
