/*
 * Declares a modal progress dialog whose message can be changed while it is open, and which
 * receives a cancellation source through a write-only property.
 */
using System.Threading;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Revit.UI.Forms;

public interface ProgressFeedbackDialog
{
    DialogResult ShowDialog();
    void Refresh();
    void CloseDialog();
    void SetMessage(string message);
    CancellationTokenSource CancellationTokenSource { set; }
}
