/*
 * Lets a view model pass a WinForms control to its hosting view.
 */
using System.Windows.Forms;

namespace CalsaTo.Integrations.WinFormsIntegration.Views
{
    public interface IWinFormHost
    {
        void SetChild(Control control);
    }
}
