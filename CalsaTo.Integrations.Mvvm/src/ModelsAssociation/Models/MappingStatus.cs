/*
 * Three distinct values; every alias equals one of them, so Mapped, Model and ReMapping all
 * compare equal to Confirmed (2).
 */
namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

public enum MappingStatus
{
    Unmatched = 0,
    Suggested = 1,
    Confirmed = 2,
    NotSet = Unmatched,
    NotMapped = Unmatched,
    SuggestedModel = Suggested,
    Model = Confirmed,
    Mapped = Confirmed,
    ReMapping = Confirmed,
}
