using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Dialogs;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Opens the new-issue dialog, which captures the current 3D view; only with a project model open.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandNewIssueLoadProxy : ExternalCommandLoadProxy
    {
        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            if (calsaTo.ContainerProvider.Resolve<IViewer>().IsModelLoaded())
            {
                var parameters = new DialogParameters { { "OwnerWindowHandle", commandData.Application.MainWindowHandle } };
                calsaTo.ContainerProvider.Resolve<IDesignIssueDialogService>().ShowManagedDialog("CreateIssueView", parameters, null);
            }

            calsaTo.Analytics?.CreateNewIssuesMessage(Areas.Revit);
            return Task.CompletedTask;
        }
    }
}
