using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Services
{

    /// <summary>
    /// The SettingsCacheService class handles caching data to persist usage
    /// between runs
    /// </summary>
    public class SettingsCacheService
    {
        private readonly IDefaultSettingsProxy _settings;
        private const string PublishClashSetting = "PublishClashSetting";
        public const string NameValueStringFormat = "{0}:{1};";
        private const string RowSplitter = ";";
        private const string KeyValueSplitter = ":";

        public SettingsCacheService()
        {
            _settings = new DefaultSettingsProxy();
        }

        /// <summary>
        /// Only used by unit tests
        /// </summary>
        public SettingsCacheService(IDefaultSettingsProxy mockSettings)
        {
            _settings = mockSettings;
        }

        /// <summary>
        /// Method to save all of the columns selected for display on the form
        /// once the user presses OK or executes.
        /// </summary>
        public void SaveUserCustomizedPublishClashColumns(Dictionary<string, string> data)
        {
            StringBuilder settingStr = new StringBuilder();

            //Construct the value string first...
            foreach (KeyValuePair<string, string> pair in data)
            {
                // Each pair becomes "key:value;", so two columns are stored as
                // "A:Checked;B:Unchecked;" in one setting string.
                settingStr.Append(string.Format(NameValueStringFormat, pair.Key, pair.Value));
            }
            _settings?.SaveSetting(PublishClashSetting, settingStr.ToString());
        }

        /// <summary>
        /// Retrieves the cached values stored in the application settings area
        /// </summary>
        public Dictionary<string, bool> RetrieveUserCustomizedPublishClashColumns()
        {
            Dictionary<string, bool> settings = new Dictionary<string, bool>();

            //if there are no settings, there is nothing to do.
            string result = _settings?.GetSetting(PublishClashSetting);
            // A missing or empty setting gives an empty dictionary, never null.
            if (string.IsNullOrEmpty(result) || result.Length == 0)
            {
                return settings;
            }

            foreach (string row in result.Split(RowSplitter.ToCharArray()))
            {
                // The trailing ';' after the last pair leaves an empty final row, which is skipped
                // here.
                if (string.IsNullOrEmpty(row)) //row was empty, skip when we encounter it..
                {
                    continue;
                }

                // Keys or values containing ':' or ';' break the stored format; such rows split
                // into more than two parts and are dropped here.
                string[] nameValuePair = row.Split(KeyValueSplitter.ToCharArray());
                if (nameValuePair.Length == 2)
                {
                    bool val = false;

                    // Values that do not parse as a CheckState are kept as false. For example
                    // "Status:Checked;Date:Unchecked;" gives Status=true and Date=false.
                    if (Enum.TryParse(nameValuePair[1], out CheckState editedBy))
                        val = editedBy == CheckState.Checked;

                    // Add throws if the stored string holds the same key twice.
                    settings.Add(nameValuePair[0], val);
                }
            }

            return settings;
        }

        /// <summary>
        /// Clears the stored publish clash column settings
        /// </summary>
        public void ResetPublishClashColums()
        {
            _settings?.ClearSetting(PublishClashSetting);
        }
    }
}
