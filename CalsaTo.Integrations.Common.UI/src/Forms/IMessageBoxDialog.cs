/*
 * Declares message box operations: warnings with or without an owner window, errors, plain
 * messages, and a fuller dialog with title, button text and an optional link.
 */
using CalsaTo.Integrations.Common.Services;

using System.Windows.Forms;


namespace CalsaTo.Integrations.Common.UI.Forms
{
    public interface IMessageBoxDialog
    {
        DialogResult ShowWarning(string message);
        DialogResult ShowWarning(IWin32Window owner, string message);
        DialogResult ShowError(string message);

        /// <summary>
        /// dialogResult defaults to None, hasLink defaults to false, and linkText and linkAddress
        /// default to null, so callers that need no link can omit all three.
        /// </summary>
        DialogResult ShowMessageBoxDialog(IWin32Window owner, IProcessService processService, string message, string messageTitle, string windowTitle,
            string buttonText, DialogResult dialogResult = DialogResult.None, bool hasLink = false, string linkText = null, string linkAddress = null);

        void Show(IWin32Window owner, string message, string title);
        void Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
