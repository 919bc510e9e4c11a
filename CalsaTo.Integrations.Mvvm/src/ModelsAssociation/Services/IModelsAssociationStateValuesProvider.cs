/*
 * Maps a ModelsSynchronizationState to its ModelsAssociationStateValues; an Initializing argument
 * is indistinguishable from Disabled here.
 */
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;

public interface IModelsAssociationStateValuesProvider
{
    ModelsAssociationStateValues GetStateValues(ModelsSynchronizationState state);
}
