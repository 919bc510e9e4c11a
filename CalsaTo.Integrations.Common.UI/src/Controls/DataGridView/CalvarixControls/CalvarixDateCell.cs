/*
 * Marks a grid cell as holding DateTime values, shown and parsed as strings, with
 * CalvarixDateTimePicker as its editor.
 */
using System;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Date cell: values are DateTime, shown as strings, and edited through CalvarixDateTimePicker.
    /// </summary>
    public class CalvarixDateCell : System.Windows.Forms.DataGridViewTextBoxCell
    {
        public CalvarixDateCell() : base()
        {
        }

        public override Type EditType
        {
            get
            {
                return typeof(CalvarixDateTimePicker);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(DateTime);
            }
            // The setter ignores assignment, so ValueType always reports DateTime.
            set
            {
            }
        }

        public override Type FormattedValueType
        {
            get
            {
                return typeof(string);
            }
        }
    }
}
