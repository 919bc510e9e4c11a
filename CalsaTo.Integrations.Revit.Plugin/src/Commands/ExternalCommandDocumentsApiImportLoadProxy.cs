using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Revit.Plugin.OpenCde;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Downloads models chosen in the CDE through the Documents API and opens them.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandDocumentsApiImportLoadProxy : ExternalCommandLoadProxy
    {
        protected override async Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            await new RevitDocumentsApiImporter(calsaTo, commandData.Application).ExecuteAsync();
        }
    }
}
