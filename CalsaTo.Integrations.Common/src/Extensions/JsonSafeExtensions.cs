using System;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.Common.Extensions
{
    public static class JsonSafeExtensions
    {
        /// <summary>
        /// The object as indented JSON, or the reason it could not be written; never throws, so it
        /// can go straight into a log line.
        /// </summary>
        public static string ToJsonSafe(this object value)
        {
            try
            {
                return JsonConvert.SerializeObject(value, Formatting.Indented);
            }
            catch (Exception ex)
            {
                return $"<{value?.GetType().Name} not serializable: {ex.Message}>";
            }
        }
    }
}
