using System.Data;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers
{
    public class ClashDataGridComparer : BaseClashComparer
    {
        /// <summary>
        /// Non-numeric or non-string values map to long.MaxValue so they sort after every parsed
        /// number.
        /// </summary>
        public static long LongToSort(DataRow row)
        {
            var v = row[ColumnToSortBy];
            if (v is string && long.TryParse(v as string, out var number))
                return number;
            return long.MaxValue;
        }
    }
}
