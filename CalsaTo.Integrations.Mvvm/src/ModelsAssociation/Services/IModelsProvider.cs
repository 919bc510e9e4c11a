/*
 * Supplies models two ways: project-scoped MappingStackModel entries asynchronously, and a
 * synchronous Model list optionally including hidden ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;

public interface IModelsProvider
{
    Task<IList<MappingStackModel>> GetCalvarixModels(long projectId);
    IList<Model> GetModels(bool includeHidden);
}
