/*
 * Builds a modal dialog entirely in code: a top-down flow of an optional bold heading, the message
 * wrapped at 400 pixels, an optional link and a single button. The constructor is private, so
 * ShowWithTitle creates it. ShowWithTitle shows the dialog modally over the owner, disposes it
 * afterwards and returns the result of the button that closed it.
 */
using System.Drawing;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Services;

namespace CalsaTo.Integrations.Common.UI.Forms
{
    /// <summary>
    /// Message dialog with a bold heading, one button with its own text and an optional link that
    /// opens through the process service.
    /// </summary>
    public class MessageBox : Form
    {
        private readonly IProcessService _processService;
        private readonly string _linkAddress;
        private readonly Label _messageTitleLabel = new Label();
        private readonly Label _messageLabel = new Label();
        private readonly LinkLabel _linkLabel = new LinkLabel();
        private readonly Button _button = new Button();

        private MessageBox(IProcessService processService, string windowTitle, string messageTitle, string message,
            string buttonText, DialogResult dialogResult, bool isLegacyStyle, string linkAddress, string linkText, bool hasLink)
        {
            _processService = processService;
            _linkAddress = linkAddress;

            Text = windowTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // GrowAndShrink lets the form fit the flow panel, which grows to fit its contents, so
            // the dialog needs no fixed size.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
            // The legacy style has no heading; the message stands alone as in a plain message box.
            if (!isLegacyStyle)
            {
                _messageTitleLabel.Text = messageTitle;
                _messageTitleLabel.AutoSize = true;
                // Built from the form's font, so the heading keeps its face and size and only
                // turns bold.
                _messageTitleLabel.Font = new Font(Font, FontStyle.Bold);
                layout.Controls.Add(_messageTitleLabel);
            }

            _messageLabel.Text = message;
            _messageLabel.AutoSize = true;
            // A height of 0 sets no height limit: the label wraps at 400 pixels and grows
            // downward.
            _messageLabel.MaximumSize = new Size(400, 0);
            layout.Controls.Add(_messageLabel);

            // When hasLink is false, linkText and linkAddress are not used.
            if (hasLink)
            {
                _linkLabel.Text = linkText;
                _linkLabel.AutoSize = true;
                // The process service receives the address stored when the dialog was built, each
                // time the link is clicked.
                _linkLabel.LinkClicked += (sender, e) => _processService.LaunchUrl(_linkAddress);
                layout.Controls.Add(_linkLabel);
            }

            _button.Text = buttonText;
            _button.AutoSize = true;
            // In the top-down flow, the right anchor moves the button to the right edge of the
            // column that the widest label sets.
            _button.Anchor = AnchorStyles.Right;
            // With no preset result the button still closes the dialog, as OK.
            _button.DialogResult = dialogResult == DialogResult.None ? DialogResult.OK : dialogResult;
            layout.Controls.Add(_button);

            Controls.Add(layout);
            // The same button is both Accept and Cancel, so Enter and Escape both close the dialog
            // with that button's result.
            AcceptButton = _button;
            CancelButton = _button;
        }

        public static DialogResult ShowWithTitle(IProcessService processService, IWin32Window owner, string windowTitle,
            string messageTitle, string message, string buttonText, DialogResult dialogResult, bool isLegacyStyle,
            string linkAddress, string linkText, bool hasLink)
        {
            using (var messageBox = new MessageBox(processService, windowTitle, messageTitle, message, buttonText,
                       dialogResult, isLegacyStyle, linkAddress, linkText, hasLink))
            {
                // A modal form is hidden, not disposed, when it closes; the using block disposes
                // it after its result is read.
                return messageBox.ShowDialog(owner);
            }
        }
    }
}
