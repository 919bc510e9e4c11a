using System;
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

        /// <summary>
        /// The value as text; an empty cell sorts as an empty string.
        /// </summary>
        public static string StringToSort(DataRow row)
        {
            var v = row[ColumnToSortBy];
            return v is DBNull || v == null ? string.Empty : v.ToString();
        }
    }
}
