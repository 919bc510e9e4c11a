/*
 * Wraps a Revit extensible storage schema so it can be passed through the wrapper interfaces.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

namespace CalsaTo.Integrations.Revit.UI.RevitWrappers
{
    public class SchemaRevit : SchemaWrapper
    {
        private Schema schema;
        public SchemaRevit(Schema schema)
        {
            this.schema = schema;
        }
        
        public Schema Schema => schema;
    }
}
