/*
 * Tells whether a PluginUpdateDataSource URL is an HTTP address or a file path.
 */
namespace CalsaTo.Integrations.Common.Enums
{
    public enum UrlSourceType
    {
        Http,
        File
    }
}
