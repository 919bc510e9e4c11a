/*
 * Pairs a model format with a flag for whether it is offered; both constructor values stay
 * settable afterwards.
 */
using CalsaTo.Integrations.Mvvm.Revit.PublishToCalvarix.Enums;

namespace CalsaTo.Integrations.Mvvm.Revit.PublishToCalvarix;

public class AvailableModelFormat(ModelFormat modelFormat, bool isAvailable)
{
    public ModelFormat ModelFormat { get; set; } = modelFormat;
    public bool IsAvailable { get; set; } = isAvailable;
}
