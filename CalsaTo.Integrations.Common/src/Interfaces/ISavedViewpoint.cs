using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;

namespace CalsaTo.Integrations.Common.Interfaces
{
    /// <summary>
    /// Reads the host document's saved views as a tree of viewpoints.
    /// </summary>
    public interface ISavedViewpoint
    {
        IList<SavedViewpoint> GetSavedViewpoints();
    }
}
