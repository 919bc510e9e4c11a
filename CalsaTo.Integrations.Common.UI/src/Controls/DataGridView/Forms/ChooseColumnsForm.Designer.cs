using CalsaTo.Integrations.Common.UI.Controls.CheckedListBoxDisabled;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.Forms
{
    partial class ChooseColumnsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseColumnsForm));
            clbColumns = new CalvarixCheckedListBox();
            butCancel = new System.Windows.Forms.Button();
            butOk = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // clbColumns
            // 
            clbColumns.CheckOnClick = true;
            clbColumns.FormattingEnabled = true;
            clbColumns.Location = new System.Drawing.Point(20, 20);
            clbColumns.Margin = new System.Windows.Forms.Padding(0);
            clbColumns.Name = "clbColumns";
            clbColumns.Size = new System.Drawing.Size(368, 334);

            clbColumns.TabIndex = 0;
            // 
            // butCancel
            // 
            butCancel.Location = new System.Drawing.Point(298, 369);
            butCancel.Name = "butCancel";
            butCancel.Size = new System.Drawing.Size(90, 30);
            butCancel.TabIndex = 3;
            butCancel.Text = Resources.CK_LABEL_CANCEL;
            butCancel.UseVisualStyleBackColor = true;
            butCancel.Click += butCancel_Click;
            // 
            // butOk
            // 
            butOk.Location = new System.Drawing.Point(200, 369);
            butOk.Name = "butOk";
            butOk.Size = new System.Drawing.Size(90, 30);
            butOk.TabIndex = 4;
            butOk.Text = Resources.CK_LABEL_OK;
            butOk.UseVisualStyleBackColor = true;
            butOk.Click += butOk_Click;
            // 
            // ChooseColumnsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(405, 411);
            Controls.Add(butOk);
            Controls.Add(butCancel);
            Controls.Add(clbColumns);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = ((System.Drawing.Icon)resources.GetObject("$this.Icon"));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ChooseColumnsForm";
            ShowInTaskbar = false;
            TopMost = true;
            ResumeLayout(false);
        }

        #endregion

        private CalvarixCheckedListBox clbColumns;
        private System.Windows.Forms.Button butCancel;
        private System.Windows.Forms.Button butOk;
    }
}
