/*
 * Declares an internal sealed class whose constructor and two private settings event handlers all
 * have empty bodies.
 */
namespace CalsaTo.Integrations.Common.UI
{
    internal sealed class Settings
    {
        public Settings()
        {
        }

        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
