/*
 * Grid cell that edits a List<IssueSetDto> through an IssueSetCheckedListBox. It shows a count
 * summary when not editing. When positioned, it sizes the editor to a fixed-height panel and binds
 * it to the owning column's data source, putting the row's selected sets first. Parsing the edited
 * value uses an IssueSetIdTypeConverter built from the column's IssueSets, so the column must be
 * an IssueSetsCheckedListBoxColumn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.TypeConvertors;
using CalsaTo.Integrations.Common.UI.Extensions;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;

public class IssueSetCheckedListBoxCell : DataGridViewMultiSelectCell
{
    /// <summary>
    /// The editor is 90 px tall whatever the row height, so it overlaps the rows below while open.
    /// </summary>
    private const int FixedHeightOfPanel = 90;
        
    public override Type EditType => typeof(IssueSetCheckedListBox);

    public override Type ValueType
    {
        get => typeof(List<IssueSetDto>);
        // The setter is ignored; the value type is always List<IssueSetDto>.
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

        // If the editor is already bound to the column's own list, it is left untouched;
        // DisplayMember and ValueMember are not reapplied here.
        if (CurrentEditor.DataSource != null && CurrentEditor.DataSource == CurrentColumn.DataSource)
        {
            return;
        }

        if (!(CurrentColumn.DataSource is List<IssueSetDto> dataSource))
        {
            // A source that is not a List<IssueSetDto> is bound as-is, without reordering and
            // without DisplayMember or ValueMember.
            CurrentEditor.DataSource = CurrentColumn.DataSource;
            return;
        }

        // When we set the DataSource again it will bind values to list items.
        // In order for values to correspond we need to re-order items in the datasource (to put them
        // in the same order as the selected values).
        if (DataGridView.CurrentCell.Value is List<IssueSetDto> selectedValues)
        {
            var selectedItemIds = selectedValues.Select(i => i.Id).ToHashSet();
            // Selected sets sort first because true sorts above false under OrderByDescending,
            // then by Name. Example: source [C, A, B] with B selected gives [B, A, C]. ToList
            // makes a new list, so the reuse check above fails on the next positioning and the
            // editor is rebound.
            dataSource = dataSource.OrderByDescending(i => selectedItemIds.Contains(i.Id))
                .ThenBy(i => i.Name)
                .ToList();
        }

        CurrentEditor.DataSource = dataSource;
        CurrentEditor.DisplayMember = CurrentColumn.DisplayMember;
        CurrentEditor.ValueMember = CurrentColumn.ValueMember;
    }

    private IssueSetsCheckedListBoxColumn CurrentColumn => (IssueSetsCheckedListBoxColumn)OwningColumn;
    private IssueSetCheckedListBox CurrentEditor => (IssueSetCheckedListBox)DataGridView.EditingControl;

    protected override object GetFormattedValue(object value, int rowIndex, ref System.Windows.Forms.DataGridViewCellStyle cellStyle, 
        TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, System.Windows.Forms.DataGridViewDataErrorContexts context)
    {
        if (value == null || value == DBNull.Value)
        {
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter,
                formattedValueTypeConverter, context);
        }

        // Only items whose Id is not Guid.Empty are counted. Example: three items, one with
        // Guid.Empty, shows "2 items selected"; a count of zero shows an empty cell.
        var selectedIssueSetsCount = ((List<IssueSetDto>)value).Count(i => i.Id != Guid.Empty);

        return selectedIssueSetsCount switch
        {
            0 => string.Empty,
            _ => $"{selectedIssueSetsCount} items selected",
        };
    }

    public override object ParseFormattedValue(object formattedValue, System.Windows.Forms.DataGridViewCellStyle cellStyle,
        TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
    {
        if (formattedValue == DBNull.Value)
        {
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        // A new converter is built on every parse from the column's current IssueSets and serves
        // as both the formatted and the value converter.
        var converter = new IssueSetIdTypeConverter(CurrentColumn.IssueSets);

        return base.ParseFormattedValue(formattedValue, cellStyle, converter, converter);
    }
}
