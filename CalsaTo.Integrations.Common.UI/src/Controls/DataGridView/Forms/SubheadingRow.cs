/*
 * Pairs subheading text with the data property name it appears above.
 */
namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.Forms
{
    public struct SubheadingRow
    {
        public string DataPropertyNameHeaderAppearsAbove;
        public string HeaderText;
    }
}
