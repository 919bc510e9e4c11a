/*
 * Four distinct states; Initializing and NoStateInformation both equal Disabled (1).
 */
namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

public enum ModelsSynchronizationState
{
    Normal,
    Disabled,
    Update,
    Warning,
    Initializing = Disabled,
    NoStateInformation = Disabled
}
