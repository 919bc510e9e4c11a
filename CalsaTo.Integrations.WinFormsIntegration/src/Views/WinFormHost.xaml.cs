/*
 * WPF user control that embeds a single WinForms control, which SetChild swaps in through the
 * FormsHost element.
 */
using System.Windows.Forms;

using CalsaTo.Integrations.WinFormsIntegration.ViewModels;

namespace CalsaTo.Integrations.WinFormsIntegration.Views
{
    public partial class WinFormHost : System.Windows.Controls.UserControl, IWinFormHost
    {
        public WinFormHost()
        {
            InitializeComponent();
        }

        public void SetChild(Control control)
        {
            FormsHost.Child = control;
        }
    }
}
