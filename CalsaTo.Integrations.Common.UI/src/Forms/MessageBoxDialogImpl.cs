/*
 * Backs the MessageBoxDialog facade. Warnings, errors and plain boxes go through the standard
 * Windows Forms message box, and the titled, optionally linked dialog goes through a separate
 * ShowWithTitle helper.
 */
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Common.UI.Forms
{
    public class MessageBoxDialogImpl : IMessageBoxDialog
    {
        /// <summary>
        /// Passes a null owner, so the box is shown without an explicit parent window.
        /// </summary>
        public DialogResult ShowWarning(string message) => ShowWarning(null, message);

        public DialogResult ShowWarning(IWin32Window owner, string message) => System.Windows.Forms.MessageBox.Show(owner, message, Resources.WARNING_MESSAGE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

        /// <summary>
        /// Always ownerless, with only an OK button and the Hand icon, and titled from the
        /// ERROR_MESSAGE_TITLE resource.
        /// </summary>
        public DialogResult ShowError(string message) => System.Windows.Forms.MessageBox.Show(null, message, Resources.ERROR_MESSAGE_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Hand);       
        /// <summary>
        /// Forwards with isLegacyStyle fixed to false. The helper takes processService before owner
        /// and linkAddress before linkText, so keep the two link strings in that order when editing
        /// this call.
        /// </summary>
        public DialogResult ShowMessageBoxDialog(
            IWin32Window owner,
            IProcessService processService,
            string message,
            string messageTitle,
            string windowTitle,
            string buttonText,
            DialogResult dialogResult = DialogResult.None,
            bool hasLink = false,
            string linkText = null,
            string linkAddress = null) =>
            ShowCustomizableMessageBoxDialog(processService, owner, message, messageTitle, windowTitle, buttonText, dialogResult, false, linkAddress, linkText, hasLink);

        /// <summary>
        /// MessageBox here is not System.Windows.Forms.MessageBox, which has no ShowWithTitle; the
        /// fully qualified names elsewhere in this class keep the two apart.
        /// </summary>
        private DialogResult ShowCustomizableMessageBoxDialog(
            IProcessService processService,
            IWin32Window owner,
            string message,
            string messageTitle,
            string windowTitle,
            string buttonText,
            DialogResult dialogResult = DialogResult.None,
            bool isLegacyStyle = false,
            string linkAddress = null,
            string linkText = null,
            bool hasLink = false) => MessageBox.ShowWithTitle(
                processService,
                owner,
                windowTitle,
                messageTitle,
                message,
                buttonText,
                dialogResult,
                isLegacyStyle,
                linkAddress,
                linkText,
                hasLink);
  

        /// <summary>
        /// Returns nothing, so the button that closes the box is ignored.
        /// </summary>
        public void Show(IWin32Window owner, string message, string title) => System.Windows.Forms.MessageBox.Show(owner, message, title);

        public void Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) => System.Windows.Forms.MessageBox.Show(message, title, buttons, icon);
    }
}
