/*
 * Text box that shows a watermark while its text is empty by switching between the visual states
 * "Watermarked" and "Unwatermarked". When the template has a PART_Watermark part, its content is
 * bound to this box's Watermark value. The state is re-evaluated after the template is applied, on
 * every text change and whenever Watermark changes. Watermark and CornerRadius are registered as
 * attached properties with static accessors, so they can also be set on other elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CalsaTo.Integrations.Mvvm.Controls
{
    [TemplatePart(Name = ElementContentName, Type = typeof(ContentControl))]
    public class WatermarkTextBox : TextBox
    {
        private const string ElementContentName = "PART_Watermark";

        /// <summary>
        /// Its change callback only updates the state when the target is a WatermarkTextBox; on
        /// other elements the value is just stored.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached(
                "Watermark",
                typeof(object),
                typeof(WatermarkTextBox),
                new PropertyMetadata(OnWatermarkPropertyChanged));

        /// <summary>
        /// Has no change callback and defaults to a zero radius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(WatermarkTextBox),
                new PropertyMetadata(new CornerRadius()));

        private ContentControl _elementContent;

        static WatermarkTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }

        public static void SetWatermark(DependencyObject element, object value)
        {
            element.SetValue(WatermarkProperty, value);
        }

        public static object GetWatermark(DependencyObject element)
        {
            return element.GetValue(WatermarkProperty);
        }
        
        public static void SetCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _elementContent = GetTemplateChild(ElementContentName) as ContentControl;

            if (_elementContent != null)
            {
                // Binding to this instance makes the part's content follow later Watermark changes
                // without further code.
                var binding = new Binding { Source = this, Path = new PropertyPath(WatermarkProperty) };
                _elementContent.SetBinding(ContentControl.ContentProperty, binding);
            }

            UpdateVisualState(true);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateVisualState(true);
        }

        private static void OnWatermarkPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as WatermarkTextBox)?.UpdateVisualState(true);
        }

        private void UpdateVisualState(bool useTransitions)
        {
            // The state is Watermarked only when a watermark is set and the text is null or empty;
            // typing the first character switches to Unwatermarked.
            var stateName = GetWatermark(this) != null && string.IsNullOrEmpty(this.Text) ? "Watermarked" : "Unwatermarked";
            VisualStateManager.GoToState(this, stateName, useTransitions);
        }
    }
}
