/*
 * Adapts a Revit document to the wrapper interface: IFC export, title lookup, and reading and
 * writing an extensible storage entity on project information. Entity writes are committed in
 * their own transaction. Export runs inside a transaction that is always rolled back.
 */
using Autodesk.Revit.DB;

namespace CalsaTo.Integrations.Revit.UI.RevitWrappers
{
    public class DocumentRevit : DocumentWrapper
    {
        private Document document;

        public DocumentRevit(Document document)
        {
            this.document = document;
        }

        public bool Export(string folder, string filename, IFCExportOptionsWrapper ifcExportOptions)
        {
            Transaction transaction = new Transaction(document, "ExportIFC");
            transaction.Start();
            
            var result = false;

            try
            {
                // The cast requires options created as IFCExportOptionsRevit; any other wrapper
                // type throws InvalidCastException.
                result = document.Export(folder, filename, ((IFCExportOptionsRevit)ifcExportOptions).IfcExportOptions);
            }
            finally
            {
                // Rolling back discards any model changes made during export, while the export
                // still had an open transaction to run in.
                transaction.RollBack();
            }
            
            return result;
        }

        public string GetTitle()
        {
            return document.Title;
        }

        public void SetProjectInformationEntity(EntityWrapper entity)
        {
            Transaction transaction = new Transaction(document, "WriteEntity");
            transaction.Start();
            document.ProjectInformation.SetEntity(((EntityRevit) entity).Entity);
            transaction.Commit();
        }

        public EntityWrapper GetProjectInformationEntity(SchemaWrapper schemaWrapper)
        {
            var schema = ((SchemaRevit) schemaWrapper).Schema;
            var revitEntity = document.ProjectInformation.GetEntity(schema);
            if (revitEntity is null || !revitEntity.IsValid()) return null;
            return new EntityRevit(revitEntity);
        }
    }
}
