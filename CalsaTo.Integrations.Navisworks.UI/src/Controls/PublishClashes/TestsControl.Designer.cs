namespace CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes
{
    partial class TestsControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestsControl));
            this.selectTestsPanel = new System.Windows.Forms.Panel();
            this.headerSelectTestsPanel = new System.Windows.Forms.Panel();
            this.selectTestsHeaderLabel = new System.Windows.Forms.Label();
            this.testDataGridViewControl1 = new CalsaTo.Integrations.Navisworks.UI.Controls.TestDataGridViewControl();
            this.lblTitle = new System.Windows.Forms.Label();
            this.bottomNavigationPanel = new System.Windows.Forms.Panel();
            this.nextButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.pnlHeadingTitle = new System.Windows.Forms.Panel();
            this.selectTestsPanel.SuspendLayout();
            this.headerSelectTestsPanel.SuspendLayout();
            this.bottomNavigationPanel.SuspendLayout();
            this.pnlHeadingTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // selectTestsPanel
            // 
            this.selectTestsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.selectTestsPanel.Controls.Add(this.headerSelectTestsPanel);
            this.selectTestsPanel.Controls.Add(this.testDataGridViewControl1);
            this.selectTestsPanel.Location = new System.Drawing.Point(0, 0);
            this.selectTestsPanel.Name = "selectTestsPanel";
            this.selectTestsPanel.Size = new System.Drawing.Size(370, 243);
            this.selectTestsPanel.TabIndex = 0;
            // 
            // headerSelectTestsPanel
            // 
            this.headerSelectTestsPanel.Controls.Add(this.selectTestsHeaderLabel);
            this.headerSelectTestsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerSelectTestsPanel.Location = new System.Drawing.Point(0, 0);
            this.headerSelectTestsPanel.Name = "headerSelectTestsPanel";
            this.headerSelectTestsPanel.Size = new System.Drawing.Size(368, 41);
            this.headerSelectTestsPanel.TabIndex = 1;
            // 
            // selectTestsHeaderLabel
            // 
            this.selectTestsHeaderLabel.AutoSize = true;
            this.selectTestsHeaderLabel.Location = new System.Drawing.Point(10, 13);
            this.selectTestsHeaderLabel.Name = "selectTestsHeaderLabel";
            this.selectTestsHeaderLabel.Size = new System.Drawing.Size(110, 13);
            this.selectTestsHeaderLabel.TabIndex = 0;
            this.selectTestsHeaderLabel.Text = "PC_TESTS_TITLE_1";
            // 
            // testDataGridViewControl1
            // 
            this.testDataGridViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.testDataGridViewControl1.Location = new System.Drawing.Point(0, 0);
            this.testDataGridViewControl1.Name = "testDataGridViewControl1";
            this.testDataGridViewControl1.Padding = new System.Windows.Forms.Padding(0, 41, 0, 0);
            this.testDataGridViewControl1.Size = new System.Drawing.Size(368, 241);
            this.testDataGridViewControl1.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(10, 5);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(53, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "[lblTitle]";
            // 
            // bottomNavigationPanel
            // 
            this.bottomNavigationPanel.Controls.Add(this.nextButton);
            this.bottomNavigationPanel.Controls.Add(this.cancelButton);
            this.bottomNavigationPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomNavigationPanel.Location = new System.Drawing.Point(0, 549);
            this.bottomNavigationPanel.Name = "bottomNavigationPanel";
            this.bottomNavigationPanel.Size = new System.Drawing.Size(961, 53);
            this.bottomNavigationPanel.TabIndex = 2;
            this.bottomNavigationPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.bottomNavigationPanel_Paint);
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.Location = new System.Drawing.Point(783, 14);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 23);
            this.nextButton.TabIndex = 1;
            this.nextButton.Text = Common.UI.Properties.Resources.PC_BUTTON_NEXT;
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(873, 14);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = Common.UI.Properties.Resources.PC_BUTTON_CANCEL;
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Enabled = false;
            // 
            // pnlHeadingTitle
            // 
            this.pnlHeadingTitle.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlHeadingTitle.Controls.Add(this.lblTitle);
            this.pnlHeadingTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeadingTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlHeadingTitle.Name = "pnlHeadingTitle";
            this.pnlHeadingTitle.Size = new System.Drawing.Size(961, 25);
            this.pnlHeadingTitle.TabIndex = 0;
            // 
            // TestsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.pnlHeadingTitle);
            this.Controls.Add(this.selectTestsPanel);
            this.Controls.Add(this.bottomNavigationPanel);
            this.Name = "PublishClashesControl";
            this.Size = new System.Drawing.Size(961, 602);
            this.selectTestsPanel.ResumeLayout(false);
            this.headerSelectTestsPanel.ResumeLayout(false);
            this.headerSelectTestsPanel.PerformLayout();
            this.bottomNavigationPanel.ResumeLayout(false);
            this.bottomNavigationPanel.PerformLayout();
            this.pnlHeadingTitle.ResumeLayout(false);
            this.pnlHeadingTitle.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel selectTestsPanel;
        private System.Windows.Forms.Panel bottomNavigationPanel;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel headerSelectTestsPanel;
        private System.Windows.Forms.Label selectTestsHeaderLabel;
        private TestDataGridViewControl testDataGridViewControl1;
        public event System.EventHandler NextButtonClick;
        private System.Windows.Forms.Panel pnlHeadingTitle;
        private System.Windows.Forms.Label lblTitle;

    }
}
