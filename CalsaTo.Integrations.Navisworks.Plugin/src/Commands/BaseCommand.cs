/*
 * Base for Navisworks ribbon commands that the Ribbon Addon binds to buttons through ICommand. The
 * constructor finds the CalsaToRibbonCommandHandler plugin, loading it if needed, and takes its
 * Prism container. Services are resolved from that container when their members are read.
 * HandleError gives subclasses one delegate that logs an exception, disables the ribbon buttons
 * and reports the error to analytics.
 */
using System;
using System.Windows.Input;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Extensions;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.HeapAnalytics.Events.Misc;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI;
using Prism.Ioc;


namespace CalsaTo.Integrations.Navisworks.Plugin.Commands {
    public abstract class BaseCommand : ICommand {
        protected IContainerProvider ContainerProvider { get; }

        /// <summary>
        /// Resolved on each read, not cached, so this needs ContainerProvider to have been set by
        /// the constructor.
        /// </summary>
        protected ExceptionService ExceptionService => ContainerProvider.Resolve<ExceptionService>();
        protected UIConnectionStateController UiConnectionStateController => ContainerProvider
            .Resolve<UIConnectionStateController>();

        /// <summary>
        /// Subclasses can pass this delegate wherever an Action&lt;Exception&gt; is expected.
        /// </summary>
        protected Action<Exception> HandleError => ErrorCleanup;

        public event EventHandler CanExecuteChanged;

        protected BaseCommand() {
            /*
             * This class exists only to integrate this solution with the Ribbon Addon. The addon
             * wants to map an instance of a class inheriting ICommand to a button. Our plugin
             * requires an instance of a CalsaToRibbonCommandHandler to create buttons on the
             * Navisworks ribbon. 
             *
             */
            var calsaToRibbonCommands = Application.Plugins.FindPlugin(
                "CalsaToRibbonCommandHandler.ACX");

            // An already loaded instance is used first; TryLoadPlugin runs only when LoadedPlugin
            // is null.
            var calsaToRibbonCommandHandler =
                (CalsaToRibbonCommandHandler)calsaToRibbonCommands.LoadedPlugin ??
                (CalsaToRibbonCommandHandler)calsaToRibbonCommands.TryLoadPlugin();
            // If neither call yields a handler, ContainerProvider stays null.
            if (calsaToRibbonCommandHandler != null) {
                ContainerProvider = calsaToRibbonCommandHandler.ContainerProvider;
            }
        }

        /// <summary>
        /// Logs the exception, then disables the ribbon buttons, then sends a user-interface error
        /// event tagged with the ribbon area.
        /// </summary>
        void ErrorCleanup(Exception ex) {
            var uiConnectionStateController = UiConnectionStateController;
            var analytics = ContainerProvider.Resolve<Analytics>();
            var applicationLoggingService = ContainerProvider.Resolve<IApplicationLoggingService>();
            applicationLoggingService.LogError(ex);
            uiConnectionStateController.EnableRibbonButtons(false);
            analytics.RaiseErrorMessage(errorType: ErrorType.UserInterface.GetDescription(),
                error: ex.Message,
                fullMessage: ex.ToString(),
                area: Areas.Ribbon
            );
        }

        /// <summary>
        /// Each subclass decides availability and behaviour.
        /// </summary>
        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);
    }
}
