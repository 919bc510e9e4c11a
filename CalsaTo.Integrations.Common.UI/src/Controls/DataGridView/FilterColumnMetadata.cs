using System;
using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    /// <summary>
    /// A filter typed into the filter row of one column. List values filter by the text of their
    /// items, so rows match when their own items' text contains it.
    /// </summary>
    public class FilterColumnMetadata<T> : IFilterColumnMetadata
    {
        private const string ItemSeparator = ", ";

        public FilterColumnMetadata(ColumnMetadata columnMetadata, T filterValue)
        {
            ColumnMetadata = columnMetadata;
            FilterValue = filterValue;
        }

        public ColumnMetadata ColumnMetadata { get; }

        public T FilterValue { get; }

        /// <summary>
        /// Dates and checkboxes match exactly; every other column matches on contained text.
        /// </summary>
        public string GetComparisionOperator()
        {
            return ColumnMetadata.ColumnType == ColumnType.Date || ColumnMetadata.ColumnType == ColumnType.Checkbox ? "=" : "LIKE";
        }

        public string ProcessFilterValue()
        {
            switch (FilterValue)
            {
                case null:
                case DBNull _:
                    return string.Empty;
                case IEnumerable<ModelStack> modelStacks:
                    return ConcatModelStackListItemStrings(modelStacks.ToList());
                case IEnumerable<IssueSetDto> issueSets:
                    return ConcatIssueSetListItemStrings(issueSets.ToList());
                case DateTime date:
                    return date.ToShortDateString();
                default:
                    return FilterValue.ToString().Trim();
            }
        }

        public static string ConcatModelStackListItemStrings(List<ModelStack> modelStacks)
        {
            return string.Join(ItemSeparator, modelStacks.Select(modelStack => modelStack.DisplayName));
        }

        public static string ConcatIssueSetListItemStrings(List<IssueSetDto> issueSets)
        {
            return string.Join(ItemSeparator, issueSets.Select(issueSet => issueSet.DisplayName));
        }
    }
}
