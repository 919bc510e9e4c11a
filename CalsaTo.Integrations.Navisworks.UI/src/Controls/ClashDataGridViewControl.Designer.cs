using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Navisworks.UI.Controls
{
    public partial class ClashDataGridViewControl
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
            this.clashesView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.clashesView)).BeginInit();
            this.SuspendLayout();
            // 
            // clashesView
            // 
            this.clashesView.AllowUserToAddRows = false;
            this.clashesView.AllowUserToDeleteRows = false;
            this.clashesView.AllowUserToOrderColumns = true;
            this.clashesView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.clashesView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.clashesView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.clashesView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clashesView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.clashesView.Location = new System.Drawing.Point(0, 0);
            this.clashesView.Name = "clashesView";
            this.clashesView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.clashesView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.clashesView.Size = new System.Drawing.Size(206, 177);
            this.clashesView.TabIndex = 11;
            this.clashesView.VirtualMode = true;
            this.clashesView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
            // 
            // ClashDataGridViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.clashesView);
            this.Name = "ClashDataGridViewControl";
            this.Size = new System.Drawing.Size(206, 177);
            ((System.ComponentModel.ISupportInitialize)(this.clashesView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView clashesView;
    }
}
