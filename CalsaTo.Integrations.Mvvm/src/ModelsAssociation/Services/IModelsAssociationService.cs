/*
 * Asynchronously returns MappingStackModel entries for a project id, with a flag choosing whether
 * hidden ones are included.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;

public interface IModelsAssociationService
{
    Task<List<MappingStackModel>> GetAssociatedModelsAsync(long projectId, bool includeHidden);
}
