using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Per-user plug-in settings; implemented by <see cref="AppSettings"/>.
    /// </summary>
    public interface IAppSettings
    {
        string UserSettingsSectionPath { get; }
        IEnumerable<KeyValuePair<string, string>> GetScpLobbySectionSettings();
        IEnumerable<KeyValuePair<string, string>> GetUserSectionSettings();
        IEnumerable<PluginDataSource> PluginDataSources { get; }
        void AddNewPluginDataSource(PluginDataSource newDataSource);
        string SelectedPluginDataSourceName { get; set; }
        string ProxyServer { get; }
        LoggingOutput LoggingOutput { get; }
        long SelectedProjectId { get; set; }
        bool AuthenticatedLastWithSingleSignOn { get; set; }
        PluginUpdateDataSource PluginUpdateDataSource { get; }
        HashSet<string> GetDevelopmentFeaturesEnabled();
    }
}
