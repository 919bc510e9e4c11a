/*
 * Grid cell that edits a List<ModelStack> through a ModelStackCheckedListBox. It shows a count of
 * stacks that have a revision. When positioned, it gives the editor a fixed-height panel and binds
 * it to the owning column's data source, with the row's selected stacks first. Parsing uses a
 * ModelIdTypeConvertor built from the column's ModelStacks, so the owning column must be a
 * ModelStackCheckedListBoxColumn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.TypeConvertors;
using CalsaTo.Integrations.Common.UI.Extensions;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;

public class ModelStackCheckedListBoxCell : DataGridViewMultiSelectCell
{
    /// <summary>
    /// The editor is 90 px tall whatever the row height, so it overlaps the rows below while open.
    /// </summary>
    private const int FixedHeightOfPanel = 90;

    public override Type EditType => typeof(ModelStackCheckedListBox);

    public override Type ValueType
    {
        get => typeof(List<ModelStack>);
        // The setter is ignored; the value type is always List<ModelStack>.
        set { }
    }

    public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds,
        Rectangle cellClip, System.Windows.Forms.DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool
            singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
    {
        cellBounds.Height = FixedHeightOfPanel;
        // The clip is 3 px shorter than the panel, for example 87 px when the height is 90.
        cellClip.Height = cellBounds.Height - 3;
        base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded,
            singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);

        // When the editor already holds the column's own list, only the display and value members
        // are reapplied, so a column change to either takes effect without rebinding.
        if (CurrentEditor.DataSource != null && CurrentEditor.DataSource == CurrentColumn.DataSource)
        {
            CurrentEditor.DisplayMember = CurrentColumn.DisplayMember;
            CurrentEditor.ValueMember = CurrentColumn.ValueMember;
            return;
        }

        if (!(CurrentColumn.DataSource is List<ModelStack> dataSource))
        {
            // A source that is not a List<ModelStack> is bound as-is, without reordering and
            // without DisplayMember or ValueMember.
            CurrentEditor.DataSource = CurrentColumn.DataSource;
            return;
        }

        // When we set the DataSource again it will bind values to list items.
        // In order for values to correspond we need to re-order items in the datasource (to put them
        // in the same order as the selected values).
        if (DataGridView.CurrentCell.Value is List<ModelStack> selectedValues)
        {
            var selectedItemIds = selectedValues.Select(i => i.Id).ToHashSet();
            // Selected stacks sort first (true above false under OrderByDescending), then by
            // DisplayName. Example: [C, A, B] with B selected gives [B, A, C]. ToList creates a
            // new list, so the reuse check above fails on the next positioning and the editor is
            // rebound.
            dataSource = dataSource.OrderByDescending(i => selectedItemIds.Contains(i.Id))
                .ThenBy(i => i.DisplayName)
                .ToList();
        }

        CurrentEditor.DataSource = dataSource;
        CurrentEditor.DisplayMember = CurrentColumn.DisplayMember;
        CurrentEditor.ValueMember = CurrentColumn.ValueMember;
    }

    private ModelStackCheckedListBoxColumn CurrentColumn => (ModelStackCheckedListBoxColumn)OwningColumn;
    private ModelStackCheckedListBox CurrentEditor => (ModelStackCheckedListBox)DataGridView.EditingControl;

    protected override object GetFormattedValue(object value, int rowIndex, ref System.Windows.Forms.DataGridViewCellStyle cellStyle,
        TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, System.Windows.Forms.DataGridViewDataErrorContexts context)
    {
        if (value == null || value == DBNull.Value)
        {
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter,
                formattedValueTypeConverter, context);
        }

        // Only stacks with a non-empty CurrentRevision count. Example: three stacks, one without a
        // revision, shows "2 items selected"; zero shows an empty cell.
        var selectedModelsStackCount = ((List<ModelStack>)value).Count(i => !string.IsNullOrEmpty(i.CurrentRevision));

        return selectedModelsStackCount switch
        {
            0 => string.Empty,
            _ => $"{selectedModelsStackCount} items selected",
        };
    }

    public override object ParseFormattedValue(object formattedValue, System.Windows.Forms.DataGridViewCellStyle cellStyle,
        TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
    {
        if (formattedValue == DBNull.Value)
        {
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        // A new converter is built on every parse from the column's current ModelStacks and serves
        // as both the formatted and the value converter.
        var converter = new ModelIdTypeConvertor(CurrentColumn.ModelStacks);

        return base.ParseFormattedValue(formattedValue, cellStyle, converter, converter);
    }
}
