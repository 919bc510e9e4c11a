// Stand-in for the Navisworks GUI assembly (navisworks.gui.roamer.dll), written from the plug-in's calls.

using System;
using Autodesk.Windows;

namespace Autodesk.Navisworks.Gui.Roamer
{
    public static class RibbonItemCollectionExtensions
    {
        public static void Enumerate(this RibbonItemCollection items, Action<RibbonItem, int> action)
        {
            for (var i = 0; i < items.Count; i++)
                action(items[i], i);
        }
    }
}
