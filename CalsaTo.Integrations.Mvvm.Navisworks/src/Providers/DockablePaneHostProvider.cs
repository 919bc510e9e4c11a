/*
 * Wraps the WPF shell from the base provider's CreateShell in a WinForms ElementHost, so a
 * WinForms docking pane can display it. The callback runs once the shell has loaded.
 */
using CalsaTo.Integrations.Mvvm.Providers;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace CalsaTo.Integrations.Mvvm.Navisworks.Providers
{
    public class DockablePaneHostProvider : DockablePaneProviderBase, IDockablePaneHostProvider
    {

        public Control CreateHostControl(IControllerRegionManager regionManager, Action shellLoadedAction)
        {
            var hostControl = new ElementHost
            {
                AutoSize = true,
                Child = (System.Windows.UIElement)CreateShell(regionManager, shellLoadedAction)
            };
            // CreateControl creates the host's handle and child controls now, even though the host
            // is not yet visible.
            hostControl.CreateControl();

            return hostControl;
        }
    }
}
