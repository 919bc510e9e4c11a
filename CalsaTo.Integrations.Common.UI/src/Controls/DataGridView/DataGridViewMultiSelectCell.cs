using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    public class DataGridViewMultiSelectCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Value and display types are fixed to string, whatever the bound data holds; editing uses a text box.
        /// </summary>
        public override Type EditType => typeof(DataGridViewTextBoxEditingControl);

        public override Type ValueType
        {
            get => typeof(string);
            // Assignments are ignored so the cell type cannot be changed away from string.
            set
            {
            }
        }

        public override Type FormattedValueType => typeof(string);

        public DataGridViewMultiSelectCell()
        {
        }
    } 
}
