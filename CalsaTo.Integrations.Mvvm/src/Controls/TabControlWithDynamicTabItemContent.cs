/*
 * Tab control that reports itself to UI Automation through a GenericAutomationPeer instead of the
 * default TabControl peer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.AutomationPeers;

namespace CalsaTo.Integrations.Mvvm.Controls
{
    public class TabControlWithDynamicTabItemContent : TabControl
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GenericAutomationPeer(this);
        }
    }
}
