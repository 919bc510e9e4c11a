using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.UI.Factories;
using Prism.Ioc;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Opens the issue-set form for a new issue set.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandNewIssueSetLoadProxy : ExternalCommandLoadProxy
    {
        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            using var issueSetForm = calsaTo.ContainerProvider.Resolve<IssueSetFormFactory>().CreateIssueSetForm();
            calsaTo.Analytics?.CreateNewIssueSetsMessage(Areas.Revit);
            issueSetForm.ShowDialog();
            return Task.CompletedTask;
        }
    }
}
