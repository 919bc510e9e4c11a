/*
 * Declares the operations a grid service offers: building and replacing the current DataView,
 * sorting and filtering it, writing an edited value across the selected cells, ending edits and
 * refreshing, and shaping edit control data sources.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
public interface IDataGridViewService
    {
        DataView CurrentDataView { get; set; }

        void UpdateSortBy(string columnToSortBy, ListSortDirection sortDirection);
        void UpdateFilterBy();
        /// <summary>
        /// Takes a list of column filters, each supplying a comparison operator and a processed
        /// value.
        /// </summary>
        void UpdateFilterBy(IList<IFilterColumnMetadata> columnFilters);
        void CreateUnfilteredDataView();
        void CreateInitialDataView(ISet<string> selectedTestIds);
        void Dispose();

        void UpdateDataStoreForSelectedCells(int initiatingRowIndex, string columnName, object newValue);

        void ForceEndEdit(bool clearCurrentCell = true);
        void DelayedRefreshDataAndGrid();

        object RefineEditControlDataSource(object currentDataSource, object currentSelectedValue, ColumnMetadata columnMetadata);
        void OverrideDefaultSelectedIndex(Control calvarixControl);
    }
}
