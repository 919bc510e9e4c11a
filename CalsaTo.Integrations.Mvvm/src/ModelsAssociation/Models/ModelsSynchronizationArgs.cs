/*
 * Carries the state that ModelsSynchronizationService raises through SynchronizationStateChanged;
 * the value is fixed at construction.
 */
namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

public class ModelsSynchronizationArgs
{
    public ModelsSynchronizationArgs(ModelsSynchronizationState synchronizationState)
    {
        SynchronizationState = synchronizationState;
    }

    public ModelsSynchronizationState SynchronizationState { get; }
}
