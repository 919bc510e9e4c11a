using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.AutomationPeers;

/// <summary>
/// Makes a text block visible to UI automation as text, also inside templates where the standard
/// peer hides it.
/// </summary>
public class TextBlockCustomControlAutomationPeer : TextBlockAutomationPeer
{
    public TextBlockCustomControlAutomationPeer(TextBlock owner) : base(owner)
    {
    }

    protected override bool IsControlElementCore() => true;
}
