/*
 * Declares an IFC export options wrapper whose only setting toggles whether site elevation is
 * included.
 */
namespace CalsaTo.Integrations.Revit.UI.RevitWrappers;

public interface IFCExportOptionsWrapper
{
    void includeSiteElevation(bool includeSiteElevation);
}
