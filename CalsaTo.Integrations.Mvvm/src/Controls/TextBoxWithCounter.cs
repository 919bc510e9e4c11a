/*
 * Text box with a PART_Counter text block that shows how many characters remain under MaxLength.
 * The counter is refreshed when the template is applied and on every text change.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalsaTo.Integrations.Mvvm.Controls
{
    [TemplatePart(Name = "PART_Counter", Type = typeof(TextBlock))]
    public class TextBoxWithCounter : WatermarkTextBox
    {
        private TextBlock _counterTextBlock;

        static TextBoxWithCounter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxWithCounter), new FrameworkPropertyMetadata(typeof(TextBoxWithCounter)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _counterTextBlock = (TextBlock)GetTemplateChild("PART_Counter");
            this.UpdateCounter();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            this.UpdateCounter();
        }

        private void UpdateCounter()
        {
            // Before the template is applied the part is null and nothing is updated.
            if (_counterTextBlock != null)
            {
                // MaxLength 200 with 45 characters typed shows 155. With MaxLength 0, which means
                // no limit, the value goes negative, for example -45.
                _counterTextBlock.Text = (this.MaxLength - this.Text.Length).ToString();
            }
        }
    }
}
