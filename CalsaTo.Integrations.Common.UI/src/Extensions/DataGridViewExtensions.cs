using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Common.UI.Extensions
{
    /// <summary>
    /// Look of the clash grids: a two-band header (group titles above, column titles below,
    /// with the sort glyph), a frozen filter row at index 0 and greyed rows for read-only users.
    /// </summary>
    public static class DataGridViewExtensions
    {
        /// <summary>
        /// Height of the upper header band that holds the group titles; a click there drags the
        /// column instead of sorting.
        /// </summary>
        private const int GroupingHeaderHeight = 25;

        private static readonly Color FilterRowColor = Color.FromArgb(255, 255, 225);
        private static readonly Color FrozenColor = Color.FromArgb(245, 245, 245);

        public static Font GroupingHeaderFont { get; } = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);

        public static StringFormat GroupingHeaderFormat { get; } = new StringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter
        };

        public static void InitializeHeader(this DataGridView dataGridView)
        {
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridView.ColumnHeadersHeight = GroupingHeaderHeight * 2;
            dataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomLeft;
        }

        public static void ApplyGridFormatting(this DataGridView dataGridView)
        {
            dataGridView.EnableHeadersVisualStyles = false;
            dataGridView.BackgroundColor = Color.White;
            dataGridView.RowHeadersVisible = false;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToResizeRows = false;
            dataGridView.ColumnHeadersDefaultCellStyle.BackColor = Color.White;
        }

        /// <summary>
        /// Row 0 is the filter row: it stays on top while scrolling and is tinted.
        /// </summary>
        public static void ApplyFilterableGridFormatting(this DataGridView dataGridView)
        {
            if (dataGridView.Rows.Count == 0)
            {
                return;
            }

            dataGridView.Rows[0].Frozen = true;
            dataGridView.Rows[0].DefaultCellStyle.BackColor = FilterRowColor;
        }

        public static void ApplyFrozenFormat(this DataGridView dataGridView)
        {
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Frozen)
                {
                    column.DefaultCellStyle.BackColor = FrozenColor;
                }
            }
        }

        /// <summary>
        /// Every row below the filter row is shown greyed and read-only.
        /// </summary>
        public static void ApplyDisabledRowFormating(this DataGridView dataGridView)
        {
            for (var i = 1; i < dataGridView.Rows.Count; i++)
            {
                dataGridView.Rows[i].ReadOnly = true;
                dataGridView.Rows[i].DefaultCellStyle.ForeColor = SystemColors.GrayText;
            }
        }

        public static void RepaintHeader(this DataGridView dataGridView)
        {
            dataGridView.Invalidate(new Rectangle(0, 0, dataGridView.Width, dataGridView.ColumnHeadersHeight));
        }

        /// <summary>
        /// Draws a small triangle at the right of the sorted column's title, pointing up for
        /// ascending order.
        /// </summary>
        public static void DrawSortGlyph(this DataGridView dataGridView, PaintEventArgs e, string columnName, ListSortDirection sortDirection, IApplicationLoggingService logger)
        {
            try
            {
                if (string.IsNullOrEmpty(columnName) || !dataGridView.Columns.Contains(columnName) || !dataGridView.Columns[columnName].Visible)
                {
                    return;
                }

                var header = dataGridView.GetCellDisplayRectangle(dataGridView.Columns[columnName].Index, -1, false);
                if (header.Width < 12)
                {
                    return;
                }

                var x = header.Right - 10;
                var y = header.Top + GroupingHeaderHeight + (header.Height - GroupingHeaderHeight) / 2;
                var glyph = sortDirection == ListSortDirection.Ascending
                    ? new[] { new Point(x - 4, y + 2), new Point(x + 4, y + 2), new Point(x, y - 2) }
                    : new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) };
                e.Graphics.FillPolygon(Brushes.DimGray, glyph);
            }
            catch (Exception exception)
            {
                logger?.LogError(exception);
            }
        }

        /// <summary>
        /// y is in the grid's coordinates: the column header takes the top ColumnHeadersHeight
        /// pixels, both bands together; below it are the rows.
        /// </summary>
        public static bool IsHeaderMouseClick(this DataGridView dataGridView, int y)
        {
            return y < dataGridView.ColumnHeadersHeight;
        }

        public static string ValueAsString(this DataGridViewCell cell)
        {
            return cell.Value == null || cell.Value is DBNull ? string.Empty : cell.Value.ToString();
        }

        public static bool ValueAsBool(this DataGridViewCell cell)
        {
            return cell.Value is bool value && value;
        }
    }
}
