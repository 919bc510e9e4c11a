using System.Windows.Controls;
using Autodesk.Revit.UI;

namespace CalsaTo.Integrations.Revit.Plugin.OpenCdeProto
{
    /// <summary>
    /// Prototype dock pane of the OpenCDE documents workflow (development feature): a page telling where the
    /// documents commands are.
    /// </summary>
    public class OpenCdeProtoPage : Page, IDockablePaneProvider
    {
        public OpenCdeProtoPage()
        {
            Title = "OpenCDE proto";
            Content = new TextBlock { Text = "OpenCDE documents: use the Models panel to upload or open documents.", Margin = new System.Windows.Thickness(8) };
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
        }
    }
}
