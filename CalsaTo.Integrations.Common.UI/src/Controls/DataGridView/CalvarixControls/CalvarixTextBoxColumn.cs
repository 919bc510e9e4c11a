namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Column whose cells are built from CalvarixTextBoxCell.
    /// </summary>
    public class CalvarixTextBoxColumn : System.Windows.Forms.DataGridViewColumn
    {
        public CalvarixTextBoxColumn() : base(new CalvarixTextBoxCell())
        {
        }
    }
}
