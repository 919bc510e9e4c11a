using System.Threading;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.PublishToCalvarix;
using CalsaTo.Integrations.Common.Templating;
using CalsaTo.Integrations.Registration;
using CalsaTo.Integrations.Revit.UI.ExternalCommands;
using CalsaTo.Integrations.Revit.UI.ExternalEventHandlers;
using CalsaTo.Integrations.Revit.UI.ModelStack;
using CalsaTo.Integrations.Revit.UI.ModelStack.Entries;
using CalsaTo.Integrations.Revit.UI.ModelStack.Fragments;
using CalsaTo.Integrations.Revit.UI.Services;
using CalsaTo.Integrations.Revit.UI.ViewModels;
using CalsaTo.Integrations.Revit.UI.Views;
using Prism.Events;
using Prism.Ioc;

namespace CalsaTo.Integrations.Mvvm.Revit;

/// <summary>
/// Revit-specific bootstrapper; the UI synchronization context is handed straight to the shared
/// base so its registrations and UI dispatch behave as in other hosts.
/// </summary>
public class RevitBootstrapper(SynchronizationContext uiSynchronizationContext) : Bootstrapper(uiSynchronizationContext)
{
    protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
    {
        // Base registrations run first, so this host only adds what is Revit-specific on top of
        // them.
        base.RegisterRequiredTypes(containerRegistry);
        
        // Singleton so every consumer resolved from the container shares one host application
        // service.
        containerRegistry.RegisterSingleton<IHostApplicationService, RevitHostApplicationService>();
    }
}
