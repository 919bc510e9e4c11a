using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    public partial class CalvarixTextBox
    {
        /// <summary>
        /// Keeps Tab, Enter and Escape in the text box, so they reach TextBoxKeyUpHandler instead of
        /// being taken by the grid first.
        /// </summary>
        private void TextBoxPreviewKeyDownHandler(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Tab || e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Escape clears the cell; Tab and Enter commit the text. Each of these ends the edit and
        /// re-applies the filter, and the filter row also reloads the grid. Delete stays a text
        /// edit here.
        /// </summary>
        private void TextBoxKeyUpHandler(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape && e.KeyCode != Keys.Tab && e.KeyCode != Keys.Return)
            {
                return;
            }

            var rowIndex = EditingControlDataGridView.CurrentCell.RowIndex;
            var columnName = EditingControlDataGridView.CurrentCell.OwningColumn.DataPropertyName;
            DataGridViewService?.UpdateDataStoreForSelectedCells(rowIndex, columnName, e.KeyCode == Keys.Escape ? null : Text);

            DataGridViewService?.ForceEndEdit(true);
            DataGridViewService?.UpdateFilterBy();

            if (rowIndex == FilterRowOrdinalPosition)
            {
                DataGridViewService?.DelayedRefreshDataAndGrid();
            }
        }
    }
}
