using System.Windows.Forms;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Forms;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Common.UI
{
    /// <summary>
    /// Tells the user that the plug-in must be updated before it can be used, with a link to the
    /// download page.
    /// </summary>
    public class UpdateRequiredMessageService
    {
        private readonly IProcessService _processService;

        public UpdateRequiredMessageService(IProcessService processService)
        {
            _processService = processService;
        }

        /// <summary>
        /// Shows the message only for the results that block the plug-in.
        /// </summary>
        public void ShowMessageBasedOnUpdateCheckResult(IWin32Window owner, UpdateAvailability updateAvailability)
        {
            switch (updateAvailability)
            {
                case UpdateAvailability.MandatoryUpdate:
                case UpdateAvailability.CriticalUpdate:
                case UpdateAvailability.ForcedUpdate:
                case UpdateAvailability.UpdateDeadlineReached:
                    ShowRequiredMessage(owner, updateAvailability);
                    break;
            }
        }

        /// <summary>
        /// A critical update makes the plug-in unavailable at once; the other required updates say
        /// the update is required.
        /// </summary>
        public void ShowRequiredMessage(IWin32Window owner, UpdateAvailability updateAvailability)
        {
            var notAvailable = updateAvailability == UpdateAvailability.CriticalUpdate;
            MessageBoxDialog.ShowMessageBoxDialog(
                owner,
                _processService,
                notAvailable ? Resources.RIBBON_UPDATE_REQUIRED_AND_NOT_AVAILABLE_MESSAGE : Resources.RIBBON_UPDATE_REQUIRED_MESSAGE,
                notAvailable ? Resources.RIBBON_UPDATE_REQUIRED_AND_NOT_AVAILABLE_MESSAGE_HEADER : Resources.RIBBON_UPDATE_REQUIRED_MESSAGE_HEADER,
                Resources.MODELS_COORDINATION_PLUGIN,
                Resources.LABEL_CLOSE,
                DialogResult.OK,
                true,
                Resources.RIBBON_UPDATE_REQUIRED_AND_NOT_AVAILABLE_LINK_TEXT,
                Resources.RIBBON_UPDATE_REQUIRED_AND_NOT_AVAILABLE_LINK_ADDRESS);
        }
    }
}
