/*
 * Holds one project's stored associations: the project id, under which the storage files this
 * state within a data source URL, and the entry list as given.
 */
using System.Collections.Generic;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

/// <summary>
/// The associations stored for one project.
/// </summary>
public class MappingState
{
    public MappingState(long projectId, List<MappingEntry> mappingEntries)
    {
        ProjectId = projectId;
        MappingEntries = mappingEntries;
    }

    public long ProjectId { get; }

    public List<MappingEntry> MappingEntries { get; }
}
