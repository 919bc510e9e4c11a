/*
 * Text block that reports itself to UI Automation through a TextBlockCustomControlAutomationPeer
 * instead of the default TextBlock peer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.AutomationPeers;

namespace CalsaTo.Integrations.Mvvm.Controls
{
    public class TextBlockCustomControl : TextBlock
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TextBlockCustomControlAutomationPeer(this);
        }
    }
}
