/*
 * Describes one column filter by its column metadata, comparison operator and processed filter
 * value.
 */
namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    public interface IFilterColumnMetadata
    {
        ColumnMetadata ColumnMetadata { get; }

        string GetComparisionOperator();

        string ProcessFilterValue();
    }
}
