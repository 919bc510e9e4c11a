namespace CalsaTo.Integrations.Mvvm.Revit.PublishToCalvarix.Enums;

/// <summary>
/// The file formats a Revit model can be published in.
/// </summary>
public enum ModelFormat
{
    IFC,
    RVT
}
