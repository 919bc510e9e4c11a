using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Tells the plug-in and host versions and whether an update is available, then puts the ribbon back into its
    /// state.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandAboutLoadProxy : ExternalCommandLoadProxy
    {
        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            var pluginVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var text = $"CalsaTo {pluginVersion}\n{calsaTo.RevitHostApplicationService.Version}\n" +
                       $"Update: {calsaTo.UiConnectionStateController.IsThereAnUpdateCandidate}";
            MessageBox.Show(text, Common.UI.Properties.Resources.RIBBON_ABOUT_BUTTON_NAME);
            calsaTo.UiConnectionStateController.ChangeState(false);
            return Task.CompletedTask;
        }
    }
}
