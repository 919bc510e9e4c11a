using System;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

/// <summary>
/// One association of a host model with a server model stack. Entries with the same values are
/// equal.
/// </summary>
public class MappingEntry
{
    public MappingEntry(string calvarixModelId, Guid navisworksModelId, MappingStatus mappingStatus)
    {
        CalvarixModelId = calvarixModelId;
        NavisworksModelId = navisworksModelId;
        MappingStatus = mappingStatus;
    }

    public string CalvarixModelId { get; }

    public Guid NavisworksModelId { get; }

    public MappingStatus MappingStatus { get; }

    public override bool Equals(object obj)
    {
        return obj is MappingEntry other && CalvarixModelId == other.CalvarixModelId
                                         && NavisworksModelId == other.NavisworksModelId
                                         && MappingStatus == other.MappingStatus;
    }

    public override int GetHashCode()
    {
        return ((CalvarixModelId?.GetHashCode() ?? 0) * 397 ^ NavisworksModelId.GetHashCode()) * 397 ^ (int)MappingStatus;
    }
}
