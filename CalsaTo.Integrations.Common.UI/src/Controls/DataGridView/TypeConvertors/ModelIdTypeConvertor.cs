/*
 * Turns the comma-joined value text that a checked-list editor returns back into ModelStack
 * objects. It matches each trimmed id against the list given to the constructor. Input that is not
 * a string goes to the base converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.TypeConvertors
{
    /// <summary>
    /// Turns the comma-separated model stack ids an editor gives back into those model stacks of the
    /// list; unknown ids are left out.
    /// </summary>
    public class ModelIdTypeConvertor : TypeConverter
    {
        private readonly IList<ModelStack> _modelStacks;

        public ModelIdTypeConvertor(IList<ModelStack> modelStacks)
        {
            _modelStacks = modelStacks;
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

            // Empty pieces, as from ",," or a trailing comma, are dropped before trimming.
            var ids = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim());
            // Ids are compared as strings, exactly and case-sensitively. Output follows the text's
            // order, and a repeated id yields repeated entries. Example: "a, b," with stacks a and
            // c gives [a].
            return ids.SelectMany(id => _modelStacks.Where(modelStack => modelStack.Id == id)).ToList();
        }
    }
}
