using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.DataGridViewControls
{
    /// <summary>
    /// Button column whose cells can each be disabled.
    /// </summary>
    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            CellTemplate = new DataGridViewDisableButtonCell();
        }
    }
}
