/*
 * Toggles the dock pane registered under the plug-in's pane id each time the command runs, sending
 * an analytics event first.
 */
using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Shows or hides the CalsaTo dock pane with the issues.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandCalsaToLoadProxy : ExternalCommandLoadProxy
    {
        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            var pane = commandData.Application.GetDockablePane(calsaTo.UserDockablePaneId);
            // Analytics may be null; then no event is sent, and the pane still toggles.
            calsaTo.Analytics?.ViewAndEditIssuesMessage(Areas.Revit);
            if (pane.IsShown())
            {
                pane.Hide();
            }
            else
            {
                pane.Show();
            }

            return Task.CompletedTask;
        }
    }
}
