using System.Windows.Forms;
using System.Drawing;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    /// <summary>
    /// Extension methods for setting column style properties
    /// </summary>
    public static class ColumnSetter
    {
        /// <summary>
        /// Entry point for column style property settings
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public static DataGridViewColumn SetColumnProperties(this DataGridViewColumn column)
        {
            // Matched on the bound property name, so renaming Selected or CalvarixAction in a data
            // model silently drops its styling; other columns pass through unchanged.
            switch (column.DataPropertyName)
            {
                case "Selected":
                    column.SetSelectedProperties();
                    break;
                case "CalvarixAction":
                    column.SetCalvarixActionProperties();
                    break;
            }

            return column;
        }
    
        /// <summary>
        /// Set the selected property columns style properties
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private static DataGridViewColumn SetSelectedProperties(this DataGridViewColumn column)
        {
            // Setting both colours to white keeps the checkbox column from showing the selection
            // highlight when a row is selected.
            column.DefaultCellStyle.SelectionBackColor = Color.White;
            column.DefaultCellStyle.BackColor = Color.White;

            return column;
        }

        /// <summary>
        /// Set the styles for cell display
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private static DataGridViewColumn SetCalvarixActionProperties(this DataGridViewColumn column)
        {
            column.DefaultCellStyle.ForeColor = Color.DodgerBlue;

            return column;
        }
    }
}
