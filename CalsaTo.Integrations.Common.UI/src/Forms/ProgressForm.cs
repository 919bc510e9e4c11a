/*
 * Shows a progress dialog for an import or export run. The owner pushes updates through
 * ProgressInformationChanged, which resizes the bar, rewrites the title and labels for the
 * ImportExportType given at construction, and formats the percent and remaining time. Any close of
 * the window runs the supplied cancel action through the FormClosed handler. Creation and disposal
 * are logged with a per-instance correlation id, so the two entries can be matched.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Extensions;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Common.UI.Services;

namespace CalsaTo.Integrations.Common.UI.Forms
{
    public class ProgressForm : Form
    {
        #region Constructors

        public ProgressForm(
            IApplicationLoggingService applicationLoggingService, 
            IHostApplicationService hostApplicationService,
            Action onCancelClickAction, 
            ImportExportType importExportType)
        {
            PluginAssemblyLoadContext.CheckAssemblyLoadContext(this);

            // The field initializer for _correlationId runs before the constructor body, so the id
            // is already set when this logs.
            applicationLoggingService.LogDebug($"Created {GetType().FullName} {_correlationId}");

            this._applicationLoggingService = applicationLoggingService;
            this._hostApplicationService = hostApplicationService;
            this._onCancelClickAction = onCancelClickAction;
            this._importExportType = importExportType;
            // This is computed once and reused for the note, the title and the status text.
            this._importExportTypeName = ImportIssuesFinishMessageService.GetImportTypeName(importExportType);

            InitializeComponent();

            Text = Resources.PROGRESS_LOADING;
            cancelButton.Text = Resources.PROGRESS_CANCEL;
            switch (_importExportType)
            {
                case ImportExportType.DocumentsApiExport:
                    noteCancelLabel.Text = string.Format(Resources.PROGRESS_NOTE_OPEN_CDE_DOCUMENTS_API_EXPORT, _hostApplicationService.HostApplicationShortName);
                    break;
                case ImportExportType.DocumentsApiImport:
                    noteCancelLabel.Text = Resources.PROGRESS_NOTE_OPEN_CDE_DOCUMENTS_API_IMPORT;
                    break;
                default:
                    noteCancelLabel.Text = string.Format(Resources.PROGRESS_NOTE, _importExportTypeName);
                    break;
            }
            progressLabel.Text = Resources.PROGRESS_PROGRESS;
            // The assignment chains right to left: Minimum is set to 0 first, then Value is set to
            // that Minimum. The range of 100 lasts only until the first update sets Maximum to
            // e.Total.
            progressBar.Value = progressBar.Minimum = 0;
            progressBar.Maximum = 100;

            FormClosed += ProgressForm_FormClosed;
        }
        #endregion Constructors

        #region Constants

        /// <summary>
        /// Adaptive is resolved on each update: seconds when under one minute, minutes otherwise.
        /// </summary>
        public enum RemainingTimeUnits
        {
            Seconds,
            Minutes,
            Adaptive
        }

        #endregion

        private const int _secondsPerMinute = 60;
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly IHostApplicationService _hostApplicationService;
        private readonly Guid _correlationId = Guid.NewGuid();
        private readonly Action _onCancelClickAction;
        private readonly ImportExportType _importExportType;
        private readonly string _importExportTypeName;

        private System.ComponentModel.IContainer components;
        private ProgressBar progressBar;
        private Panel bottomPanel;
        private Button cancelButton;
        private Label noteCancelLabel;
        private Label percentCompleteLabel;
        private Label progressLabel;
        private Label progressStatusLabel;

        public RemainingTimeUnits RemainingTimeUnit { get; set; } = RemainingTimeUnits.Adaptive;

        /// <summary>
        /// Remaining times above this many units, in the chosen unit, are dropped and only the
        /// percent is shown.
        /// </summary>
        public long RemainingTimeMaxUnits { get; set; } = 1000000;

        /// <summary>
        /// Sealed so that the assignment to Text in the constructor cannot reach an override in a
        /// subclass.
        /// </summary>
        public sealed override string Text
        {
            get => base.Text;
            set => base.Text = value;
        }

        /// <summary>
        /// This updates controls directly, so it must be called on the thread that owns the form.
        /// </summary>
        public void ProgressInformationChanged(ProgressInformationChangedEventArgs e)
        {
            ProgressInformationChangedImpl(e);
        }


        public bool CancelButtonEnabled
        {
            get => cancelButton.Enabled;
            set => cancelButton.Enabled = value;
        }


        #region Event Handlers

        private void ProgressForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            OnFormClosed();
        }


        private string GetProgressString(ProgressInformationChangedEventArgs e)
        {
            // e.Percent is a fraction: 0.456 becomes 45.6, which rounds to 46. Math.Round's
            // default sends exact halves to the even neighbour.
            var percent = Math.Round(e.Percent * 100f, 0);
            if (!e.RemainingTime.HasValue)
            {
                return string.Format(Resources.PROGRESS_PERCENT, percent);
            }

            var remainingTimeUnit = RemainingTimeUnit;
            if (remainingTimeUnit == RemainingTimeUnits.Adaptive)
            {
                // Example: 90 seconds is not under 60, so minutes are used, and 1.5 minutes is cut
                // to 1 by the int cast below. 45 seconds stays in seconds and shows 45.
                remainingTimeUnit = (e.RemainingTime.Value.TotalSeconds < _secondsPerMinute)
                    ? RemainingTimeUnits.Seconds
                    : RemainingTimeUnits.Minutes;
            }
            var remainingTime = remainingTimeUnit == RemainingTimeUnits.Seconds
                ? e.RemainingTime.Value.TotalSeconds
                : e.RemainingTime.Value.TotalMinutes;

            // Zero or negative time, or more than RemainingTimeMaxUnits (one million by default),
            // falls back to the percent-only text.
            if (remainingTime <= 0 || remainingTime > RemainingTimeMaxUnits)
            {
                return string.Format(Resources.PROGRESS_PERCENT, percent);
            }
            string formatString;
            if (remainingTimeUnit == RemainingTimeUnits.Seconds)
            {
                formatString = string.Format(Resources.PROGRESS_PERCENT_AND_REMAINING_SECONDS, percent, (int)remainingTime);
            }
            else
            {
                formatString = string.Format(Resources.PROGRESS_PERCENT_AND_REMAINING_MINUTES, percent, (int)remainingTime);
            }
            return formatString;
        }

        private void ProgressInformationChangedImpl(ProgressInformationChangedEventArgs e)
        {
            // set the proper maximum & current on the progress bar
            progressBar.Maximum = e.Total;
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so
            // e.Current must lie between 0 and e.Total.
            progressBar.Value = e.Current;

            // We need to hack the maximum & current values of the progress bar to get green ticks at the end of the progress bar, otherwise,
            // we have to increase the value (show 100% progress) and then compensate that by decreasing the maximum value if the value & max are equal
            if (e.Current == e.Total)
            {
                // Example with Total 10: Maximum and Value are both set to 11, then Maximum goes
                // back to 10. Lowering Maximum below Value pulls Value down to 10, so the bar ends
                // full.
                progressBar.Maximum = e.Total + 1;
                progressBar.Value = e.Total + 1;
                progressBar.Maximum = e.Total;
            }

            // The title and labels are rewritten on every update. Both documents-API types show a
            // fixed warning and clear the status line, while the others show the type name with
            // the current and total counts.
            switch (_importExportType)
            {
                case ImportExportType.DocumentsApiExport:
                    Text = Resources.PROGRESS_TITLE_OPEN_CDE_DOCUMENTS_API_EXPORT;
                    progressLabel.Text = Resources.PROGRESS_WARNING_OPEN_CDE_DOCUMENTS_API_EXPORT;
                    progressStatusLabel.Text = "";
                    break;
                case ImportExportType.DocumentsApiImport:
                    Text = Resources.PROGRESS_TITLE_OPEN_CDE_DOCUMENTS_API_IMPORT;
                    progressLabel.Text = Resources.PROGRESS_WARNING_OPEN_CDE_DOCUMENTS_API_IMPORT;
                    progressStatusLabel.Text = "";
                    break;
                default:
                    Text = String.Format(Resources.PROGRESS_TITLE, _importExportTypeName, e.Total);
                    progressStatusLabel.Text = String.Format(Resources.PROGRESS_STATUS, _importExportTypeName, e.Current, e.Total);

                    break;
            }

            // update the label
            percentCompleteLabel.Text = GetProgressString(e);
        }

        /// <summary>
        /// The debug entry is written after base.Dispose and pairs with the Created entry through
        /// the same correlation id.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);

            _applicationLoggingService.LogDebug($"Disposed {GetType().FullName} {_correlationId}");
        }

        private void bottomPanel_Paint(object sender, PaintEventArgs e)
        {
            // Draws a separator along the top edge of the bottom panel, across the form's full
            // width.
            var pen = DrawingPens.ProgressBorderColorPen;
            Point from = new Point(0, 0);
            Point to = new Point(Width, 0);
            e.Graphics.DrawLine(pen, from, to);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, whose handler disables the button and runs the cancel
            // action.
            Close();
        }

        private void OnFormClosed()
        {
            cancelButton.Enabled = false;
            // This runs on every close, whether from Cancel, Escape, Enter or the window's close
            // box. The popup's own close disposes the form without closing it, so that does not
            // count as a cancel.
            _onCancelClickAction?.Invoke();
        }

        #endregion

        #region Designer

        /// <summary>
        /// cancelButton is both AcceptButton and CancelButton, so Enter and Escape both press it.
        /// The placeholder texts set here are replaced by the constructor, or for the percent and
        /// status labels by the first progress update.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar = new ProgressBar();
            this.bottomPanel = new Panel();
            this.cancelButton = new Button();
            this.noteCancelLabel = new Label();
            this.percentCompleteLabel = new Label();
            this.progressLabel = new Label();
            this.progressStatusLabel = new Label();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();

            // progressBar
            this.progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Location = new Point(12, 86);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(419, 32);
            this.progressBar.Style = ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 0;

            // bottomPanel
            this.bottomPanel.Controls.Add(this.cancelButton);
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Location = new Point(0, 168);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new Size(443, 50);
            this.bottomPanel.TabIndex = 1;
            this.bottomPanel.Paint += new PaintEventHandler(this.bottomPanel_Paint);

            // cancelButton
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(356, 15);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = "button1";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);

            // noteCancelLabel
            this.noteCancelLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.noteCancelLabel.AutoSize = true;
            this.noteCancelLabel.Location = new Point(12, 141);
            this.noteCancelLabel.Name = "noteCancelLabel";
            this.noteCancelLabel.Size = new Size(365, 13);
            this.noteCancelLabel.TabIndex = 2;
            this.noteCancelLabel.Text = "Note: Canceling this process will stop remaining issues from being published.";

            // percentCompleteLabel
            this.percentCompleteLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.percentCompleteLabel.AutoSize = true;
            this.percentCompleteLabel.Location = new Point(9, 66);
            this.percentCompleteLabel.Name = "percentCompleteLabel";
            this.percentCompleteLabel.Size = new Size(35, 13);
            this.percentCompleteLabel.TabIndex = 3;
            this.percentCompleteLabel.Text = "label1";

            // progressLabel
            this.progressLabel.AutoSize = true;
            this.progressLabel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.progressLabel.Location = new Point(9, 12);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new Size(41, 13);
            this.progressLabel.TabIndex = 4;
            this.progressLabel.Text = "label1";

            // progressStatusLabel
            this.progressStatusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.progressStatusLabel.AutoSize = true;
            this.progressStatusLabel.Location = new Point(9, 33);
            this.progressStatusLabel.Name = "progressStatusLabel";
            this.progressStatusLabel.Size = new Size(78, 13);
            this.progressStatusLabel.TabIndex = 5;
            this.progressStatusLabel.Text = "progress status";

            // ProgressForm
            this.AcceptButton = this.cancelButton;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(443, 218);
            this.Controls.Add(this.progressStatusLabel);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.percentCompleteLabel);
            this.Controls.Add(this.noteCancelLabel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.progressBar);
            this.Cursor = Cursors.WaitCursor;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Please wait...";
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
