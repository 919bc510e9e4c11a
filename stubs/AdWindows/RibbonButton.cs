// Stand-in for Autodesk AdWindows (AdWindows.dll), written from the plug-ins' calls: plain ribbon data, no drawing.

using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class RibbonButton : RibbonItem
    {
        public Orientation Orientation { get; set; }
        public ICommand CommandHandler { get; set; }
    }
}
