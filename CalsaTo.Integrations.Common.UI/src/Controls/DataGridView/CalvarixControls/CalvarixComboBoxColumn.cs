namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Makes every new cell in the column an CalvarixComboBoxCell.
    /// </summary>
    public class CalvarixComboBoxColumn : System.Windows.Forms.DataGridViewComboBoxColumn
    {
        public CalvarixComboBoxColumn()
        {
            this.CellTemplate = new CalvarixComboBoxCell();
        }
    }
}
