/*
 * Turns left-button clicks on column headers into SortRequested events carrying the column's
 * DataPropertyName, a direction and the click location. Each click runs through the supplied
 * doWork wrapper, then the column must carry a ColumnMetadata tag marked sortable before a
 * direction is worked out from the previously sorted column. Dispose removes the header click
 * handler.
 */
using System;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;

namespace CalsaTo.Integrations.Navisworks.UI.Services
{
    public class ClashesDataGridSortingService : IDisposable
    {
        public event EventHandler<SortRequestedEventArgs> SortRequested;

        private readonly DataGridView _clashDataGridView;

        /// <summary>
        /// Last column a sort was requested for; it changes only when a sortable column is clicked.
        /// </summary>
        private DataGridViewColumn _lastSortedColumn;
        /// <summary>
        /// One direction shared by all columns; it flips only when the same column is clicked
        /// again.
        /// </summary>
        private System.ComponentModel.ListSortDirection _sortDirection;
        private Action<Action> _doWork;

        public ClashesDataGridSortingService(DataGridView clashDataGridView, Action<Action> doWork)
        {
            _clashDataGridView = clashDataGridView;
            _doWork = doWork;
            _clashDataGridView.ColumnHeaderMouseClick += ColumnHeaderMouseClick;
        }

        private void ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _doWork.Invoke(() =>
                {
                    ProcessColumnHeaderClick(e);
                });

            }

        }

        private void ProcessColumnHeaderClick(DataGridViewCellMouseEventArgs e)
        {
            var column = _clashDataGridView.Columns[e.ColumnIndex];

            if (!IsColumnSortable(column))
                return;

            _sortDirection = CalculateSortDirection(column, _sortDirection);

            // Raised with a null sender; CalculateSortDirection has just set _lastSortedColumn to
            // the clicked column, so SortBy is that column's DataPropertyName.
            SortRequested?.Invoke(null, new SortRequestedEventArgs(_lastSortedColumn.DataPropertyName, _sortDirection, e.Location));
        }

        /// <summary>
        /// A newly clicked column always starts Ascending, and a repeat click flips the direction:
        /// clicking A, A, B, A gives Ascending, Descending, Ascending, Ascending.
        /// </summary>
        private System.ComponentModel.ListSortDirection CalculateSortDirection(DataGridViewColumn column, System.ComponentModel.ListSortDirection currentSortDirection)
        {
            if (_lastSortedColumn == null || _lastSortedColumn != column)
            {
                _lastSortedColumn = column;
                return System.ComponentModel.ListSortDirection.Ascending;
            }
            return currentSortDirection == System.ComponentModel.ListSortDirection.Ascending ? System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
        }

        private bool IsColumnSortable(DataGridViewColumn column)
        {
            return column != null && column.Tag is ColumnMetadata && ((ColumnMetadata)column.Tag).IsSortable;
        }

        public void Dispose()
        {
            _clashDataGridView.ColumnHeaderMouseClick -= ColumnHeaderMouseClick;
        }
    }

    public class SortRequestedEventArgs : EventArgs
    {
        public string SortBy { get; }
        public System.ComponentModel.ListSortDirection SortDirection { get; }
        public System.Drawing.Point Location { get; }

        public SortRequestedEventArgs(string sortBy, System.ComponentModel.ListSortDirection sortDirection, System.Drawing.Point location)
        {
            SortBy = sortBy;
            SortDirection = sortDirection;
            Location = location;
        }
    }
}
