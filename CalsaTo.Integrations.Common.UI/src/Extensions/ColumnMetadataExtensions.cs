/*
 * Turns column descriptions into WinForms grid columns. A static table maps each ColumnType to a
 * small factory that builds the specific column class with its type-specific defaults.
 * ToDataGridViewColumn then applies the settings every column shares, so metadata values replace
 * those defaults where both set the same property. ToDataGridViewColumns maps a whole sequence the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;

namespace CalsaTo.Integrations.Common.UI.Extensions
{
    public static class ColumnMetadataExtensions
    {
        /// <summary>
        /// One table is shared by every call. A ColumnType with no entry makes the indexer in
        /// ToDataGridViewColumn throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<ColumnType, Func<ColumnMetadata, DataGridViewColumn>> CreateColumnDictionary = new Dictionary<ColumnType, Func<ColumnMetadata, DataGridViewColumn>>
        {
            [ColumnType.Hidden] = CreateHiddenColumn,
            [ColumnType.Text] = CreateTextColumn,
            [ColumnType.Icon] = CreateIconColumn,
            [ColumnType.SingleList] = CreateSingleListColumn,
            [ColumnType.MultiSelectModelStackList] = CreateMultiSelectListColumn,
            [ColumnType.MultiSelectIssueSetList] = CreateMultiSelectIssueSetListColumn,
            [ColumnType.Date] = CreateDateColumn,
            [ColumnType.Checkbox] = CreateCheckboxColumn,
        };

        public static DataGridViewColumn ToDataGridViewColumn(this ColumnMetadata metadata)
        {
            var column = CreateColumnDictionary[metadata.ColumnType](metadata);
            // This runs after the factory, so its settings replace the factory's. A Hidden column
            // ends up with Visible taken from metadata.IsVisible, and the ReadOnly value from the
            // Text factory is set again here.
            SetCommonProperties(column, metadata);

            return column;
        }

        private static DataGridViewColumn CreateHiddenColumn(ColumnMetadata metadata) => new DataGridViewTextBoxColumn { Visible = false };

        private static DataGridViewColumn CreateTextColumn(ColumnMetadata metadata) => new CalvarixTextBoxColumn { ReadOnly = metadata.IsReadOnly };

        /// <summary>
        /// The false argument makes the checkbox two-state rather than three-state.
        /// </summary>
        private static DataGridViewColumn CreateCheckboxColumn(ColumnMetadata metadata) => new DataGridViewCheckBoxColumn(false)
        {
            MinimumWidth = 10,
            AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells,
            Width = 10
        };

        private static DataGridViewColumn CreateIconColumn(ColumnMetadata metadata) => new DataGridViewImageColumn();

        private static DataGridViewColumn CreateDateColumn(ColumnMetadata metadata) => new CalvarixDateColumn();

        private static DataGridViewColumn CreateSingleListColumn(ColumnMetadata metadata) => new CalvarixComboBoxColumn
        {
            AutoComplete = true,
            DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing,
        };

        private static DataGridViewColumn CreateMultiSelectIssueSetListColumn(ColumnMetadata metadata) => new IssueSetsCheckedListBoxColumn();

        private static DataGridViewColumn CreateMultiSelectListColumn(ColumnMetadata metadata) => new ModelStackCheckedListBoxColumn();

        private static DataGridViewColumn SetCommonProperties(this DataGridViewColumn column, ColumnMetadata metadata)
        {
            column.Visible = metadata.IsVisible;
            column.HeaderText = metadata.HeaderText;
            column.DataPropertyName = metadata.DataPropertyName;
            // Tag keeps the metadata on the column, so grid code can read it back from any column.
            column.Tag = metadata;
            // Any template the concrete column supplied is kept, and a text cell is used only when
            // there is none, because a grid rejects a column without a template.
            column.CellTemplate = column.CellTemplate ?? new DataGridViewTextBoxCell();
            column.Name = metadata.DataPropertyName;
            // Clicking the header does not sort the rows; they are only reordered when code calls
            // the grid's sort.
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            column.ReadOnly = metadata.IsReadOnly;
            column.ValueType = metadata.ValueType;
            // Zero or negative keeps the factory's width, for example the checkbox's 10.
            if (metadata.MinimumWidth > 0)
            {
                column.MinimumWidth = metadata.MinimumWidth;
            }

            return column;
        }
        
        /// <summary>
        /// Select is deferred, so each enumeration builds new column objects, which matters because
        /// a column can belong to only one grid.
        /// </summary>
        public static IEnumerable<DataGridViewColumn> ToDataGridViewColumns(this IEnumerable<ColumnMetadata> metadatas) => metadatas.Select(ToDataGridViewColumn);
    }
}
