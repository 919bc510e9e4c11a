/*
 * Holds the sort column and sort direction in static fields that all comparers share until
 * ResetSortBySortDirection restores the defaults.
 */
using System.ComponentModel;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers
{
    public class BaseClashComparer
    {
        public static string ColumnToSortBy = "TestName";
        public static ListSortDirection SortDirection = ListSortDirection.Ascending;

        public static void ResetSortBySortDirection()
        {
            ColumnToSortBy = "TestName";
            SortDirection = ListSortDirection.Ascending;
        }
    }
}
