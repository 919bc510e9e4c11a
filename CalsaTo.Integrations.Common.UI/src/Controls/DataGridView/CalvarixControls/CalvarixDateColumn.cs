namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Column whose cells are built from CalvarixDateCell.
    /// </summary>
    public class CalvarixDateColumn : System.Windows.Forms.DataGridViewColumn
    {
        public CalvarixDateColumn() : base(new CalvarixDateCell())
        {
        }
    }
}
