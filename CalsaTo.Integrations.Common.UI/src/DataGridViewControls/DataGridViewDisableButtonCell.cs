/*
 * Button cell that paints as usual while Enabled is true and draws its own greyed, disabled button
 * otherwise. Enabled affects only drawing and survives cloning from the column's template.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace CalsaTo.Integrations.Common.UI.DataGridViewControls
{
    /// <summary>
    /// Button cell that draws greyed out while Enabled is false; handlers of the grid's clicks check
    /// Enabled themselves.
    /// </summary>
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        public bool Enabled { get; set; } = true;

        public override object Clone()
        {
            // The grid creates new cells by cloning the template. Without copying Enabled, every
            // clone would start enabled again.
            var cell = (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = Enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (Enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }

            // The whole cell is filled with its back colour first, so nothing painted earlier
            // shows through, and then the border is drawn.
            using (var backBrush = new SolidBrush(cellStyle.BackColor))
            {
                graphics.FillRectangle(backBrush, cellBounds);
            }

            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            // The button is inset by 2 pixels on each side; a 100x24 cell gives a 96x20 button.
            var buttonArea = Rectangle.Inflate(cellBounds, -2, -2);
            ButtonRenderer.DrawButton(graphics, buttonArea, PushButtonState.Disabled);
            // The text uses the grid's font, not the cell style's font. A formatted value that is
            // not a string draws no text.
            TextRenderer.DrawText(graphics, formattedValue as string, DataGridView.Font, buttonArea, SystemColors.GrayText);
        }
    }
}
