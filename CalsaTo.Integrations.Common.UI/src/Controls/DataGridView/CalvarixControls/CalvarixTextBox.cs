/*
 * Edits a grid text cell and, each time it loses focus, writes its text into the data store
 * through DataGridViewService. On the filter row (row 0) that is still in edit mode, losing focus
 * also ends the edit, recomputes the filter and schedules a delayed refresh. The handlers are
 * attached in the constructor and detached in Dispose.
 */
using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    public partial class CalvarixTextBox : System.Windows.Forms.DataGridViewTextBoxEditingControl, IDataGridViewServiceControl
    {
        #region Constants

        private const int FilterRowOrdinalPosition = 0;

        #endregion Constants

        #region ctor

        public CalvarixTextBox() : base()
        {
            this.LostFocus += GenericTextBoxLostFocusHandler;
            this.PreviewKeyDown += TextBoxPreviewKeyDownHandler; //Fires before KeyUp
            this.KeyUp += TextBoxKeyUpHandler;
        }

        #endregion ctor

        #region Properties

        public IDataGridViewService DataGridViewService { get; set; }

        #endregion Properties

        #region Methods

        private void GenericTextBoxLostFocusHandler(object sender, EventArgs e)
        {
            var valueSelected = ((System.Windows.Forms.DataGridViewTextBoxEditingControl)sender).Text;
            var columnName = EditingControlDataGridView.CurrentCell.OwningColumn.DataPropertyName;
            // The text is stored on every loss of focus, even when it has not changed. Empty text
            // is stored as an empty string, not null.
            DataGridViewService?.UpdateDataStoreForSelectedCells(EditingControlDataGridView.CurrentCell.RowIndex, columnName, valueSelected);
            //Delayed execution of service.
            var isCurrentCellInEditMode = EditingControlDataGridView.IsCurrentCellInEditMode;
            // If editing has already ended, for example through ForceEndEdit, the filter and
            // refresh steps are skipped.
            if (EditingControlDataGridView.CurrentCell.RowIndex == FilterRowOrdinalPosition && isCurrentCellInEditMode)
            {
                DataGridViewService?.ForceEndEdit(false);
                DataGridViewService?.UpdateFilterBy();
                DataGridViewService?.DelayedRefreshDataAndGrid();
            }
        }

        public void OnEditControlFirsTimeShowSetDefaultTo()
        {
        }

        protected override void Dispose(bool disposing)
        {
            this.LostFocus -= GenericTextBoxLostFocusHandler;
            this.PreviewKeyDown -= TextBoxPreviewKeyDownHandler;
            this.KeyUp -= TextBoxKeyUpHandler;
            base.Dispose(disposing);
        }

        #endregion Methods
    }
}
