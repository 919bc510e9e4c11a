using System;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Mvvm.Issues;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.Mvvm.Providers;

namespace CalsaTo.Integrations.Mvvm.Revit.Providers;

/// <summary>
/// Puts the shared WPF shell into the Revit dock pane; the pane starts hidden, docked on the right. Once the shell
/// has loaded, its region shows the issues list, as the Navisworks pane does.
/// </summary>
public class CalsaToDockablePaneHostProvider : DockablePaneProviderBase, ICalsaToDockablePaneHostProvider
{
    private IControllerRegionManager _regionManager;
    private Action _hidePane;

    public void SetParameters(IControllerRegionManager regionManager, Action hidePane)
    {
        _regionManager = regionManager;
        _hidePane = hidePane;
    }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        data.FrameworkElement = CreateShell(_regionManager, () =>
        {
            _regionManager.RequestNavigate("ShellContent", IssueViewNames.IssuesListView);
            _hidePane?.Invoke();
        });
        data.InitialState = new DockablePaneState { DockPosition = DockPosition.Right };
    }
}
