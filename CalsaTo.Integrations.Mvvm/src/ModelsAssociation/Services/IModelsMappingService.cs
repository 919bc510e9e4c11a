/*
 * Asynchronously checks a project's mapping for changes, returning a bool, and fetches the current
 * MappingEntry list.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;

public interface IModelsMappingService
{
    Task<bool> CheckMappingChanges(long projectId);
    Task<List<MappingEntry>> GetMapping();
}
