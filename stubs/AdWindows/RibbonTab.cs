// Stand-in for Autodesk AdWindows (AdWindows.dll), written from the plug-ins' calls: plain ribbon data, no drawing.

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
    }
}
