/*
 * Holds a selectable list entry whose text and value stand in for each other when one is null, and
 * whose ToString gives the text.
 */
namespace CalsaTo.Integrations.Common.UI.Forms
{
    internal class ListItem
    {
        private string? _text;
        private string? _value;

        public string Text
        {
            get
            {
                // Falls back to the value, then to an empty string, so this never returns null.
                return _text ?? _value ?? string.Empty;
            }

            set
            {
                _text = value;
            }
        }

        public string Value
        {
            get
            {
                return _value ?? _text ?? string.Empty;
            }

            set
            {
                _value = value;
            }
        }

        public bool Selected { get; set; }

        public override string ToString()
        {
            return this.Text;
        }

        public ListItem(string text, string value)
        {
            this.Text = text;
            this.Value = value;
        }
    }
}
