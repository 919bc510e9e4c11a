/*
 * Builds a filtered, sorted DataView over a tests-and-clashes dataset for a grid.
 * CreateUnfilteredDataView shows the tests table with every row admitted. CreateInitialDataView
 * shows the clashes table limited to the chosen test IDs plus ClashGridConstants.FilterRowId. Both
 * go through CreateDataView, which disposes the old view, sets default where and order clauses if
 * none are set, and rebuilds the view. Rows pass if the current include function and every
 * case-insensitive column filter admit them, and sorting follows static column and direction
 * settings on BaseClashComparer. The remaining interface members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers;

namespace CalsaTo.Integrations.Navisworks.UI.Controls
{
    public class BoundModeDataGridViewService : IDataGridViewService, IDisposable
    {
        private readonly TestsAndClashesDataSet _dataSet;
        private const bool DontShowRowInResults = false;
        private const bool ShowRowInResults = true;

        /// <summary>
        /// Set by whichever Create method ran last; the default WhereClause consults it for every
        /// row, so it decides the base row set.
        /// </summary>
        private Func<DataRow, bool> _includeRowFunction;

        private IList<string> _selectedTestIds;

        private IList<IFilterColumnMetadata> _columnFilters;

        public DataView CurrentDataView { get; set; }

        public AlphaNumericComparer OrderByClause;

        public Func<DataRow, bool> WhereClause;

        public BoundModeDataGridViewService(TestsAndClashesDataSet dataSet)
        {
            _dataSet = dataSet;
            _columnFilters = new List<IFilterColumnMetadata>();
        }

        public void CreateUnfilteredDataView()
        {
            _includeRowFunction = row => ShowRowInResults;
            _selectedTestIds = new List<string>();
            CreateDataView(_dataSet.TestsTable);
        }

        public void CreateInitialDataView(ISet<string> selectedTestIds)
        {
            // The lambda reads the _selectedTestIds field when a row is tested, not when it is
            // created, so the field can be assigned on the next line. The boxed TestId cell is
            // compared with each string by object equality.
            _includeRowFunction = row => _selectedTestIds.Cast<object>().Contains(row["TestId"]);
            _selectedTestIds = selectedTestIds.Union(new[] { ClashGridConstants.FilterRowId.ToString() }).ToList();
            CreateDataView(_dataSet.ClashesTable);
        }

        private void CreateDataView(DataTable tableToUse)
        {
            CurrentDataView?.Dispose();
            CurrentDataView = new DataView(tableToUse) { AllowDelete = false, AllowEdit = true, AllowNew = false };

            // Both clauses are set only when null, so values a caller assigns beforehand are kept,
            // and the defaults persist across later rebuilds.
            if (OrderByClause == null)
            {
                OrderByClause = new AlphaNumericComparer();
            }

            if (WhereClause == null)
            {
                WhereClause = x => RowIsInTheSelectedTests(x);
            }

            UpdateCurrentDataView();
        }

        private void UpdateCurrentDataView()
        {
            // Reads rows from the table behind the current view, so CreateDataView must have run
            // first, then replaces CurrentDataView with a new view of the filtered, ordered rows.
            CurrentDataView = CurrentDataView.Table.AsEnumerable().Where(WhereClause).OrderBy(q => q, OrderByClause).AsDataView();
        }

        public bool RowIsInTheSelectedTests(DataRow row)
        {
            var includeRow = _includeRowFunction(row);
            if (!includeRow)
            {
                return false;
            }

            var passesAllSelectedColumnFilterCriteria = true;
            foreach (var columnFilter in _columnFilters)
            {
                var cellValue = row[columnFilter.ColumnMetadata.DataPropertyName].ToString();
                var filterValue = columnFilter.ProcessFilterValue();

                // An empty processed filter value admits the row; otherwise the match is a
                // case-insensitive substring test, e.g. cell "Clash12" passes filter "ASH1".
                if (string.IsNullOrEmpty(filterValue))
                {
                    passesAllSelectedColumnFilterCriteria = true;
                }
                else
                {
                    passesAllSelectedColumnFilterCriteria = cellValue.ToLowerInvariant().Contains(filterValue.ToLowerInvariant());
                }

                // The first failing filter excludes the row and ends the loop.
                if (!passesAllSelectedColumnFilterCriteria)
                {
                    includeRow = DontShowRowInResults;
                    break;
                }
            }

            return includeRow;
        }

        public void UpdateFilterBy(IList<IFilterColumnMetadata> columnFilters)
        {
            // Only stores the filters; the view is not rebuilt until UpdateSortBy or a Create
            // method runs.
            _columnFilters = columnFilters;
        }

        public void UpdateSortBy(string columnToSortBy, ListSortDirection sortDirection)
        {
            // These are static, so the sort column and direction are shared by every use of
            // BaseClashComparer.
            BaseClashComparer.ColumnToSortBy = columnToSortBy;
            BaseClashComparer.SortDirection = sortDirection;
            UpdateCurrentDataView();
        }

        public void Dispose()
        {
            //No action required - no resources to dispose of here.
        }

        #region Unused Operations

        public void UpdateFilterBy()
        {
            throw new NotSupportedException();
        }

        public void UpdateDataStoreForSelectedCells(int initiatingRowIndex, string columnName, object newValue)
        {
            throw new NotSupportedException();
        }

        public void ForceEndEdit(bool clearCurrentCell = true)
        {
            throw new NotSupportedException();
        }

        public void DelayedRefreshDataAndGrid()
        {
            throw new NotSupportedException();
        }

        public object RefineEditControlDataSource(object currentDataSource, object currentSelectedValue, ColumnMetadata columnMetadata)
        {
            throw new NotSupportedException();
        }

        public void OverrideDefaultSelectedIndex(Control calvarixControl)
        {
            throw new NotSupportedException();
        }

        #endregion Unused Operations
    }
}
