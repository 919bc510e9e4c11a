using System;
namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Cell whose editor is CalvarixComboBox; the grid builds that control when the cell enters edit
    /// mode.
    /// </summary>
    public class CalvarixComboBoxCell : System.Windows.Forms.DataGridViewComboBoxCell
    {
        public override Type EditType
        {
            get
            {
                return typeof(CalvarixComboBox);
            }
        }

        /// <summary>
        /// Casting through object means a column of any other type fails only when this property is
        /// read.
        /// </summary>
        private ModelStackCheckedListBoxColumn CurrentColumn
        {
            get { return (ModelStackCheckedListBoxColumn)(object)OwningColumn; }
        }
    }
}
