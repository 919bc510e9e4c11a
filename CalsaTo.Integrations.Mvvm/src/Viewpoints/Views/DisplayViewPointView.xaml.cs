using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Viewpoints.Views;

/// <summary>
/// Interaction logic for DisplayViewPointView.xaml; the dialog service gives it the
/// DisplayViewPointViewModel of the same name.
/// </summary>
public partial class DisplayViewPointView : UserControl
{
    public DisplayViewPointView() => InitializeComponent();
}
