// Stand-in for Autodesk AdWindows (AdWindows.dll), written from the plug-ins' calls: plain ribbon data, no drawing.

namespace Autodesk.Windows
{
    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }
}
