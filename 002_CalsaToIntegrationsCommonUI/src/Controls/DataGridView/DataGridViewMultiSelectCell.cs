using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    public class DataGridViewMultiSelectCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Editing, value and display types are all fixed to string, whatever the bound data holds.
        /// </summary>
        public override Type EditType => typeof(string);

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
