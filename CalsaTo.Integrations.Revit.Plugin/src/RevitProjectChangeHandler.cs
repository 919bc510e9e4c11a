/*
 * Supplies the Revit-specific hooks of AbstractProjectChangeHandler. It shows or hides ribbon
 * panels based on whether the user has authenticated, and it hides the pane through an external
 * event. The loading-state and host-data hooks do nothing.
 */
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using CalsaTo.Integrations.Common.UI;
using CalsaTo.Integrations.Common.UI.Properties;
using Prism.Ioc;

namespace CalsaTo.Integrations.Revit.Plugin
{
    public class RevitProjectChangeHandler : AbstractProjectChangeHandler
    {
        /// <summary>
        /// Must be assigned before HidePanels runs; while it is null, hiding is skipped silently.
        /// </summary>
        public ExternalEvent CalsaToPaneHideEvent { get; set; }

        public RevitProjectChangeHandler(IContainerProvider containerProvider) : base(containerProvider)
        {
        }

        protected override void SetRibbonPanelVisibility()
        {
            // The tab is found by its title. If it has not been created yet, no panel visibility
            // changes.
            var tab = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Title == Resources.RIBBON_TAB_NAME);
            if (tab == null)
                return;

            var visibility = _bimApiService.UserHasAuthenticated;
            foreach (var panel in tab.Panels)
            {
                // Before sign-in, visibility is false, so only panels whose source name equals the
                // help title stay visible. After sign-in, every panel on the tab is shown.
                panel.IsVisible = visibility || panel.Source.Name == Resources.RIBBON_HELP_SOURCE_TITLE;
            }
        }

        protected override void HidePanels()
        {
            // Use the external event to hide the CalsaTo pane
            // This ensures it's called from the proper Revit API context
            CalsaToPaneHideEvent?.Raise();
        }

        protected override void SetPanelsToLoadingState()
        {
        }

        protected override void SetPanelsToLoadedState()
        {
        }

        protected override Task UpdateHostAppSpecificData()
        {
            return Task.CompletedTask;
        }
    }
}
