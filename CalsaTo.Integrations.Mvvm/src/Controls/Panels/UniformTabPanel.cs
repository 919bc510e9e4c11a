using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CalsaTo.Integrations.Mvvm.Controls.Panels
{
    public class UniformTabPanel : UniformGrid
    {
        public UniformTabPanel()
        {
            // A single row, so the uniform grid splits the width evenly across the tabs.
            IsItemsHost = true;
            Rows = 1;
            HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The sum is infinite when any tab keeps the default infinite MaxWidth; the alignment
            // is then left unchanged.
            var maxWidth = Children.OfType<TabItem>().Sum(tab => tab.MaxWidth);
            if (!double.IsInfinity(maxWidth))
            {
                //This ensures that the tabs can be centered some how when width of the elements are constraint.
                HorizontalAlignment = constraint.Width < maxWidth ? HorizontalAlignment.Left : HorizontalAlignment.Stretch;
            }
            return base.MeasureOverride(constraint);
        }
    }
}
