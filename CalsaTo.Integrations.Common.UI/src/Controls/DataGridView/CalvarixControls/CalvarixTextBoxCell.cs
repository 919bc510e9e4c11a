/*
 * When a cell of this type starts editing, the grid uses EditType to create or reuse a
 * CalvarixTextBox.
 */
using System;
namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Cell whose editor is CalvarixTextBox.
    /// </summary>
    public class CalvarixTextBoxCell : System.Windows.Forms.DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get
            {
                return typeof(CalvarixTextBox);
            }
        }
    }
}
