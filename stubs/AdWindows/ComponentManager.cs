// Stand-in for Autodesk AdWindows (AdWindows.dll), written from the plug-ins' calls: plain ribbon data, no drawing.

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>The host's ribbon; a host example sets it.</summary>
        public static RibbonControl Ribbon { get; set; }
    }
}
