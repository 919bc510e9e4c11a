/*
 * Lets callers check or require that they are on the UI thread, using the dispatcher that each
 * subclass supplies.
 */
namespace CalsaTo.Integrations.Common.UI.Interfaces;

using System.Windows.Forms;
using System.Windows.Threading;

public abstract class AbstractApplicationUiService
{
    public bool CurrentThreadIsUi()
    {
        return UiThreadDispatcher.CheckAccess();
    }

    public void VerifyCurrentThreadIsUi()
    {
        // Throws InvalidOperationException when called from any thread other than the
        // dispatcher's.
        UiThreadDispatcher.VerifyAccess();
    }

    public abstract Dispatcher UiThreadDispatcher { get; set; }
    public abstract IWin32Window MainWindow { get; }
}
