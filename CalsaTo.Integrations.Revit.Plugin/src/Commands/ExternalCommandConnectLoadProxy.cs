using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.UI;
using CalsaTo.Integrations.Dialogs;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Signs in through the sign-in dialog when no user is authenticated, and otherwise hides the pane and logs out.
    /// The command data is kept on the button so that a reconnect request can post this command again.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ExternalCommandConnectLoadProxy : ExternalCommandLoadProxy
    {
        protected override async Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData)
        {
            if (calsaTo.UiConnectionStateController.ConnectButton is RevitButtonWrapper connectButton)
            {
                connectButton.Tag = commandData;
            }

            if (calsaTo.BimApiService.UserHasAuthenticated)
            {
                calsaTo.Logout();
                return;
            }

            var parameters = new DialogParameters
            {
                { "OwnerWindowHandle", commandData.Application.MainWindowHandle },
                { "ISignInManager", new SignInManager(calsaTo.ContainerProvider) }
            };
            calsaTo.ContainerProvider.Resolve<IDesignIssueDialogService>().ShowManagedDialog("SignInView", parameters, null);
            if (!calsaTo.BimApiService.UserHasAuthenticated)
            {
                return;
            }

            await calsaTo.Analytics.RaiseEnvironmentMessage();
            if (calsaTo.UiConnectionStateController.AllProjects?.Any() == true)
            {
                await calsaTo.OnUserAuthenticated(calsaTo.AppSettings.SelectedProjectId, CancellationToken.None);
            }
            else
            {
                calsaTo.Logout();
            }
        }
    }
}
