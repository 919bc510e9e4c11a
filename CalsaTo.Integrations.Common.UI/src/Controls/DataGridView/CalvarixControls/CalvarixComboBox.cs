/*
 * Edits a grid cell as a drop-down and sends the user's committed pick to the data store through
 * DataGridViewService. When a user item is picked, the whole UserNameDto is stored; otherwise the
 * SelectedValue key is stored. Key-up on Escape, Tab, Delete, Return or Enter commits the edit,
 * and Delete or Escape clear the cell first. Before editing, the service may replace the item
 * list, and the earlier selection is put back afterwards. On the filter row (row 0), a change also
 * recomputes the filter and schedules a delayed refresh.
 */
using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    public class CalvarixComboBox : System.Windows.Forms.DataGridViewComboBoxEditingControl, IDataGridViewServiceControl
    {
        #region Constants

        private const int FilterRowOrdinalPosition = 0;

        #endregion Constants

        #region Properties

        public IDataGridViewService DataGridViewService { get; set; }

        #endregion Properties

        #region ctor

        public CalvarixComboBox() : base()
        {
            // SelectionChangeCommitted is raised only when the user changes the selection. The
            // SelectedIndex and SelectedValue assignments made in this class therefore do not
            // store anything.
            this.SelectionChangeCommitted += GenericComboBoxSelectionChangeCommittedHandler;
            this.KeyUp += GenericKeyUpHandler;
        }

        #endregion ctor

        #region Methods

        private void GenericComboBoxSelectionChangeCommittedHandler(object sender, EventArgs e)
        {
            var cbb = ((System.Windows.Forms.DataGridViewComboBoxEditingControl)sender);
            // SelectedValue is the key taken from ValueMember; SelectedItem is the whole bound
            // object.
            var cbbKey = cbb.SelectedValue;
            var cbbItem = cbb.SelectedItem;
            var columnName = EditingControlDataGridView.CurrentCell.OwningColumn.DataPropertyName;

            //Special Condition for Issue Assigned-To,
            // There is a deferred call and code is putting Integer where object is expected
            if (cbbItem != null && cbbItem is CalsaTo.Integrations.Common.Dtos.UserNameDto)
            {
                // A UserNameDto is stored as the object itself rather than its key. In every other
                // case the key is stored, which is null when nothing is selected.
                DataGridViewService?.UpdateDataStoreForSelectedCells(EditingControlDataGridView.CurrentCell.RowIndex, columnName, cbbItem);
            }
            else
            {
                DataGridViewService?.UpdateDataStoreForSelectedCells(EditingControlDataGridView.CurrentCell.RowIndex, columnName, cbbKey);
            }

            //Delayed execution of service.
            if (EditingControlDataGridView.CurrentCell.RowIndex == FilterRowOrdinalPosition)
            {
                // Other rows only store the value; the filter row also rebuilds the filter at once
                // and refreshes later.
                DataGridViewService?.UpdateFilterBy();
                DataGridViewService?.DelayedRefreshDataAndGrid();
            }
        }

        private void GenericKeyUpHandler(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab ||
                e.KeyCode == Keys.Delete || e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter)
            {
                var rowIndex = EditingControlDataGridView.CurrentCell.RowIndex;
                var columnName = EditingControlDataGridView.CurrentCell.OwningColumn.DataPropertyName;
                // The column's Tag must hold a ColumnMetadata, or this cast throws.
                var columnMeta = ((ColumnMetadata)EditingControlDataGridView.CurrentCell.OwningColumn.Tag);
                var shouldClearSelectedValues = false;

                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Escape)
                {
                    shouldClearSelectedValues = true;
                }

                // The CalvarixAssignedTo column and date columns are cleared with DBNull.Value,
                // and all other columns with null.
                if (shouldClearSelectedValues == true && (columnMeta.DataPropertyName == "CalvarixAssignedTo" || columnMeta.ColumnType == ColumnType.Date))
                {
                    DataGridViewService?.UpdateDataStoreForSelectedCells(rowIndex, columnName, DBNull.Value);
                }
                else if (shouldClearSelectedValues == true)
                {
                    DataGridViewService?.UpdateDataStoreForSelectedCells(rowIndex, columnName, null);
                }

                //Trigger Datagrid End Editing
                DataGridViewService?.ForceEndEdit(true);
                // The filter is recomputed whichever row was edited; only row 0 also gets the
                // delayed refresh.
                DataGridViewService?.UpdateFilterBy();

                //Delayed execution of service.
                if (rowIndex == FilterRowOrdinalPosition)
                {
                    DataGridViewService?.DelayedRefreshDataAndGrid();
                }
            }
        }

        public void OnEditControlFirsTimeShowSetDefaultTo()
        {
            // A cell holding either DBNull or null counts as empty. SelectedIndex -1 then shows no
            // item instead of the first one in the list.
            if (EditingControlDataGridView?.CurrentCell?.Value is System.DBNull || EditingControlDataGridView?.CurrentCell?.Value == null)
            {
                this.SelectedIndex = -1;
            }

            // This runs after the reset, so the service can still choose a different default index
            // for an empty cell.
            DataGridViewService?.OverrideDefaultSelectedIndex(this);
        }

        protected override void Dispose(bool disposing)
        {
            this.SelectionChangeCommitted -= GenericComboBoxSelectionChangeCommittedHandler;
            this.KeyUp -= GenericKeyUpHandler;
            base.Dispose(disposing);
        }

        public override void PrepareEditingControlForEdit(bool selectAll)
        {
            base.PrepareEditingControlForEdit(selectAll);

            // The value is captured before the data source is swapped, because replacing
            // DataSource can change the current selection.
            var prevValueSelected = this.SelectedValue;
            var columnMeta = ((ColumnMetadata)EditingControlDataGridView.CurrentCell.OwningColumn.Tag);

            // The service gets the current list, the selected value and the column metadata. With
            // no service set, this expression yields null and the list is emptied.
            this.DataSource = DataGridViewService?.RefineEditControlDataSource(this.DataSource, this.SelectedValue, columnMeta);

            if (prevValueSelected != null)
            {
                // The earlier value is put back only when one was selected. A null selection
                // leaves whatever the new data source selected.
                this.SelectedValue = prevValueSelected;
            }
        }

        #endregion Methods
    }
}
