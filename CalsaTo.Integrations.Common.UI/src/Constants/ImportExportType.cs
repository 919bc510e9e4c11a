/*
 * Names four import or export kinds, keeping documents API export and import apart.
 */
namespace CalsaTo.Integrations.Common.UI.Constants
{
    public enum ImportExportType
    {
        Issues,
        Viewpoints,
        DocumentsApiExport,
        DocumentsApiImport
    }
}
