using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for MappingsConfirmationView.xaml; the dialog service gives it the
    /// MappingsConfirmationViewModel of the same name. Cancel closes with None, so only Discard
    /// (Ignore) lets the mapping dialog close.
    /// </summary>
    public partial class MappingsConfirmationView : UserControl
    {
        public MappingsConfirmationView()
        {
            InitializeComponent();
        }
    }
}
