/*
 * Declares how a titled progress message tied to a cancellation source is shown, and how it is
 * closed.
 */
using System.Threading;

namespace CalsaTo.Integrations.Revit.UI.ModelStack;

public interface ProgressDialogService
{
    void ShowProgressMessage(string message, string title, CancellationTokenSource cancellationTokenSource);
    void Close();
}
