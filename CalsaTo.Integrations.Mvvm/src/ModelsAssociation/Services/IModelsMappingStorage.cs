/*
 * Asynchronously loads a MappingState keyed by data source URL and project id, and saves one under
 * a data source URL.
 */
using System.Threading.Tasks;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;

public interface IModelsMappingStorage
{
    Task<MappingState> GetMappingState(string dataSourceUrl, long projectId);
    Task  Save(string dataSourceUrl, MappingState mappingState);
}
