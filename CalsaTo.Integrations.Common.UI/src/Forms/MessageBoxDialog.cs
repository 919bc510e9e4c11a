/*
 * Gives callers a static entry point for warning, error, plain and customizable message boxes,
 * while the actual display sits behind a replaceable IMessageBoxDialog. Every static method
 * forwards to the shared Proxy field, which the static constructor fills with MessageBoxDialogImpl
 * before any member runs. The explicit interface members forward to those same static methods, so
 * an instance of this class also ends up at Proxy.
 */
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Services;

namespace CalsaTo.Integrations.Common.UI.Forms
{
    public class MessageBoxDialog : IMessageBoxDialog
    {
        /// <summary>
        /// Shared by all callers and all instances, so replacing it changes every later call in the
        /// process until it is set again.
        /// </summary>
        private static IMessageBoxDialog Proxy;

        DialogResult IMessageBoxDialog.ShowWarning(string message) => ShowWarning(message);

        DialogResult IMessageBoxDialog.ShowWarning(IWin32Window owner, string message) => ShowWarning(owner, message);

        DialogResult IMessageBoxDialog.ShowError(string message) => ShowError(message);

        DialogResult IMessageBoxDialog.ShowMessageBoxDialog(
            IWin32Window owner,
            IProcessService processService,
            string message,
            string messageTitle,
            string windowTitle,
            string buttonText,
            DialogResult dialogResult,
            bool hasLink,
            string linkText,
            string linkAddress) =>
            ShowMessageBoxDialog(owner, processService, message, messageTitle, windowTitle, buttonText, dialogResult, hasLink, linkText, linkAddress);

        void IMessageBoxDialog.Show(IWin32Window owner, string message, string title) => Show(owner, message, title);

        void IMessageBoxDialog.Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) => Show(message, title, buttons, icon);

        static MessageBoxDialog() => SetDefaultProxy();

        private static void SetDefaultProxy() => Proxy = new MessageBoxDialogImpl();

        /// <summary>
        /// Swaps the global Proxy. Passing null makes every later call throw
        /// NullReferenceException. Passing a MessageBoxDialog would send each call back into itself
        /// without end, because its interface members route to Proxy again.
        /// </summary>
        public static void SetProxyForTesting(IMessageBoxDialog messageBoxDialog) => Proxy = messageBoxDialog;

        public static DialogResult ShowWarning(string message) => Proxy.ShowWarning(message);

        public static DialogResult ShowWarning(IWin32Window owner, string message) => Proxy.ShowWarning(owner, message);

        public static DialogResult ShowError(string message) => Proxy.ShowError(message);

        public static DialogResult ShowMessageBoxDialog(IWin32Window owner, IProcessService processService, string message, string messageTitle, string windowTitle, string buttonText, DialogResult dialogResult = DialogResult.None, bool hasLink = false, string linkText = null, string linkAddress = null) => Proxy.ShowMessageBoxDialog(owner, processService, message, messageTitle, windowTitle, buttonText, dialogResult, hasLink, linkText, linkAddress);

        public static void Show(IWin32Window owner, string message, string title) => Proxy.Show(owner, message, title);

        public static void Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) => Proxy.Show(message, title, buttons, icon);
    }
}
