/*
 * Builds a debug string for any object from its public properties by reflection, in the form
 * TypeName{A='1', B='x'}.
 */
using System.Reflection;
using System.Text;
using System.Linq;


namespace CalsaTo.Integrations.OpenCde
{
    internal static class Utils
    {
        public static string DtoToString(object obj)
        {
            StringBuilder sb = new StringBuilder();

            System.Type type = obj.GetType();

            sb.Append($"{type.Name}{{");

            sb.Append(type.GetProperties().Aggregate(new StringBuilder(), (stringBuilder, propertyInfo) =>
            {
                // The separator goes before every entry but the first, so no trailing comma
                // appears; a null value prints as empty quotes.
                if (stringBuilder.Length > 0)
                { 
                    stringBuilder.Append(", ");
                }
                object propertyValue = propertyInfo.GetValue(obj);
                stringBuilder.Append($"{propertyInfo.Name}='{propertyValue}'");
                return stringBuilder;
            }));

            sb.Append("}");

            return sb.ToString();
        }
    }
}
