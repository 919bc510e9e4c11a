// Stand-in for the Navisworks GUI assembly (navisworks.gui.roamer.dll), written from the plug-in's calls.

using Autodesk.Windows;

namespace Autodesk.Navisworks.Gui.Roamer.AIRLook
{
    /// <summary>A ribbon button whose Id ("Plugin.Developer.CommandId") routes a click to the command handler.</summary>
    public class NWRibbonButton : RibbonButton
    {
    }
}
