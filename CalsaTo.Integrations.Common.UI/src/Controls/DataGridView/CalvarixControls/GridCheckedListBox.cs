using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Checked list that edits a grid cell holding a List&lt;T&gt;. Its formatted value is the checked
    /// items' values joined by commas, which the cell's type converter maps back to the list.
    /// </summary>
    public class GridCheckedListBox<T> : CheckedListBox, IDataGridViewEditingControl
    {
        public GridCheckedListBox()
        {
            CheckOnClick = true;
        }

        public System.Windows.Forms.DataGridView EditingControlDataGridView { get; set; }

        /// <summary>
        /// The grid hands over the cell's display text ("N items selected"), which names no items;
        /// the ticks come from the cell's list when the items are bound instead.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get => GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting);
            set { }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor => Cursors.Default;

        public bool RepositionEditingControlOnValueChange => false;

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = dataGridViewCellStyle.ForeColor;
            BackColor = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Space:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return string.Join(",", CheckedItems.Cast<object>().Select(item => GetItemValue(item)));
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            CheckCellValues();
        }

        protected override void OnDataSourceChanged(System.EventArgs e)
        {
            base.OnDataSourceChanged(e);
            CheckCellValues();
        }

        protected override void OnValueMemberChanged(System.EventArgs e)
        {
            base.OnValueMemberChanged(e);
            CheckCellValues();
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            EditingControlValueChanged = true;
            EditingControlDataGridView?.NotifyCurrentCellDirty(true);
        }

        private object GetItemValue(object item) => string.IsNullOrEmpty(ValueMember) ? item : FilterItemOnProperty(item, ValueMember);

        /// <summary>
        /// Ticks exactly the items that the current cell's list holds, matched by value.
        /// </summary>
        private void CheckCellValues()
        {
            var cellValues = (EditingControlDataGridView?.CurrentCell?.Value as IEnumerable<T>)?.Select(v => GetItemValue(v)).ToList()
                             ?? new List<object>();
            for (var i = 0; i < Items.Count; i++)
            {
                SetItemChecked(i, cellValues.Contains(GetItemValue(Items[i])));
            }

            EditingControlValueChanged = false;
        }
    }
}
