using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Reloads the project list and the project's data.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandRefreshLoadProxy : ExternalCommandLoadProxy
    {
        protected override Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            return calsaTo.OnButtonRefreshClick(CancellationToken.None);
        }
    }
}
