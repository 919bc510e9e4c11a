using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for ModelsAssociationView.xaml; the dialog service gives it the
    /// ModelsAssociationViewModel of the same name. Closing a model drop-down runs the view
    /// model's selection command (held in the drop-down's Tag), which reorders the choices.
    /// </summary>
    public partial class ModelsAssociationView : UserControl
    {
        public ModelsAssociationView()
        {
            InitializeComponent();
        }

        private void OnCalvarixModelDropDownClosed(object sender, EventArgs e)
        {
            ((sender as FrameworkElement)?.Tag as ICommand)?.Execute(null);
        }
    }
}
