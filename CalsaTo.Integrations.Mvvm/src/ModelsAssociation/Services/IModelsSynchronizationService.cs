/*
 * Runs synchronization asynchronously, lets callers set the ModelsSynchronizationState directly,
 * and raises SynchronizationStateChanged with ModelsSynchronizationArgs for listeners.
 */
using System;
using System.Threading.Tasks;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;

public interface IModelsSynchronizationService
{
    event System.Action<ModelsSynchronizationArgs> SynchronizationStateChanged;

    Task Synchronize();

    void SetSynchronizationState(ModelsSynchronizationState state);
}
