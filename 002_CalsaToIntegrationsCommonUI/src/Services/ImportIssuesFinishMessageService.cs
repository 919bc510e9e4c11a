using CalsaTo.Integrations.Common.UI.Constants;

namespace CalsaTo.Integrations.Common.UI.Services
{
    public static class ImportIssuesFinishMessageService
    {
        /// <summary>
        /// The plural noun for what an import or export handles, as used in progress and summary texts.
        /// </summary>
        public static string GetImportTypeName(ImportExportType importExportType)
        {
            switch (importExportType)
            {
                case ImportExportType.Viewpoints:
                    return "viewpoints";
                case ImportExportType.DocumentsApiExport:
                case ImportExportType.DocumentsApiImport:
                    return "documents";
                default:
                    return "issues";
            }
        }
    }
}
