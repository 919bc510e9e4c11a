using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;

namespace CalsaTo.Integrations.Mvvm.AutomationPeers;

/// <summary>
/// Exposes every element of the visual tree under the owner to UI automation, including the
/// content of tabs made on the fly.
/// </summary>
public class GenericAutomationPeer : FrameworkElementAutomationPeer
{
    public GenericAutomationPeer(FrameworkElement owner) : base(owner)
    {
    }

    protected override List<AutomationPeer> GetChildrenCore()
    {
        var children = new List<AutomationPeer>();
        AddChildren(Owner, children);
        return children;
    }

    private static void AddChildren(DependencyObject parent, List<AutomationPeer> children)
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            var peer = child is UIElement element ? UIElementAutomationPeer.CreatePeerForElement(element) : null;
            if (peer != null)
            {
                children.Add(peer);
            }
            else
            {
                AddChildren(child, children);
            }
        }
    }
}
