/*
 * Editing control for a grid cell that lists issue sets. An issue set already in the current row's
 * opened sets is locked when the user lacks canRemoveIssues and it is checked. A locked item is
 * drawn as a checked-disabled glyph, and an attempt to uncheck it is reverted in the item-check
 * handler. The opened sets are re-read from the grid's current row on every draw and check event,
 * so the lock follows row changes without extra state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.UI.Constants;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;

public class IssueSetCheckedListBox : CalvarixCheckedListBox<IssueSetDto>, IAnalyticsControl
{
    public Analytics Analytics { get; set; }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        DoubleBuffered = true;
        // A negative index, as for an empty list, goes straight to the base drawing.
        if (e.Index < 0)
        {
            base.OnDrawItem(e);
            return;
        }

        if (Items[e.Index] is IssueSetDto currentIssueSet)
        {
            var issueOpenedSets = GetIssueOpenedSets();

            // All three conditions are needed to lock an item: already opened on the row, no
            // remove permission, and currently checked. Unchecked sets can still be added.
            if (issueOpenedSets.Contains(currentIssueSet.Id) && !currentIssueSet.Permission.canRemoveIssues &&
                GetItemCheckState(e.Index) == CheckState.Checked)
            {
                var state = CheckBoxState.CheckedDisabled;
                var glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, state);

                using var brush = new SolidBrush(System.Drawing.Color.White);
                // Clear item area
                e.Graphics.FillRectangle(brush, e.Bounds);

                CheckBoxRenderer.DrawCheckBox(
                    e.Graphics,
                    new System.Drawing.Point(e.Bounds.X + 1, e.Bounds.Y + 1),
                    new System.Drawing.Rectangle(
                        new System.Drawing.Point(e.Bounds.X + glyphSize.Width + 3, e.Bounds.Y),
                        new System.Drawing.Size(e.Bounds.Width - glyphSize.Width, e.Bounds.Height)),
                    currentIssueSet.DisplayName,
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
    }

    protected override void GenericListBoxItemCheckHandler(object sender, ItemCheckEventArgs e)
    {
        var currentCheckedListBox = (CheckedListBox)sender;

        // Every item must be an IssueSetDto for this cast.
        var items = currentCheckedListBox.Items.Cast<IssueSetDto>().ToList();

        var currentItem = items[e.Index];

        if (currentItem.Id != Guid.Empty)
        {
            var openedIssueSets = GetIssueOpenedSets();

            if (openedIssueSets.Contains(currentItem.Id) && e.CurrentValue == CheckState.Checked &&
                e.NewValue == CheckState.Unchecked && !currentItem.Permission.canRemoveIssues)
            {
                // Setting NewValue back to CurrentValue cancels the uncheck, and the base handler
                // is skipped entirely.
                e.NewValue = e.CurrentValue;
                return;

            }

            base.GenericListBoxItemCheckHandler(sender, e);
            return;
        }

        // An item whose Id equals Guid.Empty bypasses the base handler; only its selection is
        // cleared.
        currentCheckedListBox.SetSelected(e.Index, false);
    }
    
    
    private HashSet<Guid> GetIssueOpenedSets()
    {
        // With no current row, nothing counts as opened, so nothing is locked.
        var row = EditingControlDataGridView.CurrentRow;
        if (row == null)
        {
            return new HashSet<Guid>();
        }
        
        // First throws if the row has no cell whose column's DataPropertyName matches the opened
        // issue sets field, so the grid must contain that column.
        var value = row.Cells.Cast<System.Windows.Forms.DataGridViewCell>()
            .First(c => c.OwningColumn.DataPropertyName == ClashesTableFieldNames.OpenedIssueSets).Value;

        if (value == null || value == DBNull.Value)
        {
            return new HashSet<Guid>();
        }
        
        // The cell value must be a List<IssueSetSummaryDto>; the ! operator only silences the
        // nullable warning, so a value of another type makes Select throw.
        return (value as List<IssueSetSummaryDto>)!.Select(i => i.Id).ToHashSet();
    }
}
