/*
 * Holds a URL, whether it is enabled, and whether it is an HTTP or a file source.
 */
using CalsaTo.Integrations.Common.Enums;

namespace CalsaTo.Integrations.Common.Dtos
{
    public class PluginUpdateDataSource
    {
        public string Url { get; set; }
        public bool Enabled { get; set; }
        public UrlSourceType UrlSourceType { get; set; }
    }
}
