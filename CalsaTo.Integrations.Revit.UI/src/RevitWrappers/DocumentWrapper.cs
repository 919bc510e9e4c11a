/*
 * Declares a wrapper over a Revit document that exports it to IFC with options, reads its title,
 * and stores or reads a project-information entity for a schema.
 */
namespace CalsaTo.Integrations.Revit.UI.RevitWrappers;

public interface DocumentWrapper
{
    bool Export(string folder, string filename, IFCExportOptionsWrapper ifcExportOptions);
    string GetTitle();
    void SetProjectInformationEntity(EntityWrapper entity);
    EntityWrapper GetProjectInformationEntity(SchemaWrapper schema);
}
