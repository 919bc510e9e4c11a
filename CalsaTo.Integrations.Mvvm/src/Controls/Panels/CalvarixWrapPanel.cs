/*
 * Lays out children as equal-sized cells in wrapping rows, with a horizontal gap between cells in
 * a row and a vertical gap between rows. Measure and arrange both first get one cell size from
 * CalculateItemSize. Measure then works out how many cells fit per row and how many rows that
 * needs. Arrange walks the children left to right and wraps when the next cell and its gap would
 * pass the available width. When both passes get the same width, the row breaks in arrange match
 * the per-row count that measure computed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Controls.Panels
{
    /// <summary>
    /// A <see cref="WrapPanel"/> with support for item margin.
    /// </summary>
    public class CalvarixWrapPanel : WrapPanel
    {
        /// <summary>
        /// Defines the top and bottom margin between items.
        /// </summary>
        public static readonly DependencyProperty VerticalMarginProperty = DependencyProperty.Register(nameof(VerticalMargin), typeof(double), typeof(CalvarixWrapPanel), new PropertyMetadata(0.0));

        /// <summary>
        /// Defines the left and right margin between items.
        /// </summary>
        public static readonly DependencyProperty HorizontalMarginProperty = DependencyProperty.Register(nameof(HorizontalMargin), typeof(double), typeof(CalvarixWrapPanel), new PropertyMetadata(0.0));

        /// <summary>
        /// Defines the top and bottom margin between items.
        /// </summary>
        public double VerticalMargin
        {
            get => (double)GetValue(VerticalMarginProperty);
            set => SetValue(VerticalMarginProperty, value);
        }

        /// <summary>
        /// Defines the left and right margin between items.
        /// </summary>
        public double HorizontalMargin
        {
            get => (double)GetValue(HorizontalMarginProperty);
            set => SetValue(HorizontalMarginProperty, value);
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            var childrenCount = InternalChildren.Count;

            if (childrenCount > 0)
            {
                // The cell size comes from ItemWidth/ItemHeight or the children's measured sizes,
                // and every later step uses that single size.
                var itemSize = CalculateItemSize(constraint);

                // An unset or NaN margin counts as no gap.
                var horizontalMargin = double.IsNaN(HorizontalMargin) ? 0 : HorizontalMargin;
                var verticalMargin = double.IsNaN(VerticalMargin) ? 0 : VerticalMargin;

                var widthAndMarginsPerItem = itemSize.Width + horizontalMargin;
                var widthForItemsAndMargins = constraint.Width + horizontalMargin;

                // Every cell in a row except the last carries one gap, so adding one gap to the
                // width lets whole (cell + gap) units be counted: width 330, cell 100 and gap 15
                // give 345 / 115 = 3.
                var childsPerRow = widthForItemsAndMargins / widthAndMarginsPerItem;
                // A zero cell width puts one child per row instead of using that ratio, and an
                // unbounded width puts all children in one row. Otherwise the floor is taken, but
                // never below one, so a cell wider than the constraint still gets a row.
                var effectiveChildsPerRow = itemSize.Width == 0 ? 1 : double.IsPositiveInfinity(constraint.Width) ? childrenCount : Math.Max(Math.Floor(childsPerRow), 1);

                // Rows times (cell height + gap), less the gap after the last row: 7 children at 3
                // per row give 3 rows, so 3 × (h + v) − v.
                var effectiveHeight = (Math.Ceiling(childrenCount / effectiveChildsPerRow) * (itemSize.Height + verticalMargin)) - verticalMargin;

                // Width of a full row: 3 cells of 100 with 2 gaps of 15 is 330, which can be less
                // than the constraint.
                var measureWidth = (effectiveChildsPerRow * itemSize.Width) + ((effectiveChildsPerRow - 1) * horizontalMargin);

                return new Size(measureWidth, effectiveHeight);
            }

            // With no children, sizing falls back to WrapPanel's own measure.
            return base.MeasureOverride(constraint);
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size finalSize)
        {
            var horizontalMargin = double.IsNaN(HorizontalMargin) ? 0 : HorizontalMargin;
            var verticalMargin = double.IsNaN(VerticalMargin) ? 0 : VerticalMargin;

            var currentPoint = new Point(0, 0);
            // The cell size is recomputed against the final size, which measures the children
            // again unless ItemWidth and ItemHeight are both set.
            var itemSize = CalculateItemSize(finalSize);

            for (int i = 0; i < InternalChildren.Count; i++)
            {
                var child = InternalChildren[i];
                if (child != null)
                {
                    // Every child gets the same cell size, whatever its own desired size.
                    child.Arrange(new Rect(currentPoint, itemSize));
                    currentPoint.X += itemSize.Width;

                    // The gap is kept only if another cell and its gap still fit in this row. With
                    // width 330, cell 100 and gap 15, the third cell ends at 330 and a fourth
                    // would end at 445, so the row wraps.
                    if (currentPoint.X + horizontalMargin + itemSize.Width <= finalSize.Width)
                    {
                        currentPoint.X += horizontalMargin;
                    }
                    else
                    {
                        // The wrap test runs after placing, so the first cell of a row is always
                        // placed at X 0, even if it is wider than the final width.
                        currentPoint.X = 0;
                        currentPoint.Y += verticalMargin + itemSize.Height;
                    }
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Returns one cell size. ItemWidth and ItemHeight are used when they are positive numbers.
        /// Otherwise the size is the largest desired size among the children, capped by the largest
        /// MaxWidth or MaxHeight any child has.
        /// </summary>
        private Size CalculateItemSize(Size constraint)
        {
            double maxHeight = 0;
            double maxWidth = 0;
            double minChildMaxHeight = 0;
            double minChildMaxWidth = 0;

            var itemHeight = 0d;
            var itemWidth = 0d;

            var hasItemHeight = !double.IsNaN(ItemHeight) && ItemHeight > 0;
            var hasItemWidth = !double.IsNaN(ItemWidth) && ItemWidth > 0;

            if(!hasItemWidth || !hasItemHeight)
            {
                // Each child is measured against the given constraint, and the loop cast requires
                // every child to be a FrameworkElement.
                foreach (FrameworkElement child in InternalChildren)
                {
                    child.Measure(constraint);

                    // Despite their names, these keep the largest MaxHeight/MaxWidth seen. A child
                    // with the default infinite maximum makes the cap infinite, so the largest
                    // desired size wins.
                    if (minChildMaxHeight < child.MaxHeight)
                    {
                        minChildMaxHeight = child.MaxHeight;
                    }
                    if (minChildMaxWidth < child.MaxWidth)
                    {
                        minChildMaxWidth = child.MaxWidth;
                    }

                    if (maxHeight < child.DesiredSize.Height)
                    {
                        maxHeight = child.DesiredSize.Height;
                    }
                    if (maxWidth < child.DesiredSize.Width)
                    {
                        maxWidth = child.DesiredSize.Width;
                    }
                }

                itemHeight = Math.Min(maxHeight, minChildMaxHeight);
                itemWidth = Math.Min(maxWidth, minChildMaxWidth);
            }

            // An explicit item width or height overrides the measured value for that dimension
            // only.
            if (hasItemWidth)
            {
                itemWidth = ItemWidth;
            }

            if (hasItemHeight)
            {
                itemHeight = ItemHeight;
            }

            return new Size(itemWidth, itemHeight);
        }
    }
}
