// Stand-in for Autodesk AdWindows (AdWindows.dll), written from the plug-ins' calls: plain ribbon data, no drawing.

using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonTabCollection : Collection<RibbonTab>
    {
    }
}
