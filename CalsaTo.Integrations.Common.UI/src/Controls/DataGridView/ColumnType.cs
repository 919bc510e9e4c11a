/*
 * Lists grid column kinds with explicit values 0 to 8, so each integer survives reordering.
 */
namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    public enum ColumnType
    {
        Hidden = 0,
        Text = 1,
        Date = 2,
        SingleList = 3,
        MultiSelectModelStackList = 4,
        MultiSelectIssueSetList = 5,
        Icon = 6,
        Checkbox = 7,
        Button = 8
    }
}
