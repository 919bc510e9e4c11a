/*
 * Grid column whose template cell is ModelStackCheckedListBoxCell. DataSource, DisplayMember and
 * ValueMember drive the editor's binding, and ModelStacks feeds the converter used when the cell
 * parses edited values.
 */
using System.Collections.Generic;
using CalsaTo.Integrations.Common.Models;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;

public class ModelStackCheckedListBoxColumn : System.Windows.Forms.DataGridViewColumn
{
    public ModelStackCheckedListBoxColumn()
        : base(new ModelStackCheckedListBoxCell())
    { }

    public object DataSource { get; set; }

    public string DisplayMember { get; set; }

    public string ValueMember { get; set; }
    
    public IList<ModelStack> ModelStacks { get; set; }
}
