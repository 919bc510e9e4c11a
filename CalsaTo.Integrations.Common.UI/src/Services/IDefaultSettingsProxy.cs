/*
 * Stores, reads and clears string settings by string key.
 */
namespace CalsaTo.Integrations.Common.UI.Services
{
    public interface IDefaultSettingsProxy
    {
        void SaveSetting(string key, string value);
        string GetSetting(string key);
        void ClearSetting(string key);
    }
}
