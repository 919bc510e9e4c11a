/*
 * Orders DataRows by the value in the static ColumnToSortBy column using a natural order. Each
 * string is split into runs of digits and runs of non-digits, and runs are compared pair by pair
 * until one differs. Digit runs are compared as Int64 numbers, and other runs as strings.
 * SortDirection and ColumnToSortBy are static and read on every call, so changing them affects
 * every comparer at once. DateTime values are formatted first so that their numeric runs sort in
 * time order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers
{
    public class AlphaNumericComparer : BaseClashComparer, IComparer<DataRow>
    {
        /// <summary>
        /// Alphanumeric stands for any run of non-digit characters.
        /// </summary>
        private enum ChunkType
        {
            Alphanumeric,
            Numeric
        }

        /// <summary>
        /// The fields are fixed-width and zero-padded, with the largest unit first. Runs are
        /// compared year, month, day, hour, minute and second in turn, and the space runs between
        /// them are always equal.
        /// </summary>
        private const string DateTimeFormat = "yyyy MM dd HH mm ss";

        /// <summary>
        /// Returns true when ch is of the same class (digit or non-digit) as otherCh, the first
        /// character of the run. For example, InChunk('7', '3') is true and InChunk('a', '3') is
        /// false.
        /// </summary>
        private bool InChunk(char ch, char otherCh)
        {
            var type = ChunkType.Alphanumeric;

            if (char.IsDigit(otherCh))
            {
                type = ChunkType.Numeric;
            }

            if (type == ChunkType.Alphanumeric && char.IsDigit(ch)
                || type == ChunkType.Numeric && !char.IsDigit(ch))
            {
                return false;
            }

            return true;
        }

        public int Compare(DataRow x, DataRow y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            // A null row sorts after every non-null row in either direction.
            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            var s1 = ConvertToString(x);
            var s2 = ConvertToString(y);

            var len1 = s1.Length;
            var len2 = s2.Length;
            var marker1 = 0;
            var num1 = 0L;
            var marker2 = 0;
            var num2 = 0L;

            while (marker1 < len1 || marker2 < len2)
            {
                // The first string ran out while the other still has characters, so the shorter
                // prefix sorts first, or last when descending.
                if (marker1 >= len1)
                {
                    return SortDirection == ListSortDirection.Ascending ? -1 : 1;
                }

                if (marker2 >= len2)
                {
                    return SortDirection == ListSortDirection.Ascending ? 1 : -1;
                }

                var ch1 = s1[marker1];
                var ch2 = s2[marker2];

                var space1 = new StringBuilder();
                var space2 = new StringBuilder();

                // This takes the longest run starting at marker1: "ab12c" splits into "ab", "12"
                // and "c". Afterwards marker1 points at the start of the next run.
                do
                {
                    space1.Append(ch1);
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                }
                while (marker1 < len1 && (space1.Length == 0 || InChunk(ch1, space1[0])));

                do
                {
                    space2.Append(ch2);
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                }
                while (marker2 < len2 && (space2.Length == 0 || InChunk(ch2, space2[0])));

                var result = 0;
                // Both runs are digits, so they compare by value: "9" against "10" gives -1, not
                // the ordinal result. Runs longer than Int64 allows make Convert.ToInt64 throw.
                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    // Descending swaps the operands instead of negating the result. For "10"
                    // against "9", num1 becomes 9 and num2 becomes 10, giving -1, so "10" sorts
                    // first.
                    if (SortDirection == ListSortDirection.Ascending)
                    {
                        num1 = System.Convert.ToInt64(space1.ToString());
                        num2 = System.Convert.ToInt64(space2.ToString());
                    }
                    else
                    {
                        num2 = System.Convert.ToInt64(space1.ToString());
                        num1 = System.Convert.ToInt64(space2.ToString());
                    }

                    if (num1 < num2)
                    {
                        result = -1;
                    }

                    if (num1 > num2)
                    {
                        result = 1;
                    }
                }
                else
                {
                    // This branch is reached whenever either run starts with a non-digit,
                    // including a digit run against a letter run. string.CompareTo compares using
                    // the current culture.
                    if (SortDirection == ListSortDirection.Ascending)
                        result = space1.ToString().CompareTo(space2.ToString());
                    else
                        result = space2.ToString().CompareTo(space1.ToString());
                }

                // The first pair of runs that differ decides the order.
                if (result != 0)
                {
                    return result;
                }
            }

            // Strings whose runs are all equal compare as equal. "A01" and "A1" give 0, because 01
            // and 1 have the same numeric value.
            return 0;
        }

        private static string ConvertToString(DataRow obj)
        {
            // The column name is read from the shared static field each time a row is converted.
            var result = obj[ColumnToSortBy];
            if (result is System.DateTime)
            {
                var dtValue = (System.DateTime)result;
                return dtValue.ToString(DateTimeFormat);
            }

            return result.ToString();
        }
    }
}
