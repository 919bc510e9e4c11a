namespace CalsaTo.Integrations.Common.UI.Forms
{
    partial class ProjectListChooserForm
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button butOk;
        private System.Windows.Forms.Button butCancel;
        private System.Windows.Forms.ListBox lbProjects;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            butOk = new System.Windows.Forms.Button();
            butCancel = new System.Windows.Forms.Button();
            lbProjects = new System.Windows.Forms.ListBox();
            SuspendLayout();
            // 
            // butOk
            // 
            butOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            butOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            butOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            butOk.Location = new System.Drawing.Point(238, 245);
            butOk.Name = "butOk";
            butOk.Size = new System.Drawing.Size(75, 23);
            butOk.TabIndex = 25;
            butOk.Text = "&OK";
            butOk.Click += new System.EventHandler (butOk_Click);
            // 
            // butCancel
            // 
            butCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            butCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            butCancel.Location = new System.Drawing.Point(157, 245);
            butCancel.Name = "butCancel";
            butCancel.Size = new System.Drawing.Size(75, 23);
            butCancel.TabIndex = 26;
            butCancel.Text = "&Cancel";
            // 
            // lbProjects
            // 
            lbProjects.FormattingEnabled = true;
            lbProjects.Location = new System.Drawing.Point(12, 11);
            lbProjects.Name = "lbProjects";
            lbProjects.Size = new System.Drawing.Size(301, 212);
            lbProjects.TabIndex = 27;
            // 
            // ProjectListChooserForm
            // 
            AcceptButton = butOk;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = butCancel;
            ClientSize = new System.Drawing.Size(325, 280);
            Controls.Add(lbProjects);
            Controls.Add(butCancel);
            Controls.Add(butOk);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProjectListChooserForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Project";
            TopMost = true;
            Load += new System.EventHandler(ProjectListChooserForm_Load);
            ResumeLayout(false);
        }
    }
}
