#nullable disable
using System.Drawing;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls
{
    partial class DateSelectionControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DateTimePicker dateTimePicker;
        private System.Windows.Forms.Button buttonClear;

        private void InitializeComponent()
        {
            dateTimePicker = new DateTimePicker();
            buttonClear = new Button();
            SuspendLayout();
            // 
            // dateTimePicker
            // 
            dateTimePicker.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dateTimePicker.Location = new Point(0, 0);
            dateTimePicker.Margin = new Padding(3, 3, 0, 3);
            dateTimePicker.Name = "dateTimePicker";
            dateTimePicker.Size = new Size(197, 20);
            dateTimePicker.TabIndex = 0;
            dateTimePicker.ValueChanged += DateTimePicker_ValueChanged;
            dateTimePicker.CloseUp += DateTimePicker_ValueChanged;
            // 
            // buttonClear
            // 
            buttonClear.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            buttonClear.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Underline, GraphicsUnit.Point, 0);
            buttonClear.ForeColor = SystemColors.HotTrack;
            buttonClear.Location = new Point(199, -1);
            buttonClear.Margin = new Padding(0, 3, 3, 3);
            buttonClear.Name = "buttonClear";
            buttonClear.Size = new Size(49, 20);
            buttonClear.TabIndex = 1;
            buttonClear.Text = "Clear";
            buttonClear.UseVisualStyleBackColor = true;
            buttonClear.Click += ButtonClear_Click;
            // 
            // DateSelectionControl
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(buttonClear);
            Controls.Add(dateTimePicker);
            Name = "DateSelectionControl";
            Size = new Size(250, 20);
            ResumeLayout(false);
        }
    }
}
#nullable restore
