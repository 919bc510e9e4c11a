using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Common.UI.Models;
using CalsaTo.Integrations.Common.UI.Properties;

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
    
        /// <summary>
        /// The closing message of an import: success or cancelled, each with or without errors;
        /// the text names the counts of the summary.
        /// </summary>
        public static MessageAndTitle BuildMessageAndTitle(ImportIssuesResultSummary summary, ImportExportType importExportType)
        {
            string template;
            string title;
            if (summary.Cancelled)
            {
                template = summary.Failed > 0 ? Resources.IMPORTCLASHES_WORKERCOMPLETED_CANCEL_WITH_ERROR_MESSAGE : Resources.IMPORTCLASHES_WORKERCOMPLETED_CANCEL_MESSAGE;
                title = summary.Failed > 0 ? Resources.IMPORTCLASHES_WORKERCOMPLETED_CANCEL_WITH_ERROR_MESSAGE_TITLE : Resources.IMPORTCLASHES_WORKERCOMPLETED_CANCEL_MESSAGE_TITLE;
            }
            else
            {
                template = summary.Failed > 0 ? Resources.IMPORTCLASHES_WORKERCOMPLETED_SUCCESS_WITH_ERROR_MESSAGE : Resources.IMPORTCLASHES_WORKERCOMPLETED_SUCCESS_MESSAGE;
                title = summary.Failed > 0 ? Resources.IMPORTCLASHES_WORKERCOMPLETED_SUCCESS_WITH_ERROR_MESSAGE_TITLE : Resources.IMPORTCLASHES_WORKERCOMPLETED_SUCCESS_MESSAGE_TITLE;
            }

            // Placeholders: {0} published, {1} chosen, {2} failed, {3} not processed, {4} the noun.
            var message = string.Format(template,
                summary.Succeeded, summary.Total, summary.Failed, summary.NotProcessed, GetImportTypeName(importExportType));
            return new MessageAndTitle(message, title);
        }
    }
}
