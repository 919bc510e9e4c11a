/*
 * Grid column whose cell template is a DataGridViewMultiSelectCell, holding list-binding settings
 * as plain properties.
 */
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
  public class DataGridViewMultiSelectColumn : DataGridViewColumn
  {
    public DataGridViewMultiSelectColumn() : base(new DataGridViewMultiSelectCell())
    {
    }
    public object DataSource { get; set; }
    public string DisplayMember { get; set; }
    public string ValueMember { get; set; }
  }
}
