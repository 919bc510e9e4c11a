/*
 * Edits a grid cell as a checked list of T values and writes the checked set into the grid's data
 * store through DataGridViewService. Each check change is deferred with BeginInvoke so it runs
 * after CheckedItems is updated. The deferred step stores the list only for the CalvarixModels and
 * CalvarixIssueSet columns, and recomputes the filter when row 0 is being edited. Key-up on
 * Escape, Tab, Delete, Return or Enter commits the edit, and Delete or Escape first clear the
 * cell. Both services are injected through properties, and every call through them is skipped
 * while they are unset.
 */
using CalsaTo.Integrations.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
	public class CalvarixCheckedListBox<T> : GridCheckedListBox<T>, IDataGridViewServiceControl, IWithApplicationLoggingServiceControl
	{
		#region Constants

		/// <summary>
		/// Row 0 is the filter row: edits there also recompute the filter.
		/// </summary>
		protected const int FilterRowOrdinalPosition = 0;

		#endregion Constants

		#region Properties

		public IDataGridViewService DataGridViewService { get; set; }
		public IApplicationLoggingService ApplicationLoggingService { get; set; }

		#endregion Properties

		#region ctor

		public CalvarixCheckedListBox() : base()
		{
			this.KeyUp += GenericKeyUpHandler;
			this.ItemCheck += GenericListBoxItemCheckHandler;
		}

		#endregion ctor

		#region Methods

		/// <summary>
		/// Subclasses can override this to drop or change checked values before they are stored.
		/// The base returns its input unchanged, so null stays null.
		/// </summary>
		protected virtual List<T>? FilterSelectedValues(List<T>? values)
		{
			return values;
		}

		protected virtual void GenericListBoxItemCheckHandler(object sender, ItemCheckEventArgs e)
		{
			//
			//  Apparently, the ItemCheck event occurs before
			//  the CheckedItems property has been updated.  The
			//  following code causes the execution to be delayed
			//  until after the CheckedItems collection has been
			//  updated.
			//
			var lb = (System.Windows.Forms.CheckedListBox)sender;
			lb.BeginInvoke(new MethodInvoker(() =>
			{
				// Cast<T> throws InvalidCastException if any checked item is not a T. CurrentCell
				// is read when the deferred call runs, not when the check happened.
				List<T>? _checkedT = FilterSelectedValues(lb.CheckedItems.Cast<T>().ToList());

				//Only interested in the following columns
				if (EditingControlDataGridView.CurrentCell.OwningColumn.Name == "CalvarixModels" || EditingControlDataGridView.CurrentCell.OwningColumn.Name == "CalvarixIssueSet")
				{
					// The column is matched by Name, but the data store is keyed by
					// DataPropertyName.
					var columnName = EditingControlDataGridView.CurrentCell.OwningColumn.DataPropertyName;
					DataGridViewService?.UpdateDataStoreForSelectedCells(EditingControlDataGridView.CurrentCell.RowIndex, columnName, _checkedT);
					// For the filter row this only recomputes the filter; unlike key-up, it
					// schedules no delayed refresh.
					if (EditingControlDataGridView?.CurrentRow?.Index == CalvarixCheckedListBox<T>.FilterRowOrdinalPosition)
					{
						DataGridViewService?.UpdateFilterBy();
					}
				}
				else
				{
					// Any other column is only logged, and nothing is stored.
					ApplicationLoggingService?.LogInformation($"CalvarixCheckedListBox tried to update wrong column. ColumnName = {EditingControlDataGridView.CurrentCell.OwningColumn.Name}");
				}
			}));
		}

		/// <summary>
		/// Tab, Return and Enter commit without clearing; Delete and Escape store an empty value
		/// first.
		/// </summary>
		private void GenericKeyUpHandler(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab ||
				e.KeyCode == Keys.Delete || e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter)
			{
				var rowIndex = EditingControlDataGridView.CurrentCell.RowIndex;
				var columnName = EditingControlDataGridView.CurrentCell.OwningColumn.DataPropertyName;
				// The column's Tag must hold a ColumnMetadata. Any other object makes this cast
				// throw, and a null Tag fails at the next check.
				var columnMeta = ((ColumnMetadata)EditingControlDataGridView.CurrentCell.OwningColumn.Tag);
				var shouldClearSelectedValues = false;

				if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Escape)
				{
					shouldClearSelectedValues = true;
				}

				// The CalvarixAssignedTo column and date columns are cleared with DBNull.Value,
				// and every other column with null. For example, Escape in a date column stores
				// DBNull.Value.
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
				// The filter is recomputed for every row, but only row 0 also schedules the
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
		}

		/// <summary>
		/// The handlers are detached before the base dispose runs, so no event reaches a disposed
		/// control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.KeyUp -= GenericKeyUpHandler;
			this.ItemCheck -= GenericListBoxItemCheckHandler;
			base.Dispose(disposing);
		}

		#endregion Methods
	}
}
