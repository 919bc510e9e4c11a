/*
 * Grid column whose template cell is IssueSetCheckedListBoxCell. DataSource, DisplayMember and
 * ValueMember feed the editor's binding, and IssueSets feeds the converter used when parsing
 * edits.
 */
using System.Collections.Generic;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;

public class IssueSetsCheckedListBoxColumn : System.Windows.Forms.DataGridViewColumn
{
    public IssueSetsCheckedListBoxColumn()
        : base(new IssueSetCheckedListBoxCell())
    { }

    public object DataSource { get; set; }

    public string DisplayMember { get; set; }

    public string ValueMember { get; set; }
    
    public IList<IssueSetDto> IssueSets { get; set; }
}
