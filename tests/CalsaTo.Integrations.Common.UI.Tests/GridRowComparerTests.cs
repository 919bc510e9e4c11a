/*
 * Sorts single-column DataRows with the grid comparers and checks natural ordering of names in
 * both directions, and numbers placed before text. The sort direction lives in static state on
 * BaseClashComparer, so it is reset before each sort.
 */
using System.ComponentModel;
using System.Data;
using System.Linq;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers;
using Xunit;

namespace CalsaTo.Integrations.Common.UI.Tests
{
    public class GridRowComparerTests
    {
        /// <summary>
        /// Every value becomes a row of one table whose column has the name the comparers read;
        /// Rows.Add returns the new DataRow.
        /// </summary>
        private static DataRow[] Rows(params string[] values)
        {
            var table = new DataTable();
            table.Columns.Add(BaseClashComparer.ColumnToSortBy);
            return values.Select(v => table.Rows.Add(v)).ToArray();
        }

        private static string[] Sorted(ListSortDirection direction, params string[] values)
        {
            // The direction is static and shared between tests, so it is reset before being set.
            BaseClashComparer.ResetSortBySortDirection();
            BaseClashComparer.SortDirection = direction;
            return Rows(values).OrderBy(r => r, new AlphaNumericComparer()).Select(r => (string)r[0]).ToArray();
        }

        [Fact]
        public void TestNamesSortNaturally()
        {
            // Digit runs compare by value, so "A2" precedes "A10". "Clash12345678901" has a run
            // larger than a 32-bit int and still sorts after "Clash9".
            Assert.Equal(new[] { "A", "A2", "A10", "AB", "B1", "Clash9", "Clash12345678901" },
                Sorted(ListSortDirection.Ascending, "A10", "Clash12345678901", "B1", "A2", "Clash9", "AB", "A"));
        }

        [Fact]
        public void DescendingIsTheReverseOrderAlsoForShorterNames()
        {
            // Descending is the exact reverse: the shortest name, "A", comes last.
            Assert.Equal(new[] { "B1", "AB", "A10", "A2", "A" },
                Sorted(ListSortDirection.Descending, "A", "A2", "A10", "AB", "B1"));
        }

        [Fact]
        public void NumbersSortByValueBeforeOtherValues()
        {
            BaseClashComparer.ResetSortBySortDirection();
            // LongToSort is used as a key: "3" comes before "12" by value, then text, then the
            // empty value.
            var sorted = Rows("12", "text", "3", "").OrderBy(ClashDataGridComparer.LongToSort).Select(r => (string)r[0]);
            Assert.Equal(new[] { "3", "12", "text", "" }, sorted);
        }
    }
}
