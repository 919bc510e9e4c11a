/*
 * Runs the Documents API exporter on the active Revit document. The button is available only when
 * both the base check and the publish check allow it.
 */
using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Revit.Plugin.OpenCde;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Uploads the active model to the CDE through the Documents API.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandDocumentsApiExportLoadProxy : ExternalCommandLoadProxy
    {
        protected override async Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            // With no active UI document, a null document reaches the exporter.
            await new RevitDocumentsApiExporter(calsaTo, commandData.Application.ActiveUIDocument?.Document).ExecuteAsync();
        }

        public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The base check runs first and may log out a session the server rejects. The publish
            // check is asked only when the base check returns true.
            return base.IsCommandAvailable(applicationData, selectedCategories) && new PublishButtonAvailability().IsCommandAvailable(applicationData, selectedCategories);
        }
    }
}
