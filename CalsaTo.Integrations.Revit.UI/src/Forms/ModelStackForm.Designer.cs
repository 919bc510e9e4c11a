namespace CalsaTo.Integrations.Revit.UI.Forms
{
    partial class ModelStackForm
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
            this.publishButton = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.modelStackComboBox = new System.Windows.Forms.ComboBox();
            this.projectComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.whoCanAccessGroupBox = new System.Windows.Forms.GroupBox();
            this.removeButton = new System.Windows.Forms.Button();
            this.sharedUsersListView = new CalsaTo.Integrations.Revit.UI.Forms.SharedUsersListView();
            this.usernameColumn = new System.Windows.Forms.ColumnHeader();
            this.accessLevel = new System.Windows.Forms.ColumnHeader();
            this.addMoreUsersButton = new System.Windows.Forms.Button();
            this.projectWideCheckBox = new System.Windows.Forms.CheckBox();
            this.ifcExportSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.includeSiteElevationCheckBox = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.whoCanAccessGroupBox.SuspendLayout();
            this.ifcExportSettingsGroupBox.SuspendLayout();
            this.flowLayoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // publishButton
            // 
            this.publishButton.Enabled = false;
            this.publishButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.publishButton.Location = new System.Drawing.Point(1060, 23);
            this.publishButton.Margin = new System.Windows.Forms.Padding(8);
            this.publishButton.Name = "publishButton";
            this.publishButton.Size = new System.Drawing.Size(296, 62);
            this.publishButton.TabIndex = 2;
            this.publishButton.Text = "Publish";
            this.publishButton.UseVisualStyleBackColor = true;
            this.publishButton.Click += new System.EventHandler(this.Publish_Click);
            // 
            // Cancel
            // 
            this.Cancel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Cancel.Location = new System.Drawing.Point(1060, 99);
            this.Cancel.Margin = new System.Windows.Forms.Padding(8);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(296, 62);
            this.Cancel.TabIndex = 3;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.modelStackComboBox);
            this.groupBox1.Controls.Add(this.projectComboBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(8);
            this.groupBox1.Size = new System.Drawing.Size(1039, 349);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Publish to...";
            // 
            // modelStackComboBox
            // 
            this.modelStackComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modelStackComboBox.Enabled = false;
            this.modelStackComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.modelStackComboBox.FormattingEnabled = true;
            this.modelStackComboBox.Location = new System.Drawing.Point(51, 247);
            this.modelStackComboBox.Margin = new System.Windows.Forms.Padding(8);
            this.modelStackComboBox.Name = "modelStackComboBox";
            this.modelStackComboBox.Size = new System.Drawing.Size(629, 52);
            this.modelStackComboBox.TabIndex = 1;
            this.modelStackComboBox.SelectedIndexChanged += new System.EventHandler(this.modelStackComboBox_SelectedIndexChanged);
            // 
            // projectComboBox
            // 
            this.projectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.projectComboBox.Enabled = false;
            this.projectComboBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.projectComboBox.FormattingEnabled = true;
            this.projectComboBox.Location = new System.Drawing.Point(51, 132);
            this.projectComboBox.Margin = new System.Windows.Forms.Padding(8);
            this.projectComboBox.Name = "projectComboBox";
            this.projectComboBox.Size = new System.Drawing.Size(629, 52);
            this.projectComboBox.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(42, 197);
            this.label2.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(378, 44);
            this.label2.TabIndex = 1;
            this.label2.Text = "Calvarix Model Stack";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(42, 76);
            this.label1.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(283, 44);
            this.label1.TabIndex = 0;
            this.label1.Text = "Calvarix Project";
            // 
            // whoCanAccessGroupBox
            // 
            this.whoCanAccessGroupBox.Controls.Add(this.removeButton);
            this.whoCanAccessGroupBox.Controls.Add(this.sharedUsersListView);
            this.whoCanAccessGroupBox.Controls.Add(this.addMoreUsersButton);
            this.whoCanAccessGroupBox.Controls.Add(this.projectWideCheckBox);
            this.whoCanAccessGroupBox.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.whoCanAccessGroupBox.Location = new System.Drawing.Point(6, 380);
            this.whoCanAccessGroupBox.Margin = new System.Windows.Forms.Padding(6);
            this.whoCanAccessGroupBox.Name = "whoCanAccessGroupBox";
            this.whoCanAccessGroupBox.Padding = new System.Windows.Forms.Padding(6);
            this.whoCanAccessGroupBox.Size = new System.Drawing.Size(1372, 884);
            this.whoCanAccessGroupBox.TabIndex = 3;
            this.whoCanAccessGroupBox.TabStop = false;
            this.whoCanAccessGroupBox.Text = "Who can access this revision...";
            // 
            // removeButton
            // 
            this.removeButton.Enabled = false;
            this.removeButton.Location = new System.Drawing.Point(1062, 199);
            this.removeButton.Margin = new System.Windows.Forms.Padding(6);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(296, 62);
            this.removeButton.TabIndex = 8;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // sharedUsersListView
            // 
            this.sharedUsersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.usernameColumn,
            this.accessLevel});
            this.sharedUsersListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.sharedUsersListView.HideSelection = false;
            this.sharedUsersListView.Location = new System.Drawing.Point(49, 121);
            this.sharedUsersListView.Margin = new System.Windows.Forms.Padding(6);
            this.sharedUsersListView.Name = "sharedUsersListView";
            this.sharedUsersListView.SharedUsers = null;
            this.sharedUsersListView.Size = new System.Drawing.Size(994, 726);
            this.sharedUsersListView.TabIndex = 7;
            this.sharedUsersListView.UseCompatibleStateImageBehavior = false;
            this.sharedUsersListView.View = System.Windows.Forms.View.Details;
            this.sharedUsersListView.Visible = false;
            this.sharedUsersListView.SelectedIndexChanged += new System.EventHandler(this.sharedUsersListView_SelectedIndexChanged);
            // 
            // usernameColumn
            // 
            this.usernameColumn.Text = "Username";
            this.usernameColumn.Width = 328;
            // 
            // accessLevel
            // 
            this.accessLevel.Text = "Access Level";
            this.accessLevel.Width = 138;
            // 
            // addMoreUsersButton
            // 
            this.addMoreUsersButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addMoreUsersButton.Location = new System.Drawing.Point(1062, 121);
            this.addMoreUsersButton.Margin = new System.Windows.Forms.Padding(8);
            this.addMoreUsersButton.Name = "addMoreUsersButton";
            this.addMoreUsersButton.Size = new System.Drawing.Size(296, 62);
            this.addMoreUsersButton.TabIndex = 6;
            this.addMoreUsersButton.Text = "Add";
            this.addMoreUsersButton.UseVisualStyleBackColor = true;
            this.addMoreUsersButton.Visible = false;
            this.addMoreUsersButton.Click += new System.EventHandler(this.addMoreUsersButton_Click);
            // 
            // projectWideCheckBox
            // 
            this.projectWideCheckBox.AutoSize = true;
            this.projectWideCheckBox.Checked = true;
            this.projectWideCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.projectWideCheckBox.Enabled = false;
            this.projectWideCheckBox.Location = new System.Drawing.Point(51, 43);
            this.projectWideCheckBox.Margin = new System.Windows.Forms.Padding(6);
            this.projectWideCheckBox.Name = "projectWideCheckBox";
            this.projectWideCheckBox.Size = new System.Drawing.Size(611, 48);
            this.projectWideCheckBox.TabIndex = 4;
            this.projectWideCheckBox.Text = "All organisations on this project";
            this.projectWideCheckBox.UseVisualStyleBackColor = true;
            this.projectWideCheckBox.CheckedChanged += new System.EventHandler(this.projectWideCheckBox_CheckedChanged);
            // 
            // ifcExportSettingsGroupBox
            // 
            this.ifcExportSettingsGroupBox.Controls.Add(this.includeSiteElevationCheckBox);
            this.ifcExportSettingsGroupBox.Font = new System.Drawing.Font("Arial", 9.75F);
            this.ifcExportSettingsGroupBox.Location = new System.Drawing.Point(6, 1276);
            this.ifcExportSettingsGroupBox.Margin = new System.Windows.Forms.Padding(6);
            this.ifcExportSettingsGroupBox.Name = "ifcExportSettingsGroupBox";
            this.ifcExportSettingsGroupBox.Padding = new System.Windows.Forms.Padding(6);
            this.ifcExportSettingsGroupBox.Size = new System.Drawing.Size(1372, 117);
            this.ifcExportSettingsGroupBox.TabIndex = 4;
            this.ifcExportSettingsGroupBox.TabStop = false;
            this.ifcExportSettingsGroupBox.Text = "IFC export settings";
            // 
            // includeSiteElevationCheckBox
            // 
            this.includeSiteElevationCheckBox.AutoSize = true;
            this.includeSiteElevationCheckBox.Location = new System.Drawing.Point(49, 43);
            this.includeSiteElevationCheckBox.Margin = new System.Windows.Forms.Padding(6);
            this.includeSiteElevationCheckBox.Name = "includeSiteElevationCheckBox";
            this.includeSiteElevationCheckBox.Size = new System.Drawing.Size(1097, 48);
            this.includeSiteElevationCheckBox.TabIndex = 5;
            this.includeSiteElevationCheckBox.Text = "Include IFCSITE elevation in the site local placement origin";
            this.includeSiteElevationCheckBox.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel.Controls.Add(this.panel1);
            this.flowLayoutPanel.Controls.Add(this.whoCanAccessGroupBox);
            this.flowLayoutPanel.Controls.Add(this.ifcExportSettingsGroupBox);
            this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel.Location = new System.Drawing.Point(2, 6);
            this.flowLayoutPanel.Margin = new System.Windows.Forms.Padding(6);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(1384, 1399);
            this.flowLayoutPanel.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.Cancel);
            this.panel1.Controls.Add(this.publishButton);
            this.panel1.Location = new System.Drawing.Point(6, 6);
            this.panel1.Margin = new System.Windows.Forms.Padding(6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1372, 362);
            this.panel1.TabIndex = 5;
            // 
            // ModelStackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(19F, 37F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(1398, 1422);
            this.Controls.Add(this.flowLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(8);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModelStackForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Upload to Calvarix Connected BIM";
            this.Load += new System.EventHandler(this.ModelStackForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.whoCanAccessGroupBox.ResumeLayout(false);
            this.whoCanAccessGroupBox.PerformLayout();
            this.ifcExportSettingsGroupBox.ResumeLayout(false);
            this.ifcExportSettingsGroupBox.PerformLayout();
            this.flowLayoutPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button publishButton;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox modelStackComboBox;
        private System.Windows.Forms.ComboBox projectComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox whoCanAccessGroupBox;
        private System.Windows.Forms.CheckBox projectWideCheckBox;
        private System.Windows.Forms.Button addMoreUsersButton;
        private SharedUsersListView sharedUsersListView;
        private System.Windows.Forms.ColumnHeader usernameColumn;
        private System.Windows.Forms.ColumnHeader accessLevel;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.GroupBox ifcExportSettingsGroupBox;
        private System.Windows.Forms.CheckBox includeSiteElevationCheckBox;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.Panel panel1;
    }
}
