/*
 * Wires a clash DataGridView to sorting, filtering, editing and selection behaviour, and hands
 * data-view work to a virtual-mode or bound-mode IDataGridViewService chosen in the constructor.
 * The constructor sets the grid's sizing modes, builds the sorting service and subscribes to four
 * grid events; Dispose removes those subscriptions and disposes the inner service. Header clicks
 * go through the sorting service into SortRequested, and edits in the filter row become filter
 * metadata passed to UpdateFilterBy. A remembered list of selected cells lets a single click
 * restore or fill a multi-cell selection.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
using CalsaTo.Integrations.Common.UI.Extensions;
using CalsaTo.Integrations.Navisworks.UI.Controls;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using Action = System.Action;

namespace CalsaTo.Integrations.Navisworks.UI.Services
{
    public class ClashesDataGridService : System.IDisposable
    {
        /// <summary>
        /// Row index treated as the filter row when _hasFilterRow is true; CanEdit and CellEndEdit
        /// both key on it.
        /// </summary>
        private const int FilterRowOrdinalPosition = 0;
        private readonly DataGridView _clashDataGridView;
        private readonly TestsAndClashesDataSet _dataSet;
        private readonly bool _hasFilterRow;

        private readonly IDataGridViewService _dataGridViewService;
        private readonly ClashesDataGridSortingService _sortingService;

        /// <summary>
        /// Set while SelectionChanged rebuilds the selection itself, so the SelectionChanged events
        /// raised by ClearSelection and cell.Selected are ignored instead of overwriting
        /// _currentSelectedCells.
        /// </summary>
        private bool _isChangingSelection;
        /// <summary>
        /// Last multi-cell selection seen; CellContentClick reads it to copy a list value to the
        /// other selected cells in the clicked column.
        /// </summary>
        private List<DataGridViewCell> _currentSelectedCells = new List<DataGridViewCell>();
        /// <summary>
        /// Wrapper that runs a unit of work, by default immediately. The sorting service receives
        /// the delegate value in the constructor, so assigning a new DoWork afterwards does not
        /// change how header clicks are run.
        /// </summary>
        public System.Action<Action> DoWork;
        private bool _isVirtualMode;

        public ClashesDataGridService(DataGridView clashDataGridView, TestsAndClashesDataSet dataSet, HeaderMenuService headerMenuService, IPermissionService permissionService, Analytics analytics, ICommonProjectDataService commonProjectDataService, IClashReporter clashReporter, IApplicationLoggingService applicationLoggingService, bool hasFilterRow, bool isVirtualMode = false)
        {
            _isVirtualMode = isVirtualMode;
            _clashDataGridView = clashDataGridView;
            _dataSet = dataSet;
            _hasFilterRow = hasFilterRow;

            SuspendLayout();
            DoWork = workToDo =>
            {
                workToDo();
            };

            // Virtual mode gets a service that is handed the grid itself; the bound-mode service
            // only receives the data set and supplies the DataView used as DataSource.
            _dataGridViewService = IsAnUnBoundGrid()
                ? (IDataGridViewService)new VirtualModeDataGridViewService(_clashDataGridView, _dataSet, headerMenuService, permissionService, analytics, commonProjectDataService, clashReporter, applicationLoggingService)
                : new BoundModeDataGridViewService(_dataSet);

            _sortingService = new ClashesDataGridSortingService(_clashDataGridView, DoWork);
            _sortingService.SortRequested += SortRequested;

            _clashDataGridView.CellBeginEdit += CellBeginEdit;
            _clashDataGridView.CellEndEdit += CellEndEdit;
            _clashDataGridView.SelectionChanged += SelectionChanged;
            _clashDataGridView.CellContentClick += CellContentClick;
        }

        public void Dispose()
        {
            _sortingService.SortRequested -= SortRequested;

            _clashDataGridView.CellBeginEdit -= CellBeginEdit;
            _clashDataGridView.CellEndEdit -= CellEndEdit;
            _clashDataGridView.SelectionChanged -= SelectionChanged;
            _clashDataGridView.CellContentClick -= CellContentClick;
            _dataGridViewService?.Dispose();
        }

        /// <summary>
        /// Has the inner service rebuild its view without filters, then returns the view it now
        /// holds.
        /// </summary>
        public DataView CreateUnfilteredDataView()
        {
            _dataGridViewService.CreateUnfilteredDataView();
            return _dataGridViewService.CurrentDataView;
        }

        public void CreateInitialDataView(ISet<string> selectedTestIds)
        {
            _dataGridViewService.CreateInitialDataView(selectedTestIds);
        }

        /// <summary>
        /// Reads the ClashId cell of each row in Rows; the query is lazy, so it reflects the grid
        /// at the moment it is enumerated.
        /// </summary>
        public IEnumerable<string> GetVisibleItems()
        {
            return _clashDataGridView.Rows.OfType<DataGridViewRow>().Select(r => r.Cells["ClashId"].ValueAsString());
        }

        private void SortRequested(object sender, SortRequestedEventArgs e)
        {
            if (IsMouseOverNonSortableHeaderArea(e))
                return;

            // A bound grid is detached before sorting and rebound to CurrentDataView afterwards,
            // so it shows whatever view UpdateSortBy leaves in place; virtual grids are left to
            // their service.
            if(IsABoundGrid())
                _clashDataGridView.DataSource = null;

            _dataGridViewService.UpdateSortBy(e.SortBy, e.SortDirection);

            if (IsABoundGrid())
                _clashDataGridView.DataSource = _dataGridViewService.CurrentDataView;
        }

        /// <summary>
        /// Location is the click point within the header cell, so any click with Y below 25 returns
        /// true and is not sorted, e.g. Y = 10 is ignored while Y = 30 sorts.
        /// </summary>
        private bool IsMouseOverNonSortableHeaderArea(SortRequestedEventArgs e)
        {
            var headerTopYCoordinate = e.Location.Y;
            const int rightSectionOfHeaderCellThatCanBeDraggedOn = 25;
            return (headerTopYCoordinate < rightSectionOfHeaderCellThatCanBeDraggedOn);
        }

        /// <summary>
        /// Only sets sizing modes: rows auto-size to displayed cells, while column auto-sizing and
        /// header resizing are turned off.
        /// </summary>
        private void SuspendLayout()
        {
            _clashDataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            _clashDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            _clashDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            _clashDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        }

        private void CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex != FilterRowOrdinalPosition || !_hasFilterRow)
                return;

            var columnsForFilter = GetColumnsForFiltering();

            // With no usable filter columns UpdateFilterBy is not called, so the current filter
            // stays as it was.
            if (columnsForFilter.Count() == 0)
                return;

            _dataGridViewService.UpdateFilterBy(columnsForFilter.ToList());
        }

        /// <summary>
        /// Keeps visible columns whose filter-row cell is null or holds non-whitespace text, then
        /// only those tagged with ColumnMetadata, and builds a filter from each one's row-0 value
        /// looked up by DataPropertyName.
        /// </summary>
        private IEnumerable<IFilterColumnMetadata> GetColumnsForFiltering()
        {
            return _clashDataGridView.Columns.OfType<DataGridViewColumn>()
                .Where(c => c.Visible)
                .Where(c =>
                {
                    var filterValue = _clashDataGridView.Rows[FilterRowOrdinalPosition].Cells[c.Name].Value;
                    return filterValue == null || !string.IsNullOrWhiteSpace(filterValue.ToString());
                })
                .Select(c => c.Tag)
                .OfType<ColumnMetadata>()
                .Select(c => c.CreateFilterForColumn<object>(_clashDataGridView.Rows[0].Cells[c.DataPropertyName].Value));
        }

        private void CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            CanEdit(_clashDataGridView, e);
        }

        private void CanEdit(DataGridView clashDataGridView, DataGridViewCellCancelEventArgs e)
        {
            CanEdit((ColumnMetadata)clashDataGridView.Columns[e.ColumnIndex].Tag, e, _hasFilterRow);
        }

        /// <summary>
        /// The filter row of a grid that has one follows FilterContentEditable; every other row
        /// follows ClashContentEditable. For example, row 0 with gridHasFilterRow true and
        /// FilterContentEditable false cancels the edit, while row 0 without a filter row uses
        /// ClashContentEditable.
        /// </summary>
        public static void CanEdit(ColumnMetadata column, DataGridViewCellCancelEventArgs e, bool gridHasFilterRow)
        {
            var cancelEdit = e.RowIndex == FilterRowOrdinalPosition && gridHasFilterRow ? !column.FilterContentEditable : !column.ClashContentEditable;

            if (column.DataPropertyName == "Selected") //This is a special case where this column is always editable
                cancelEdit = false;

            e.Cancel = cancelEdit;
        }

        /// <summary>
        /// A single selected cell that belongs to the remembered set causes the whole set to be
        /// reselected; a single cell outside it clears the memory without recording that cell; zero
        /// or several selected cells replace the memory with the current selection.
        /// </summary>
        private void SelectionChanged(object sender, System.EventArgs e)
        {
            if (_isChangingSelection)
                return;

            var dataGridView = (DataGridView)sender;

            if (dataGridView.SelectedCells.Count == 1)
            {
                var selectedCell = dataGridView.SelectedCells[0];

                if (!_currentSelectedCells.Contains(selectedCell))
                {
                    _currentSelectedCells.Clear();
                    return;
                }

                // We have a single cell selected, so ensure that we also select the original cells selection
                // (if we ctrl+click on a single cell that previously had multiple cells selected
                // then we would loose the selection other cells selections)
                _isChangingSelection = true;
                dataGridView.ClearSelection();

                foreach (var cell in _currentSelectedCells)
                {
                    cell.Selected = true;
                }

                _isChangingSelection = false;
                return;
            }

            _currentSelectedCells.Clear();

            foreach (DataGridViewCell cell in dataGridView.SelectedCells)
            {
                _currentSelectedCells.Add(cell);
            }
        }

        /// <summary>
        /// For SingleList columns, copies the current cell's edited formatted value to every other
        /// remembered selected cell in the same column, so one choice applies to the whole
        /// selection; other column types are ignored.
        /// </summary>
        private void CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            var grid = (DataGridView)sender;

            if (((ColumnMetadata)grid.Columns[e.ColumnIndex].Tag).ColumnType != ColumnType.SingleList)
                return;

            foreach (var currentSelectedCell in _currentSelectedCells.Where(c => c.ColumnIndex == grid.CurrentCell.ColumnIndex))
            {
                if (currentSelectedCell == grid.CurrentCell)
                    continue;

                // Using the formatted value here as the clash status can display
                // null as 'UnSet' - so we need to replicate across the 'UnSet' value here
                currentSelectedCell.Value = grid.CurrentCell.EditedFormattedValue;
            }
        }

        private bool IsABoundGrid()
        {
            return !_isVirtualMode;
        }

        private bool IsAnUnBoundGrid()
        {
            return !IsABoundGrid();
        }
    }
}
