using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CalsaTo.Integrations.Common.Extensions
{
    public static class JsonConversionExtensions
    {
        /// <summary>
        /// Turns JSON tokens into plain values: arrays become List&lt;object&gt;, objects
        /// Dictionary&lt;string, object&gt;, and values their .NET value; anything else is returned as it is.
        /// </summary>
        public static object ToCollections(object value)
        {
            switch (value)
            {
                case JArray array:
                    return array.Select(ToCollections).ToList();
                case JObject obj:
                    return obj.Properties().ToDictionary(p => p.Name, p => ToCollections(p.Value));
                case JValue jValue:
                    return jValue.Value;
                default:
                    return value;
            }
        }
    }
}
