/*
 * Edits a date cell and writes the picked date into the data store through DataGridViewService.
 * Each text change stores the date with its time removed and its kind set to Utc; changes raised
 * while IsPreparingForEdit is set are ignored. On the filter row (row 0), a change or a loss of
 * focus with non-empty text also recomputes the filter and schedules a delayed refresh. Key-up on
 * Escape, Tab, Delete, Return or Enter commits the edit, and Delete or Escape clear the cell
 * first.
 */
using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    public class CalvarixDateTimePicker : GridDateTimePicker, IDataGridViewServiceControl
    {
        #region Constants

        /// <summary>
        /// Row 0 is the filter row.
        /// </summary>
        private const int FilterRowOrdinalPosition = 0;

        #endregion Constants

        #region Properties

        public IDataGridViewService DataGridViewService { get; set; }

        #endregion Properties

        #region ctor

        public CalvarixDateTimePicker() : base()
        {
            this.TextChanged += GenericDatePickerTextChangedHandler;
            this.LostFocus += GenericDatePickerLostFocusHandler;
            this.KeyUp += GenericKeyUpHandler;
        }

        #endregion ctor

        #region Methods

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

                // In a date column, Delete or Escape store DBNull.Value; only non-date columns
                // other than CalvarixAssignedTo fall through to null.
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
                // The filter is recomputed for every row after the commit; only row 0 adds the
                // delayed refresh.
                DataGridViewService?.UpdateFilterBy();

                //Delayed execution of service.
                if (rowIndex == FilterRowOrdinalPosition)
                {
                    DataGridViewService?.DelayedRefreshDataAndGrid();
                }
            }
        }

        private void GenericDatePickerLostFocusHandler(object sender, EventArgs e)
        {
            var dtpControl = ((CalvarixDateTimePicker)sender);
            var valueSelected = dtpControl.Text;

            // Empty text on the filter row, and any text on other rows, leaves editing open and
            // the filter unchanged. This path ends the edit with false, while key-up passes true.
            if (EditingControlDataGridView.CurrentCell.RowIndex == FilterRowOrdinalPosition && !string.IsNullOrEmpty(valueSelected))
            {
                DataGridViewService?.ForceEndEdit(false);
                DataGridViewService?.UpdateFilterBy();

                //Delayed execution of service.
                DataGridViewService?.DelayedRefreshDataAndGrid();
            }
        }

        private void GenericDatePickerTextChangedHandler(object sender, EventArgs e)
        {
            var dtpControl = (CalvarixDateTimePicker)sender;

            // While IsPreparingForEdit is true, the change is neither stored nor used for
            // filtering.
            if (dtpControl.IsPreparingForEdit)
            {
                return;
            }

            // Remove Time component here. Approved Methods and Issues Date only needs date
            var dtpValueKindUtcOnlyDate = System.DateTime.SpecifyKind(dtpControl.Value.Date, DateTimeKind.Utc);
            var columnName = EditingControlDataGridView.CurrentCell.OwningColumn.DataPropertyName;

            DataGridViewService?.UpdateDataStoreForSelectedCells(EditingControlDataGridView.CurrentCell.RowIndex, columnName, dtpValueKindUtcOnlyDate);

            //Delayed execution of service.
            if (EditingControlDataGridView.CurrentCell.RowIndex == FilterRowOrdinalPosition)
            {
                // Only the filter row recomputes the filter and schedules a refresh; other rows
                // just store the date.
                DataGridViewService?.UpdateFilterBy();
                DataGridViewService?.DelayedRefreshDataAndGrid();
            }
        }

        public void OnEditControlFirsTimeShowSetDefaultTo()
        {
        }

        /// <summary>
        /// The handlers are detached before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.TextChanged -= GenericDatePickerTextChangedHandler;
            this.LostFocus -= GenericDatePickerLostFocusHandler;
            this.KeyUp -= GenericKeyUpHandler;
            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
