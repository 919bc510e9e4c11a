/*
 * Lets a DateTimePicker serve as a grid cell's editor. The grid writes the cell's text through the
 * EditingControlFormattedValue setter, which raises IsPreparingForEdit around the assignment so
 * OnValueChanged does not mark the cell dirty. A later change of Value by the user sets
 * EditingControlValueChanged and notifies the grid that the cell is dirty. The grid then reads the
 * result back as short date text.
 */
using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls
{
    /// <summary>
    /// Date picker that edits a grid cell; its formatted value is the short date text.
    /// </summary>
    public class GridDateTimePicker : DateTimePicker, IDataGridViewEditingControl
    {
        public GridDateTimePicker()
        {
            // Short format matches the getter's ToShortDateString, so the date the picker shows
            // and the text it hands back have the same form.
            Format = DateTimePickerFormat.Short;
        }

        /// <summary>
        /// True while the grid loads the cell's value into the picker, so that change is not taken
        /// for a user edit.
        /// </summary>
        public bool IsPreparingForEdit { get; private set; }

        public System.Windows.Forms.DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get => Value.ToShortDateString();
            set
            {
                // The flag is set before Value changes because assigning Value raises
                // OnValueChanged at once. The finally block clears it even if the assignment
                // throws, for example on a date outside MinDate..MaxDate, so later user edits are
                // still reported.
                IsPreparingForEdit = true;
                try
                {
                    // A value that is not a string or does not parse, such as null, leaves the
                    // picker on its previous date instead of throwing.
                    if (value is string text && DateTime.TryParse(text, out var date))
                    {
                        Value = date;
                    }
                }
                finally
                {
                    IsPreparingForEdit = false;
                }
            }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor => Cursor;

        public bool RepositionEditingControlOnValueChange => false;

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            CalendarForeColor = dataGridViewCellStyle.ForeColor;
            CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Masking with KeyCode drops the Shift, Ctrl and Alt bits, so Shift+Left is kept as
            // well. These keys move between date fields inside the picker instead of moving the
            // grid's current cell. Other keys reach the picker only when the grid does not want
            // them.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// Nothing to reset here; the cell's value has already arrived through the
        /// EditingControlFormattedValue setter.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            if (!IsPreparingForEdit)
            {
                EditingControlValueChanged = true;
                EditingControlDataGridView?.NotifyCurrentCellDirty(true);
            }

            // Base runs in both branches, so ValueChanged subscribers still see changes made while
            // the value is being loaded.
            base.OnValueChanged(eventargs);
        }
    }
}
