/*
 * A CheckedListBox whose items are DataGridViewColumn objects. Entries tagged with ColumnMetadata
 * draw as checkboxes, and any index marked through SetItemCheckedDisabled draws as a greyed
 * checked or unchecked glyph. Entries whose DataPropertyName is "HEADER" draw as bold labels.
 * Disabled states are kept by index until ClearDisabledItems resets them, and each change triggers
 * a Refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using CalsaTo.Integrations.Common.Models;
using System.Drawing;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;

namespace CalsaTo.Integrations.Common.UI.Controls.CheckedListBoxDisabled;

public class CalvarixCheckedListBox : CheckedListBox
{
    /// <summary>
    /// Keyed by item position, not by item, so entries go stale if items are inserted, removed or
    /// reordered; call ClearDisabledItems before rebuilding the list.
    /// </summary>
    private Dictionary<int, CheckBoxState> _disabledIndexes = new Dictionary<int, CheckBoxState>();
    private SolidBrush _backGroundBrush = new SolidBrush(Color.White);
    /// <summary>
    /// Built lazily from Font on the first draw; later Font changes do not update it.
    /// </summary>
    private Font _headerFont;

    /// <summary>
    /// A repeated call for the same index overwrites the stored state; Refresh repaints the list at
    /// once.
    /// </summary>
    public void SetItemCheckedDisabled(int index, bool value)
    {
        CheckBoxState state = value
            ? CheckBoxState.CheckedDisabled
            : CheckBoxState.UncheckedDisabled;

        if (_disabledIndexes.Keys.Contains(index))
        {
            _disabledIndexes[index] = state;
        }
        else
        {
            _disabledIndexes.Add(index, state);
        }

        Refresh();
    }


    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        if (Items == null || Items.Count == 0)
        {
            return;
        }

        if (_headerFont == null)
        {
            _headerFont = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
        }

        // Every item must be a DataGridViewColumn, or this cast throws.
        var currentColumn = (DataGridViewColumn)Items[e.Index];
        if (currentColumn.Tag is ColumnMetadata)
        {
            if (_disabledIndexes.Keys.Contains(e.Index))
            {
                var state = _disabledIndexes[e.Index];

                var glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, state);

                e.Graphics.FillRectangle(_backGroundBrush, e.Bounds);

                // The glyph sits 1 px in from the item corner, and the text box starts glyph width
                // plus 3 px to the right. Example: a 13 px glyph in bounds at X = 0 puts the text
                // at X = 16, 13 px narrower than the item. The label falls back to
                // DataPropertyName when HeaderText is empty.
                CheckBoxRenderer.DrawCheckBox(
                    e.Graphics,
                    new Point(e.Bounds.X + 1, e.Bounds.Y + 1),
                    new Rectangle(
                        new Point(e.Bounds.X + glyphSize.Width + 3, e.Bounds.Y),
                        new Size(e.Bounds.Width - glyphSize.Width, e.Bounds.Height)),
                    string.IsNullOrEmpty(currentColumn.HeaderText) ? currentColumn.DataPropertyName : currentColumn.HeaderText,
                    Font,
                    TextFormatFlags.Default,
                    false,
                    state
                );
            }
            else
            {
                base.OnDrawItem(e);
            }
        }
        else if (currentColumn.DataPropertyName == "HEADER")
        {
            e.Graphics.FillRectangle(_backGroundBrush, e.Bounds);
            TextRenderer.DrawText(e.Graphics, currentColumn.HeaderText, _headerFont, new Point(e.Bounds.X, e.Bounds.Y), Color.Black);
        }
    }


    public void ClearDisabledItems()
    {
        _disabledIndexes.Clear();
        Refresh();
    }

    protected override void Dispose(bool disposing)
    {
        // Only managed resources are released, and only on explicit disposal; nulling the fields
        // keeps a repeated Dispose from touching disposed objects.
        if (disposing)
        {
            _headerFont?.Dispose();
            _headerFont = null;

            _backGroundBrush?.Dispose();
            _backGroundBrush = null;
        }

        base.Dispose(disposing);
    }
}
