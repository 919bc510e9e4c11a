// Stand-in for Autodesk AdWindows (AdWindows.dll), written from the plug-ins' calls: plain ribbon data, no drawing.

namespace Autodesk.Windows
{
    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }
}
