using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Revit.UI.Forms
{
    /// <summary>
    /// Modal progress window with a moving bar, shown on its own thread; Cancel cancels the token source. The
    /// other members may be called from any thread.
    /// </summary>
    public class ProgressFeedbackDialogImpl : Form, ProgressFeedbackDialog
    {
        private readonly Label messageLabel;
        private readonly ProgressBar progressBar;
        private readonly Button cancelButton;
        private bool closeRequested;

        public ProgressFeedbackDialogImpl(string message, string title)
        {
            messageLabel = new Label { Text = message, Location = new Point(12, 12), Size = new Size(360, 40) };
            progressBar = new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 60), Size = new Size(360, 20) };
            cancelButton = new Button { Text = "Cancel", Location = new Point(297, 92), Size = new Size(75, 25) };
            cancelButton.Click += CancelButton_Click;

            Text = title;
            ClientSize = new Size(384, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[] { messageLabel, progressBar, cancelButton });
            Shown += (sender, e) =>
            {
                if (closeRequested)
                {
                    Close();
                }
            };
        }

        public CancellationTokenSource CancellationTokenSource { private get; set; }

        public void SetMessage(string message)
        {
            RunOnDialogThread(() => messageLabel.Text = message);
        }

        /// <summary>
        /// Closes the dialog; when it is not shown yet, it closes as soon as it is.
        /// </summary>
        public void CloseDialog()
        {
            closeRequested = true;
            RunOnDialogThread(Close);
        }

        private void RunOnDialogThread(Action action)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            cancelButton.Enabled = false;
            CancellationTokenSource?.Cancel();
        }
    }
}
