using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.TypeConvertors
{
    /// <summary>
    /// Turns the comma-separated issue set ids an editor gives back into those issue sets of the
    /// list; unknown ids are left out.
    /// </summary>
    public class IssueSetIdTypeConverter : TypeConverter
    {
        private readonly IList<IssueSetDto> _issueSets;

        public IssueSetIdTypeConverter(IList<IssueSetDto> issueSets)
        {
            _issueSets = issueSets;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string text))
            {
                return base.ConvertFrom(context, culture, value);
            }

            var ids = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => Guid.Parse(id.Trim()));
            return ids.SelectMany(id => _issueSets.Where(issueSet => issueSet.Id == id)).ToList();
        }
    }
}
