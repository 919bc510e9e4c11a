/*
 * Backs a Windows Forms DataGridView that shows clash rows from
 * TestsAndClashesDataSet.ClashesTable. It keeps its own ordered list of DataRows, which
 * CellValueNeeded reads by row index and which edits made through this service write back into. A
 * row with an empty ClashId is moved to index 0 as the filter row: its cells feed the column
 * filters, and its Selected checkbox ticks or unticks every editable row. CreateInitialDataView
 * supplies the default WhereClause and builds the first view; after that, UpdateSortBy and
 * DelayedRefreshDataAndGrid rebuild the list through RefreshDataAndGrid. Cell edits go through
 * UpdateDataStoreForSelectedCells, which fills the value down a multi-cell selection, ticks the
 * row, defaults its issue status, type and action, and sends analytics events.
 */
#pragma warning disable CS0162 // Unreachable code detected

using System;

namespace CalsaTo.Integrations.Navisworks.UI.Controls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using CalsaTo.Integrations.Common;
    using CalsaTo.Integrations.Common.Dtos;
    using CalsaTo.Integrations.Common.HeapAnalytics;
    using CalsaTo.Integrations.Common.HeapAnalytics.Events;
    using CalsaTo.Integrations.Common.Logging;
    using CalsaTo.Integrations.Common.Models;
    using CalsaTo.Integrations.Common.Permissions;
    using CalsaTo.Integrations.Common.Services;
    using CalsaTo.Integrations.Common.UI.Controls;
    using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
    using CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;
    using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers;
    using CalsaTo.Integrations.Common.UI.Constants;
    using CalsaTo.Integrations.Common.UI.Extensions;
    using CalsaTo.Integrations.Mvvm.Comparers;
    using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
    using CalsaTo.Integrations.Navisworks.UI.Clashes;
    using Newtonsoft.Json;

    /// <summary>
    /// Implements IDataGridViewService for a grid whose cell values come from CellValueNeeded
    /// rather than a bound source, and IDisposable to detach the three grid handlers it attaches.
    /// </summary>
    public class VirtualModeDataGridViewService : IDataGridViewService, IDisposable
    {
        private const bool DontShowRowInResults = false;
        private const bool ShowRowInResults = true;
        /// <summary>
        /// The filter row sits at list and grid index 0, so data rows start at 1, and several
        /// checks use rowIndex &gt; 0 to mean a data row.
        /// </summary>
        private const int FilterRowOrdinalPosition = 0;
        /// <summary>
        /// Delay in milliseconds before a scheduled refresh runs.
        /// </summary>
        private const int GridDelayedReloadWaitTime = 200;
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly Analytics _analytics;
        private readonly IClashReporter _clashReporter;
        private readonly ICommonProjectDataService _commonProjectDataService;
        private readonly TestsAndClashesDataSet _dataSet;
        private readonly HeaderMenuService _headerMenuService;
        private readonly IPermissionService _permissionService;
        /// <summary>
        /// Rows in display order after filtering and sorting. Grid row i shows element i, so this
        /// list and the grid's RowCount are rebuilt together.
        /// </summary>
        private IList<DataRow> _workingDataView = new List<DataRow>();
        private DataGridView _dataGridView;
        /// <summary>
        /// Test-membership check used by RowIsInTheSelectedTests; CreateInitialDataView sets it
        /// only while it is still null.
        /// </summary>
        private Func<DataRow, bool> _includeRowFunction;
        /// <summary>
        /// Test ids chosen by the caller plus the filter row id, read by the default
        /// _includeRowFunction each time it runs.
        /// </summary>
        private IList<string> _selectedTestIds;
        /// <summary>
        /// Filters built from the filter row's cell values by UpdateFilterBy; they take effect only
        /// when the list is next rebuilt.
        /// </summary>
        private IList<IFilterColumnMetadata> _columnFilters;
        /// <summary>
        /// Row predicate for DetermineWorkingDataView. A value set before CreateInitialDataView is
        /// kept in place of the default RowIsInTheSelectedTests.
        /// </summary>
        public Func<DataRow, bool> WhereClause;
        /// <summary>
        /// Clash last handled by MouseClick, so further clicks within the same row do not report it
        /// again.
        /// </summary>
        private Guid _currentClashResultId;
        /// <summary>
        /// Guard that makes RefreshDataAndGrid return at once while another rebuild is in progress.
        /// </summary>
        private bool _isRefreshDataGridRunning;
        /// <summary>
        /// One-shot timer for DelayedRefreshDataAndGrid; a non-null value means a refresh is
        /// pending.
        /// </summary>
        private System.Threading.Timer _tmrRefreshDataGrid;

        public VirtualModeDataGridViewService(
         DataGridView dataGridView,
         TestsAndClashesDataSet dataSet,
         HeaderMenuService headerMenuService,
         IPermissionService permissionService,
         Analytics analytics,
         ICommonProjectDataService commonProjectDataService,
         IClashReporter clashReporter,
         IApplicationLoggingService applicationLoggingService)
        {
            _dataGridView = dataGridView;
            _dataSet = dataSet;
            _headerMenuService = headerMenuService;
            _permissionService = permissionService;
            _analytics = analytics;
            _commonProjectDataService = commonProjectDataService;
            _clashReporter = clashReporter;
            _applicationLoggingService = applicationLoggingService;
            _columnFilters = new List<IFilterColumnMetadata>();
            // These handlers stay attached until Dispose removes them.
            _dataGridView.CellValueNeeded += CellValueNeeded;
            _dataGridView.EditingControlShowing += EditingControlShowing;
            _dataGridView.MouseClick += MouseClick;
        }

        /// <summary>
        /// Header clicks open the header context menu. Other clicks start editing, toggle the
        /// current cell if it is a checkbox, and report a newly current clash.
        /// </summary>
        private void MouseClick(object sender, MouseEventArgs e)
        {
            if (_dataGridView == null)
            {
                return;
            }

            if (_dataGridView.IsHeaderMouseClick(e.Y))
            {
                _headerMenuService.DoContextMenuCheck(sender, e);
            }
            else
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Passing true selects the cell's whole content when the editor opens.
                    _dataGridView.BeginEdit(true);
                }

                ProcessCheckboxColumn(sender);

                if (null == _dataGridView.CurrentRow)
                {
                    return;
                }

                // Only a change of clash id calls SetClashResult. The field starts as Guid.Empty,
                // so a first click on a row whose ClashId is empty makes no call.
                var clashId = Guid.Parse(_dataGridView.CurrentRow.Cells["ClashId"].Value.ToString());

                if (!_currentClashResultId.Equals(clashId))
                {
                    SetClashResult(_dataGridView.CurrentRow);
                    _currentClashResultId = clashId;
                }
            }
        }

        /// <summary>
        /// Skips the filter row and rows with an empty ClashId; otherwise passes the row's test and
        /// clash ids to the reporter. Both cells must hold Guid text for Guid.Parse to succeed.
        /// </summary>
        private void SetClashResult(DataGridViewRow currentRow)
        {
            var clashId = Guid.Parse(currentRow.Cells["ClashId"].Value.ToString());
            var testId = Guid.Parse(currentRow.Cells["TestId"].Value.ToString());

            if (testId.Equals(ClashGridConstants.FilterRowId) || clashId.Equals(Guid.Empty))
            {
                return;
            }

            _clashReporter.SetClashResult(testId, clashId);
        }

        private void ProcessCheckboxColumn(object sender)
        {
            // A click on no cell, after ForceEndEdit cleared the current cell, has nothing to tick.
            if (_dataGridView.CurrentCell == null)
            {
                return;
            }

            var sndr = (DataGridView)sender;
            var column = sndr.Columns[_dataGridView.CurrentCell.ColumnIndex];
            var metadata = (ColumnMetadata)column.Tag;
            var colIndex = _dataGridView.CurrentCell.ColumnIndex;
            var rowIndex = _dataGridView.CurrentCell.RowIndex;
            // Stays false unless the edited value is a bool; ProcessCheckboxCell receives its
            // negation as the new state.
            bool checkboxIsChecked = false;

            if (sndr.CurrentCell.EditedFormattedValue is bool result)
            {
                checkboxIsChecked = result;
            }

            if (_dataGridView.CurrentCell.ReadOnly)
            {
                return;
            }

            // The list is empty here, so ProcessCheckboxCell resets an unticked data row's action
            // to "-" and never to "Error".
            var erroredClashes = new List<ClashSync>();
            ProcessCheckboxCell(!checkboxIsChecked, column, metadata, rowIndex, erroredClashes);
        }

        /// <summary>
        /// Writes a checkbox change to the selection. It then fixes CalvarixAction for an unticked
        /// data row, or spreads the change to every row when the filter row's box was used.
        /// </summary>
        private void ProcessCheckboxCell(bool checkBoxIsChecked, DataGridViewColumn column, ColumnMetadata metadata, int rowIndex, IList<ClashSync> erroredClashes)
        {
            if (metadata.ColumnType != ColumnType.Checkbox)
            {
                return;
            }

            UpdateDataStoreForSelectedCells(rowIndex, column.DataPropertyName, checkBoxIsChecked);

            // This has to follow the store update.
            // MarkRowAsSelectedAndSelectRequiredFieldsIfRequired turns an empty or one-character
            // action into Create or Update, and this step overwrites that. Example: unticking a
            // row whose action was "-" passes through "Create" and ends as "-".
            if (rowIndex > 0 && !checkBoxIsChecked)
            {
                var errorId = Guid.Parse(_dataGridView["ClashId", rowIndex].ValueAsString());
                var isErrored = erroredClashes.Any(e => e.Id.Equals(errorId));
                UpdateDataStore(rowIndex, "CalvarixAction", isErrored ? "Error" : "-");
                _dataGridView.InvalidateCell(_dataGridView.Rows[rowIndex].Cells["CalvarixAction"]);
            }

            // Index 0 is the filter row, whose checkbox acts as select-all.
            if (rowIndex == FilterRowOrdinalPosition)
            {
                ProcessCheckUncheckAllCheckboxCell(checkBoxIsChecked, erroredClashes);
            }
        }

        /// <summary>
        /// Starts at 1 to skip the filter row and leaves rows whose Selected cell is read-only
        /// untouched. Each changed row goes through UpdateDataStoreForCell, so it gets its default
        /// status, type and action before an untick resets the action to "-". Both columns are
        /// redrawn once after the loop rather than cell by cell.
        /// </summary>
        private void ProcessCheckUncheckAllCheckboxCell(bool isChecked, IList<ClashSync> erroredClashes)
        {
            for (var i = 1; i < _workingDataView.Count; i++)
            {
                if (!_dataGridView.Rows[i].Cells["Selected"].ReadOnly)
                {
                    UpdateDataStoreForCell(i, "Selected", isChecked);

                    if (!isChecked)
                    {
                        UpdateDataStore(i, "CalvarixAction", "-");
                    }
                }
            }

            _dataGridView.InvalidateColumn(_dataGridView.Columns["Selected"].Index);
            _dataGridView.InvalidateColumn(_dataGridView.Columns["CalvarixAction"].Index);
        }

        public DataView CurrentDataView
        {
            get => throw new NotImplementedException();

            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Styles the editor on the filter row. It also hands the service, analytics and logging
        /// objects to editing controls that implement the matching interfaces.
        /// </summary>
        private void EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (IsFilterRow(((DataGridView)sender).CurrentRow))
            {
                e.Control.BackColor = System.Drawing.Color.White;
                e.CellStyle.BackColor = Colors.GridFilterRowBackgroundColor;
            }

            if (e.Control is IDataGridViewServiceControl dataGridViewServiceControl)
            {
                // Set before OnEditControlFirsTimeShowSetDefaultTo, so that call can already reach
                // this service.
                dataGridViewServiceControl.DataGridViewService = this;
                dataGridViewServiceControl.OnEditControlFirsTimeShowSetDefaultTo();
            }

            if (e.Control is IAnalyticsControl analyticsControl)
            {
                analyticsControl.Analytics = _analytics;
            }

            if (e.Control is IWithApplicationLoggingServiceControl withApplicationLoggingServiceControl)
            {
                withApplicationLoggingServiceControl.ApplicationLoggingService = _applicationLoggingService;
            }
        }

        /// <summary>
        /// With one or no selected cells, only the initiating row changes. Otherwise the value
        /// fills down to every selected cell of the same column that IsFillDownCellUpdatable
        /// accepts, and the initiating row changes only if it is among them. Example: three
        /// CalvarixStatus cells are selected and one refuses the new status, giving two updates and
        /// one multi-select event.
        /// </summary>
        public void UpdateDataStoreForSelectedCells(int initiatingRowIndex, string columnName, object newValue)
        {
            var selectedCells = _dataGridView.SelectedCells;

            if (selectedCells.Count <= 1)
            {
                this.UpdateDataStoreForCell(initiatingRowIndex, columnName, newValue);
                this._dataGridView.InvalidateCell(this._dataGridView.Rows[initiatingRowIndex].Cells[columnName]);
                return;
            }

            var operationSuccessCount = 0;

            foreach (DataGridViewCell cell in selectedCells)
            {
                // Cells from other columns in a mixed selection are skipped.
                if (cell.OwningColumn.DataPropertyName != columnName || !IsFillDownCellUpdatable(cell.RowIndex, columnName, newValue))
                {
                    continue;
                }

                this.UpdateDataStoreForCell(cell.RowIndex, columnName, newValue);
                this._dataGridView.InvalidateCell(cell);
                operationSuccessCount++;
            }

            // Only a fill-down that changed more than one cell is reported as a multi-select.
            if (operationSuccessCount > 1)
            {
                _analytics.IssuesFromClashesSelectedMultiSelectMessage(Areas.ClashesList);
            }
        }

        /// <summary>
        /// Only CalvarixStatus is constrained. Any other column, or a row with no allowed-status
        /// list or no original status, accepts the value.
        /// </summary>
        private bool IsFillDownCellUpdatable(int rowIndex, string columnName, object newValue)
        {
            if (columnName == "CalvarixStatus")
            {
                // If parsing fails, selectedIssueStatus holds the enum's default value and is
                // checked like any other value.
                Enum.TryParse((string)newValue, true, out IssueStatus selectedIssueStatus);

                var allowedCalvarixIssueStatuses = this._workingDataView[rowIndex]["AllowedCalvarixIssueStatuses"];
                var currentIssueStatus = this._workingDataView[rowIndex]["CalvarixStatusOriginal"];

                if (allowedCalvarixIssueStatuses is DBNull || currentIssueStatus is DBNull)
                {
                    return true;
                }

                var allowedIssueStatuses = (List<IssueStatus>)allowedCalvarixIssueStatuses;
                var issueStatus = (IssueStatus)Enum.Parse(typeof(IssueStatus), (string)currentIssueStatus);

                // Check the possible new values to account for all users (includes an existing value in the list)
                var newPossibleIssueStatus = new List<IssueStatus>(allowedIssueStatuses) { issueStatus };
                // Example: with an empty allowed list and an original status of Open, only Open
                // passes.
                return newPossibleIssueStatus.Contains(selectedIssueStatus);
            }

            return true;
        }

        /// <summary>
        /// Every store write for a user change goes through here: write the value, apply the row
        /// defaults, then report analytics for data rows only, so changes on the filter row send no
        /// event.
        /// </summary>
        private void UpdateDataStoreForCell(int initiatingRowIndex, string columnName, object newValue)
        {
            this.UpdateDataStore(initiatingRowIndex, columnName, newValue);
            this.MarkRowAsSelectedAndSelectRequiredFieldsIfRequired(initiatingRowIndex, columnName);

            if (initiatingRowIndex > 0)
            {
                this.SendEventToAnalytics(columnName, newValue);
            }
        }

        /// <summary>
        /// Only Status, CalvarixStatus and CalvarixAssignedTo produce events; other columns send
        /// nothing.
        /// </summary>
        private void SendEventToAnalytics(string columnName, object newValue)
        {
            switch (columnName)
            {
                case "Status":
                    _analytics.IssuesFromClashesEditClashStatusMessage(Common.HeapAnalytics.Events.Areas.ClashesList, newValue.ToString());
                    break;
                case "CalvarixStatus":
                    _analytics.IssuesFromClashesEditIssueStatusMessage(Common.HeapAnalytics.Events.Areas.ClashesList, newValue.ToString());
                    break;
                case "CalvarixAssignedTo":
                    // The current user's organization is looked up in the project user list. If
                    // the user is not found, or the new assignee is null, the event reports a
                    // different organization.
                    var organizationId = _commonProjectDataService
                            .UsersOnProject
                            .FirstOrDefault(
                                i => i.userId == _commonProjectDataService.CurrentProjectUserDetails.userDetails.userId)
                            ?.organizationId;
                    var userNameDto = (UserNameDto)newValue;
                    bool isSameOrganization = userNameDto != null && organizationId != null && userNameDto.organizationId == organizationId.Value;
                    _analytics.IssuesFromClashesEditIssueAssigneeMessage(Common.HeapAnalytics.Events.Areas.ClashesList, isSameOrganization);
                    break;
            }
        }

        /// <summary>
        /// Skips the filter row. On a data row, editing any column but Selected ticks the row, an
        /// empty CalvarixStatus becomes Open and an empty CalvarixType becomes Clash, and each
        /// changed cell is redrawn.
        /// </summary>
        private void MarkRowAsSelectedAndSelectRequiredFieldsIfRequired(int rowIndex, string columnName)
        {
            if (IsFilterRow(_dataGridView.Rows[rowIndex]))
            {
                return;
            }

            if (columnName != "Selected" && this._dataGridView["Selected", rowIndex].ValueAsBool() == false)
            {
                this.UpdateDataStore(rowIndex, "Selected", true);
                this._dataGridView.InvalidateCell(this._dataGridView.Rows[rowIndex].Cells["Selected"]);
            }

            if (string.IsNullOrEmpty(this._dataGridView["CalvarixStatus", rowIndex].ValueAsString()))
            {
                var defaultValue = IssueStatus.Open;
                this.UpdateDataStore(rowIndex, "CalvarixStatus", defaultValue.ToString());
                this._dataGridView.InvalidateCell(this._dataGridView.Rows[rowIndex].Cells["CalvarixStatus"]);
            }

            if (string.IsNullOrEmpty(this._dataGridView["CalvarixType", rowIndex].ValueAsString()))
            {
                var defaultValue = IssueType.Clash;
                this.UpdateDataStore(rowIndex, "CalvarixType", defaultValue.ToString());
                this._dataGridView.InvalidateCell(this._dataGridView.Rows[rowIndex].Cells["CalvarixType"]);
            }

            var calvarixActionColumn = _dataGridView["CalvarixAction", rowIndex].ValueAsString();
            // An action longer than one character, such as Create, Update or Error, is kept; an
            // empty action or "-" is replaced.
            if (!string.IsNullOrEmpty(calvarixActionColumn) && calvarixActionColumn.Length > 1)
            {
                return;
            }

            // A row with any CalvarixNumber text is treated as an existing issue to update;
            // otherwise it is a new issue to create.
            var shouldUpdate = !string.IsNullOrEmpty(this._dataGridView["CalvarixNumber", rowIndex].ValueAsString());
            this.UpdateDataStore(rowIndex, "CalvarixAction", shouldUpdate ? "Update" : "Create");
            this._dataGridView.InvalidateCell(this._dataGridView.Rows[rowIndex].Cells["CalvarixAction"]);
        }

        /// <summary>
        /// Commits any pending edit to the grid and, by default, leaves no current cell.
        /// </summary>
        public void ForceEndEdit(bool clearCurrentCell = true)
        {
            _dataGridView.EndEdit();

            if (clearCurrentCell)
            {
                _dataGridView.CurrentCell = null;
            }
        }

        /// <summary>
        /// Writes one value into the working row by index and column name. A failing write, such as
        /// an unknown column or a value the column's type rejects, is logged with the value
        /// serialized as JSON and then rethrown unchanged.
        /// </summary>
        private void UpdateDataStore(int rowIndex, string columnName, object value)
        {
            try
            {
                _workingDataView[rowIndex][columnName] = value;
            }
            catch (Exception exception)
            {
                var message = "value is null";
                if (value != null)
                {
                    var json = JsonConvert.SerializeObject(value);
                    message = "Trying to update VirtualModeDataGridService._workingDataView" +
                    $" rowIndex = {rowIndex}" +
                    $" columnName = {columnName}" +
                    $" value type = {value.GetType()}" +
                    $" value = {json}";
                }

                _applicationLoggingService.LogError(exception, message);
                throw;
            }
        }

        /// <summary>
        /// Supplies each displayed cell from _workingDataView, using the column's DataPropertyName
        /// as the DataRow column. Requests for row -1 or for an index past the end of the list
        /// leave the value unset, and errors are logged and rethrown.
        /// </summary>
        private void CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            try
            {
                if (e.RowIndex == -1)
                {
                    return;
                }

                if (e.RowIndex > _workingDataView.Count - 1)
                {
                    return;
                }

                e.Value = _workingDataView[e.RowIndex][_dataGridView.Columns[e.ColumnIndex].DataPropertyName];
            }
            catch (Exception exception)
            {
                _applicationLoggingService.LogError(exception, null);
                throw;
            }
        }

        /// <summary>
        /// Coalesces bursts of refresh requests: the first call starts a one-shot timer, and later
        /// calls return until it has fired. Example: calls at 0, 50 and 150 ms give one refresh
        /// about 200 ms after the first; a call after the field is cleared schedules a new one.
        /// </summary>
        public void DelayedRefreshDataAndGrid()
        {
            if (_tmrRefreshDataGrid != null)
            {
                return;
            }

            _tmrRefreshDataGrid = new System.Threading.Timer(
                 state =>
                 {
                     // The timer callback runs on a thread-pool thread; the refresh is passed to
                     // Do on the grid.
                     _dataGridView.Do(c =>
                                 {
                                     this.RefreshDataAndGrid();
                                 });
                     // Clearing the field is what lets the next call schedule another refresh.
                     _tmrRefreshDataGrid?.Dispose();
                     _tmrRefreshDataGrid = null;
                 },
                 null,
                 GridDelayedReloadWaitTime,
                 System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Filters ClashesTable with WhereClause, which must be set first because Where rejects a
        /// null predicate. It then orders by the static settings in BaseClashComparer:
        /// CalvarixNumber sorts with LongToSort and every other column with StringToSort, and any
        /// direction other than Ascending sorts descending.
        /// </summary>
        private List<DataRow> DetermineWorkingDataView()
        {
            var baseDataView = _dataSet.ClashesTable.AsEnumerable().Where(WhereClause);

            if (BaseClashComparer.SortDirection == ListSortDirection.Ascending)
            {
                if (BaseClashComparer.ColumnToSortBy == "CalvarixNumber")
                {
                    baseDataView = baseDataView.OrderBy(x => ClashDataGridComparer.LongToSort(x));
                }
                else
                {
                    baseDataView = baseDataView.OrderBy(x => ClashDataGridComparer.StringToSort(x));
                }
            }
            else
            {
                if (BaseClashComparer.ColumnToSortBy == "CalvarixNumber")
                {
                    baseDataView = baseDataView.OrderByDescending(x => ClashDataGridComparer.LongToSort(x));
                }
                else
                {
                    baseDataView = baseDataView.OrderByDescending(x => ClashDataGridComparer.StringToSort(x));
                }
            }

            return baseDataView.ToList();
        }

        /// <summary>
        /// Rebuilds the working list and the grid rows, returning at once if a rebuild is already
        /// running.
        /// </summary>
        private void RefreshDataAndGrid()
        {
            if (_isRefreshDataGridRunning)
            {
                return;
            }

            if (_workingDataView == null)
            {
                _workingDataView = new List<DataRow>();
            }

            int? columnIndex = null;
            _isRefreshDataGridRunning = true;

            // When the user is on the filter row, the column is remembered so focus can return to
            // the same filter cell after the rebuild.
            if (_dataGridView.CurrentCell != null && _dataGridView.CurrentCell.RowIndex == FilterRowOrdinalPosition)
            {
                columnIndex = _dataGridView.CurrentCell.ColumnIndex;
            }

            // During an edit outside the first visible column, the current cell moves to row 0 in
            // that column, which ends the edit before the rows are cleared.
            if (_dataGridView.IsCurrentCellInEditMode)
            {
                if (_dataGridView.CurrentCell.ColumnIndex !=
                    _dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible).Index)
                {
                    _dataGridView.CurrentCell = _dataGridView.Rows[0].Cells[
                        _dataGridView.Columns.GetFirstColumn(DataGridViewElementStates.Visible).Index];
                }
            }

            _workingDataView.Clear();
            _dataGridView.Rows.Clear();
            var workingView = DetermineWorkingDataView();

            // Rows with an empty ClashId are filter rows. All of them are removed and only the
            // first is put back at index 0. Example: sorted [A, F, B] becomes [F, A, B].
            var filterRow = workingView.Where(x => x["ClashId"].ToString().Equals(Guid.Empty.ToString())).ToArray();

            if (filterRow.Any())
            {
                for (int i = 0; i < filterRow.Count(); i++)
                {
                    workingView.Remove(filterRow[i]);
                }

                workingView.Insert(FilterRowOrdinalPosition, filterRow.First());
            }

            _workingDataView = new List<DataRow>(workingView);
            // Setting RowCount creates the grid rows; their values come from CellValueNeeded
            // reading the new list.
            _dataGridView.RowCount = _workingDataView.Count();

            _dataGridView.Invalidate();

            _dataGridView.ApplyGridFormatting();
            _dataGridView.ApplyFilterableGridFormatting();

            // Users without permission to edit clash issues get the disabled row formatting.
            if (!this._permissionService.CanEditClashIssues)
            {
                _dataGridView.ApplyDisabledRowFormating();
            }

            if (columnIndex != null)
            {
                _dataGridView.CurrentCell = _dataGridView.Rows[0].Cells[columnIndex.Value];
            }

            _isRefreshDataGridRunning = false;
        }

        /// <summary>
        /// Default WhereClause. The filter row always passes; any other row must pass
        /// _includeRowFunction and then every column filter. Each filter compares the cell as text,
        /// by case-insensitive substring, and an empty filter value lets any row through. Example:
        /// filter "ab" matches "xABy".
        /// </summary>
        private bool RowIsInTheSelectedTests(DataRow row)
        {
            if (row["ClashId"].ToString().Equals(Guid.Empty.ToString()))
            {
                return true;
            }

            var doShowInResults = _includeRowFunction.Invoke(row);

            if (!doShowInResults)
            {
                return false;
            }

            var doesRowPassFilter = true;

            foreach (var filter in _columnFilters)
            {
                var colValue = row[filter.ColumnMetadata.DataPropertyName];
                var colValueAsString = string.Empty;
                // List cells are flattened to one string by the filter helpers so that substring
                // matching works on them.
                if (colValue is List<ModelStack>)
                {
                    colValueAsString =
                        FilterColumnMetadata<IList<ModelStack>>.ConcatModelStackListItemStrings(
                            (List<ModelStack>)colValue);
                }
                else if (colValue is List<IssueSetDto>)
                {
                    colValueAsString =
                        FilterColumnMetadata<IList<IssueSetDto>>.ConcatIssueSetListItemStrings(
                            (List<IssueSetDto>)colValue);
                }
                else
                {
                    colValueAsString = colValue.ToString();
                }

                var filterValue = filter.ProcessFilterValue();

                if (string.IsNullOrEmpty(filterValue))
                {
                    doesRowPassFilter = true;
                }
                else
                {
                    doesRowPassFilter = colValueAsString.ToLowerInvariant().Contains(filterValue.ToLowerInvariant());
                }

                if (!doesRowPassFilter)
                {
                    doShowInResults = false;
                    break;
                }
            }

            return doShowInResults;
        }

        /// <summary>
        /// Rebuilds _columnFilters from the filter row and sends one analytics event for each
        /// filter that is new by header text or has a changed value. filtersToAdd is evaluated
        /// lazily against the old _columnFilters, so the events must be sent before the field is
        /// replaced. Errors are logged and swallowed, and the grid is not refreshed here.
        /// </summary>
        public void UpdateFilterBy()
        {
            try
            {
                var filterMetaData =
                    GetColumnsForFiltering()?.ToList();

                var filtersToAdd =
                    filterMetaData?.Where(f => _columnFilters.All(
                                                   t => (t.ColumnMetadata.HeaderText != f.ColumnMetadata.HeaderText)
                                                        || (t.ColumnMetadata.HeaderText == f.ColumnMetadata.HeaderText
                                                            && t.ProcessFilterValue() != f.ProcessFilterValue())));

                if (filtersToAdd != null)
                {
                    foreach (var filterToAdd in filtersToAdd)
                    {
                        _analytics.IssuesFromClashesClickedFilterIssueMessage(Common.HeapAnalytics.Events.Areas.ClashesList, filterToAdd.ColumnMetadata.HeaderText);
                    }
                }

                _columnFilters = filterMetaData;
            }
            catch (Exception ex)
            {
                _applicationLoggingService.LogError(ex, null);
            }
        }

        /// <summary>
        /// Makes a filter for each visible column except Selected and CalvarixAction, reading
        /// values from row 0. A column is dropped when its filter cell holds blank text or an empty
        /// ModelStack list, and kept when the cell is null. Only columns whose Tag is
        /// ColumnMetadata produce a filter, and the last step looks cells up by DataPropertyName.
        /// </summary>
        private IEnumerable<IFilterColumnMetadata> GetColumnsForFiltering()
        {
            return _dataGridView.Columns
                            .OfType<DataGridViewColumn>()
                            .Where(c => c.Visible)
                            .Where(c => c.DataPropertyName != "Selected")
                            .Where(c => c.DataPropertyName != "CalvarixAction")
                            .Where(c =>
                            {
                                var val = _dataGridView.Rows[0].Cells[c.Name].Value;
                                if (val == null)
                                {
                                    return true;
                                }

                                if (val is IList<ModelStack>)
                                {
                                    return ((IList<ModelStack>)val)?.Count > 0;
                                }

                                return !string.IsNullOrWhiteSpace(val.ToString());
                            })
                            .Select(c => c.Tag)
                            .OfType<ColumnMetadata>()
                            .Select(c => c.CreateFilterForColumn(_dataGridView.Rows[0].Cells[c.DataPropertyName].Value));
        }

        /// <summary>
        /// The sort settings are static on BaseClashComparer, so anything else reading them shares
        /// them. The grid is rebuilt at once rather than through the delayed refresh.
        /// </summary>
        public void UpdateSortBy(string columnToSortBy, ListSortDirection sortDirection)
        {
            BaseClashComparer.ColumnToSortBy = columnToSortBy;
            BaseClashComparer.SortDirection = sortDirection;
            this.RefreshDataAndGrid();
        }

        /// <summary>
        /// Detaches what the constructor attached and drops the working list; if RefreshDataAndGrid
        /// runs afterwards, it starts from a new empty list.
        /// </summary>
        public void Dispose()
        {
            _headerMenuService.ClearContextMenu();
            _dataGridView.CellValueNeeded -= CellValueNeeded;
            _dataGridView.EditingControlShowing -= EditingControlShowing;
            _dataGridView.MouseClick -= MouseClick;
            _workingDataView = null;
            _dataGridView.DataSource = null;
        }

        #region Unused code

        public void UpdateFilterBy(IList<IFilterColumnMetadata> columnFilters)
        {
        }

        public void CreateUnfilteredDataView()
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Sets the tests to show and builds the first view synchronously. WhereClause and
        /// _includeRowFunction get defaults only when null, so a caller's WhereClause is kept. A
        /// later call reuses the existing lambdas, which read _selectedTestIds when they run and so
        /// see the new ids.
        /// </summary>
        public void CreateInitialDataView(ISet<string> selectedTestIds)
        {
            // Adds the guid of the filter row to the list
            _selectedTestIds = selectedTestIds.Union(new[] { ClashGridConstants.FilterRowId.ToString() }).ToList();

            if (WhereClause == null)
            {
                WhereClause = (x) =>

                {
                    return RowIsInTheSelectedTests(x);
                };
            }

            if (_includeRowFunction == null)
            {
                // Contains<object> uses object equality, so a row matches only when its TestId
                // value equals one of these strings; Union has already removed duplicate ids.
                _includeRowFunction = row => _selectedTestIds.Contains<object>(row["TestId"]);
            }

            RefreshDataAndGrid();
        }

        /// <summary>
        /// For the CalvarixStatus editor on a data row that is a saved issue, offers only the
        /// allowed statuses plus the row's original status. These are sorted by
        /// IssueStatusDisplayOrderComparer and returned as GenericEnumDto items, with a title-cased
        /// description and the enum name as code. Every other case returns the incoming data source
        /// unchanged.
        /// </summary>
        public object RefineEditControlDataSource(object currentDataSource, object currentSelectedValue, ColumnMetadata columnMetadata)
        {
            if (columnMetadata.DataPropertyName == "CalvarixStatus" &&
                _dataGridView.CurrentRow.Index > 0
                && IsRowAnExistingSavedIssueInCalvarix())
            {
                var allowedIssueStatuses =
                    ((List<IssueStatus>)_workingDataView[_dataGridView.CurrentRow.Index]["AllowedCalvarixIssueStatuses"]);
                var currentIssueStatus = (string)_workingDataView[_dataGridView.CurrentRow.Index]["CalvarixStatusOriginal"];

                var issueStatus = (IssueStatus)Enum.Parse(typeof(IssueStatus), currentIssueStatus);

                // Check the possible new values to account for all users (includes an existing value in the list)
                var newPossibleIssueStatus = new List<IssueStatus>(allowedIssueStatuses) { issueStatus };
                // The list is a copy, so adding to and sorting it leave the row's stored allowed
                // list unchanged.
                newPossibleIssueStatus.Sort(new IssueStatusDisplayOrderComparer());
                return newPossibleIssueStatus.Select(entry => new GenericEnumDto
                {
                    DisplayName = entry.GetDescription().ToString().ToTitleCase(),
                    Code = entry.ToString(),
                }).ToList();
            }

            return currentDataSource;
        }

        /// <summary>
        /// A row counts as saved when its CalvarixNumber is text that parses as an int. Example:
        /// "123" passes, while DBNull, empty text or text containing letters does not.
        /// </summary>
        private bool IsRowAnExistingSavedIssueInCalvarix()
        {
            var calvarixNumberAsObject = _workingDataView[_dataGridView.CurrentRow.Index]["CalvarixNumber"];

            if (calvarixNumberAsObject == null || calvarixNumberAsObject is DBNull)
            {
                return false;
            }

            var calvarixNumberAsString = (string)calvarixNumberAsObject;
            return int.TryParse(calvarixNumberAsString, out _);
        }

        /// <summary>
        /// When the current cell holds a user who is not assignable, the combo box is left with no
        /// selection rather than showing that user.
        /// </summary>
        public void OverrideDefaultSelectedIndex(Control calvarixControl)
        {
            if (calvarixControl is CalvarixComboBox calvarixComboBox)
            {
                if (_dataGridView?.CurrentCell?.Value is UserNameDto currentCellsUserNameDtoValue && !currentCellsUserNameDtoValue.isAssignable)
                {
                    calvarixComboBox.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Compares the text of the ClashId cell with the text of ClashGridConstants.FilterRowId.
        /// </summary>
        private static bool IsFilterRow(DataGridViewRow row)
        {
            return row.Cells["ClashId"].Value.ToString() == ClashGridConstants.FilterRowId.ToString();
        }
    }
}
