/*
 * Wraps a Revit extensible storage entity to read and write string fields by name, and exposes the
 * entity so it can be stored on elements.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

namespace CalsaTo.Integrations.Revit.UI.RevitWrappers
{
    public class EntityRevit : EntityWrapper
    {
        private Entity entity;
        public EntityRevit(Entity entity)
        {
            this.entity = entity;
        }

        public void SetValue(string key, string value)
        {
            entity.Set<string>(key ,value);
        }

        public string GetValue(string key)
        {
            return entity.Get<string>(key);
        }

        public Entity Entity => entity;
    }
}
