/*
 * Builds a Shell view bound to the given region manager and, if a callback is supplied, runs it
 * once when the shell first raises Loaded.
 */
using System;
using System.Windows;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.Mvvm.Views;

namespace CalsaTo.Integrations.Mvvm.Providers;

public abstract class DockablePaneProviderBase
{
    protected Shell CreateShell(IControllerRegionManager regionManager, Action shellLoadedAction)
    {
        Shell shellView = new Shell(regionManager);

        void OnShellLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing before invoking keeps the callback to a single run even if Loaded
            // fires again later.
            shellView.Loaded -= OnShellLoaded;

            shellLoadedAction?.Invoke();
        }

        if (shellLoadedAction is not null)
        {
            shellView.Loaded += OnShellLoaded;
        }

        return shellView;
    }
}
