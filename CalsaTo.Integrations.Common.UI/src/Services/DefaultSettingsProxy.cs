/*
 * Stores, reads and removes named string settings under one fixed subkey of the current user's
 * registry hive, opening the key anew for each call.
 */
using Microsoft.Win32;

namespace CalsaTo.Integrations.Common.UI.Services
{
    /// <summary>
    /// Keeps the settings as string values of the current user's registry key, so they last
    /// between runs.
    /// </summary>
    public class DefaultSettingsProxy : IDefaultSettingsProxy
    {
        private const string SettingsKeyPath = @"Software\Calvarix\CommonUI";

        public void SaveSetting(string key, string value)
        {
            // CreateSubKey makes the key when it is missing and opens it writable.
            using (var settingsKey = Registry.CurrentUser.CreateSubKey(SettingsKeyPath))
            {
                settingsKey.SetValue(key, value);
            }
        }

        public string GetSetting(string key)
        {
            using (var settingsKey = Registry.CurrentUser.OpenSubKey(SettingsKeyPath))
            {
                // A missing key, a missing value or a non-string value all give null.
                return settingsKey?.GetValue(key) as string;
            }
        }

        public void ClearSetting(string key)
        {
            using (var settingsKey = Registry.CurrentUser.OpenSubKey(SettingsKeyPath, true))
            {
                // The false argument makes removing an absent value a no-op.
                settingsKey?.DeleteValue(key, false);
            }
        }
    }
}
