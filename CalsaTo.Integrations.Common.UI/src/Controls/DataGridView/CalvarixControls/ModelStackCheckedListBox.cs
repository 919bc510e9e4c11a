/*
 * Editing control for a grid cell listing model stacks. Stacks with no CurrentRevision are drawn
 * as unchecked-disabled, skip the base check handler and are dropped from the selected values. It
 * also tracks the distinct model Ids checked while its handle exists, outside the filter row. When
 * the handle is destroyed, it reports that count to analytics if it is above zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;

public class ModelStackCheckedListBox : CalvarixCheckedListBox<ModelStack>, IAnalyticsControl
{
    public Analytics Analytics { get; set; }
    
    /// <summary>
    /// Net set of model Ids checked during the current editing session; it is reset whenever a new
    /// handle is created.
    /// </summary>
    private readonly HashSet<string> _checkedModels = new HashSet<string>();

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        DoubleBuffered = true;
        // A negative index, as for an empty list, goes straight to the base drawing.
        if (e.Index < 0)
        {
            base.OnDrawItem(e);
            return;
        }

        if (Items[e.Index] is ModelStack currentModelStack)
        {
            // An empty or null CurrentRevision marks a stack as unavailable, so it is always drawn
            // unchecked and greyed, whatever its real check state.
            if (string.IsNullOrEmpty(currentModelStack.CurrentRevision))
            {
                var state = CheckBoxState.UncheckedDisabled;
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
                    currentModelStack.DisplayName,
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

        // Every item must be a ModelStack for this cast.
        var items = currentCheckedListBox.Items.Cast<ModelStack>().ToList();

        var currentItem = items[e.Index];

        if (!string.IsNullOrEmpty(currentItem.CurrentRevision))
        {
            base.GenericListBoxItemCheckHandler(sender, e);

            // Changes made on the filter row are applied but not counted for analytics. The
            // null-conditional chain makes a missing grid or row count as not the filter row.
            if (EditingControlDataGridView?.CurrentRow?.Index != FilterRowOrdinalPosition)
            {
                SaveCheckedModelForAnalytics(currentCheckedListBox, e.NewValue);
            }
            return;
        }

        // For a stack without a revision, the base handler is skipped and only its selection is
        // cleared.
        currentCheckedListBox.SetSelected(e.Index, false);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // Clearing here gives each editing session its own count.
        _checkedModels.Clear();
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
        if (_checkedModels.Count > 0)
        {
            // Sent only when the session ended with at least one model checked; Analytics may be
            // unset, in which case nothing is sent.
            Analytics?.IssuesFromClashesEditRelatedItemsMessage(Areas.ModalWindow, _checkedModels.Count);
        }

        base.OnHandleDestroyed(e);
    }

    private void SaveCheckedModelForAnalytics(CheckedListBox lbb, CheckState checkState)
    {
        // Uses SelectedItem rather than the item at the event index, so the item being checked
        // must also be the selected one, or the cast and Id lookup act on another item or null.
        var selectedModel = (ModelStack)lbb.SelectedItem;
        var containsModel = _checkedModels.Contains(selectedModel.Id);
        // Checking adds and unchecking removes, so the set holds the net result. Example: check A,
        // check B, uncheck A leaves {B}, reported as 1.
        if (checkState == CheckState.Checked && !containsModel)
        {
            _checkedModels.Add(selectedModel.Id);
        }
        else if (checkState == CheckState.Unchecked && containsModel)
        {
            _checkedModels.Remove(selectedModel.Id);
        }
    }

    protected override List<ModelStack> FilterSelectedValues(List<ModelStack> values)
    {
        // Drops stacks without a revision, matching what the drawing and check handler treat as
        // unavailable.
        return values.Where(i => !string.IsNullOrEmpty(i.CurrentRevision)).ToList();
    }
}
