using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Dialogs.Views;

/// <summary>
/// Interaction logic for SignInView.xaml; the dialog service gives it the SignInViewModel of the
/// same name.
/// </summary>
public partial class SignInView : UserControl
{
    public SignInView() => InitializeComponent();
}
