/*
 * Ribbon command that opens the managed "IssuesFromViewpointsView" dialog, owned by Revit's main
 * window, then sends an analytics event for the Revit area. The button is available only when both
 * the base check and the publish availability check pass.
 */
using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Dialogs;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Opens the dialog that publishes the model's saved 3D views as issues.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandPublish3DViewLoadProxy : ExternalCommandLoadProxy
    {
        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            var parameters = new DialogParameters { { "OwnerWindowHandle", commandData.Application.MainWindowHandle } };
            calsaTo.ContainerProvider.Resolve<IDesignIssueDialogService>().ShowManagedDialog("IssuesFromViewpointsView", parameters, null);
            // Analytics may be null, and then no event is sent; the event follows the return of
            // ShowManagedDialog.
            calsaTo.Analytics?.CreateIssuesFromViewpointsMessage(Areas.Revit);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only a project document has saved 3D views to publish.
        /// </summary>
        public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The base check runs first, so a session the server no longer accepts is handled even
            // when publishing is unavailable.
            return base.IsCommandAvailable(applicationData, selectedCategories) && new PublishButtonAvailability().IsCommandAvailable(applicationData, selectedCategories);
        }
    }
}
