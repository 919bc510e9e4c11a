using System;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Mvvm.Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Revit.Providers;

/// <summary>
/// The CalsaTo dock pane handed to Revit; it is given its region manager and the pane-hide callback before
/// Revit sets it up.
/// </summary>
public interface ICalsaToDockablePaneHostProvider : IDockablePaneProvider
{
    void SetParameters(IControllerRegionManager regionManager, Action hidePane);
}
