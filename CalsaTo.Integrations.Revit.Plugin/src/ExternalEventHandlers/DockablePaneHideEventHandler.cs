using Autodesk.Revit.UI;

namespace CalsaTo.Integrations.Revit.Plugin.ExternalEventHandlers
{
    /// <summary>
    /// Hides the dock pane; run by Revit in API context after the external event is raised.
    /// </summary>
    public class DockablePaneHideEventHandler : IExternalEventHandler
    {
        private readonly DockablePaneId _dockablePaneId;

        public DockablePaneHideEventHandler(DockablePaneId dockablePaneId)
        {
            _dockablePaneId = dockablePaneId;
        }

        public void Execute(UIApplication app)
        {
            if (DockablePane.PaneExists(_dockablePaneId))
            {
                app.GetDockablePane(_dockablePaneId).Hide();
            }
        }

        public string GetName()
        {
            return nameof(DockablePaneHideEventHandler);
        }
    }
}
