using System.Windows;
using System.Windows.Automation.Peers;

namespace CalsaTo.Integrations.Mvvm.AutomationPeers;

/// <summary>
/// Exposes the elements of the visual tree under the owner to UI automation, as the element peer
/// does, including the content of tabs made on the fly.
/// </summary>
public class GenericAutomationPeer : FrameworkElementAutomationPeer
{
    public GenericAutomationPeer(FrameworkElement owner) : base(owner)
    {
    }
}
