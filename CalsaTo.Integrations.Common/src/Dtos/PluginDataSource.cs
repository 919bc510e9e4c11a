/*
 * Pairs a data source's name with the URL of its instance.
 */
namespace CalsaTo.Integrations.Common.Dtos
{
    public class PluginDataSource
    {
        public string Name { get; set; }
        public string InstanceUrl { get; set; }
    }
}
