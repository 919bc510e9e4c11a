using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.WinFormsIntegration.Forms;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Shows the About dialog, then puts the ribbon back into its state.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandAboutLoadProxy : ExternalCommandLoadProxy
    {
        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            new AboutBox(calsaTo.ContainerProvider).ShowDialog();
            calsaTo.UiConnectionStateController.ChangeState(false);
            return Task.CompletedTask;
        }
    }
}
