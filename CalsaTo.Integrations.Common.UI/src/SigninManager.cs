/*
 * Signs a user in to the BIM service through one of three OAuth flows: a default authorization
 * server, a single sign-on server addressed by e-mail, or a lobby server whose parameters come
 * from a provider and settings. Each flow builds an OAuthClient and hands it to one shared login
 * routine. That routine repairs the login proxy's URI scheme registration if needed and checks for
 * a required plugin update. It then authenticates, sets up the REST client, and checks the user,
 * the server version and the project list before loading the ribbon project list. It replaces the
 * BIM API service's shared cancellation token source at start and end, and logs the user out when
 * cancellation is seen between steps. A separate method checks whether a URL belongs to the BIM
 * service and shows a message box when it does not.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Exceptions;
using CalsaTo.Integrations.Common.Extensions;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Commands;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Common.UI
{
    public class SignInManager : ISignInManager
    {
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly ErrorHandingService _errorHandingService;
        private readonly IAppSettings _appSettings;
        private readonly IProcessService _processService;
        private readonly IHostApplicationService _hostApplicationService;
        private readonly IBimApiService _bimApiService;
        private readonly UIConnectionStateController _uiConnectionStateController;
        private readonly PluginUpdateService _pluginUpdateService;
        private readonly UpdateRequiredMessageService _updateRequiredMessageService;
        private readonly IBimServerInfoService _bimServerInfoService;
        private readonly AbstractApplicationUiService _abstractApplicationUiService;
        private readonly IDesignIssueDialogService _designIssueDialogService;
        private readonly IBimServerCapabilities _bimServerCapabilities;

        public SignInManager(IContainerProvider serviceProvider)
        {
            _bimApiService = serviceProvider.Resolve<IBimApiService>();
            _hostApplicationService = serviceProvider.Resolve<IHostApplicationService>();
            _appSettings = serviceProvider.Resolve<IAppSettings>();
            _applicationLoggingService = serviceProvider.Resolve<IApplicationLoggingService>();
            _uiConnectionStateController = serviceProvider.Resolve<UIConnectionStateController>();
            _pluginUpdateService = serviceProvider.Resolve<PluginUpdateService>();
            _updateRequiredMessageService = serviceProvider.Resolve<UpdateRequiredMessageService>();
            _processService = serviceProvider.Resolve<IProcessService>();
            _bimServerInfoService = serviceProvider.Resolve<IBimServerInfoService>();
            _errorHandingService = serviceProvider.Resolve<ErrorHandingService>();
            _abstractApplicationUiService = serviceProvider.Resolve<AbstractApplicationUiService>();
            _designIssueDialogService = serviceProvider.Resolve<IDesignIssueDialogService>();
            _bimServerCapabilities = serviceProvider.Resolve<IBimServerCapabilities>();
        }

        public async Task<bool> SignInAsync(string instanceUrl, CancellationToken cancellationToken)
        {
            var oAuthClientParameters = new OAuthClientParameters
            {
                AuthenticationServerTargetType = AuthenticationServerTargetType.AutodeskAuthServer,
                ClientId = "YOUR_CLIENT_ID",
                UsePkce = true,
                ResourceServerUri = instanceUrl
            };

            var oAuthClient = new OAuthClient(_processService, _appSettings, _applicationLoggingService,
                oAuthClientParameters, _hostApplicationService);

            return await InitiateLogin(oAuthClient, cancellationToken);
        }

        public async Task<bool> SsoSignInAsync(string email, string instanceUrl, CancellationToken cancellationToken)
        {
            // A blank e-mail returns false before any sign-in starts and before the shared token
            // source is touched.
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                // This throws OperationCanceledException straight to the caller, because it runs
                // before InitiateLogin's catch block, which would turn the cancellation into
                // false.
                cancellationToken.ThrowIfCancellationRequested();
            }

            var oAuthClientParameters = new OAuthClientParameters
            {
                AuthenticationServerTargetType = AuthenticationServerTargetType.OktaAuthServer,
                ClientId = "YOUR_CLIENT_ID",
                EMail = email,
                UsePkce = true,
                ResourceServerUri = instanceUrl
            };

            var oAuthClient = new OAuthClient(_processService, _appSettings, _applicationLoggingService,
                oAuthClientParameters, _hostApplicationService);

            return await InitiateLogin(oAuthClient, cancellationToken);
        }

        public async Task<bool> ScpLobbySignInAsync(string resourceServerUri,
            string scpLobbyAuthenticationServerUri, CancellationToken cancellationToken)
        {
            // Overrides are applied to the object returned by Clone, not to the object the
            // provider returned.
            var defaultScpLobbyParameters =
                (ScpLobbyParameters)ScpLobbyParametersProvider.GetScpLobbyParameters(
                    scpLobbyAuthenticationServerUri).Clone();

            var scpLobbySectionSettings = _appSettings.GetScpLobbySectionSettings();
            defaultScpLobbyParameters.OverrideParameters(scpLobbySectionSettings);

            _applicationLoggingService?.LogInformation(
                "SCP Lobby sign in parameters:\n" + defaultScpLobbyParameters.ToJsonSafe());

            var oAuthClientParameters = new OAuthClientParameters(defaultScpLobbyParameters);
            // The lobby parameters may already carry a resource server URI, and the caller's URI
            // fills it in only when that value is null or empty.
            if (string.IsNullOrEmpty(oAuthClientParameters.ResourceServerUri))
            {
                oAuthClientParameters.ResourceServerUri = resourceServerUri;
            }

            var oAuthClient = new OAuthClient(_processService, _appSettings, _applicationLoggingService,
                oAuthClientParameters, _hostApplicationService);

            return await InitiateLogin(oAuthClient, cancellationToken);
        }

        /// <summary>
        /// Returns true only after every step succeeds. It returns false for a required update, a
        /// missing user, or any cancellation, including an OperationCanceledException wrapped as
        /// the inner exception. It throws for other failures, such as a broken login proxy, failed
        /// authentication, an incompatible server version or an empty project list.
        /// </summary>
        private async Task<bool> InitiateLogin(OAuthClient oauthClient, CancellationToken cancellationToken)
        {
            try
            {
                // This check runs before any token or network work, so a broken login proxy
                // registration raises UserInfoException before the shared token source is
                // replaced.
                CheckAndTryFixLoginProxyRegistration();

                // Any call still running on the shared source is cancelled. The new source is
                // linked to the caller's token, so cancelling the caller also cancels service
                // calls that use the shared token.
                _bimApiService.CancellationTokenSource?.Cancel();
                _bimApiService.CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

                CheckCancellationToken(cancellationToken);

                // check the update
                var updateAvailability = await CommandHelper.CheckManifestAsync(_uiConnectionStateController, _pluginUpdateService);
                // Critical and mandatory updates stop sign-in with a message and a false result;
                // any other availability value lets login continue.
                if ((updateAvailability == UpdateAvailability.CriticalUpdate) || (updateAvailability == UpdateAvailability.MandatoryUpdate))
                {
                    _applicationLoggingService.LogInformation("Aborting login as update to the application plugin is required");
                    _updateRequiredMessageService.ShowRequiredMessage(_abstractApplicationUiService.MainWindow, updateAvailability);
                    return false;
                }

                var authenticator = _bimApiService.CreateAuthenticator(oauthClient, _applicationLoggingService);

                CheckCancellationToken(cancellationToken);

                await authenticator.SignInAsync(cancellationToken);

                // A non-success result becomes an OAuthException, which the cancellation filter
                // below does not match, so it reaches the caller.
                if (authenticator.AuthenticationResult != AuthenticationResultType.Success)
                {
                    throw new OAuthException($"Authentication error, result: '{authenticator.AuthenticationResult}'.");
                }

                _bimApiService.SetupRestClientWithAuthenticator(authenticator, _hostApplicationService, _appSettings, _applicationLoggingService);

                CheckCancellationToken(cancellationToken);

                var userInfo = await _bimApiService.ActivateAuthenticatedUser(cancellationToken);
                _applicationLoggingService.LogDebug("Initialised rest client with oauth authenticator. Executed current user info request");

                // A null user gives false without the logout that the version and project checks
                // below perform.
                if (userInfo == null)
                {
                    _applicationLoggingService.LogInformation(
                        $"Unable to fetch user. Authentication result {_bimApiService.AuthenticationResult}");
                    return false;
                }

                CheckCancellationToken(cancellationToken);
                await _bimServerInfoService.FillVersionInfo(cancellationToken);
                // On an incompatible server the user is logged out first, and the exception
                // carries the minimum version the server must meet.
                if (!_bimServerCapabilities.IsCompatibleVersion)
                {
                    Version bimServerCapabilitiesMinimalCompatibleVersion =
                        _bimServerCapabilities.MinimalCompatibleVersion;
                    var message =
                        $"Aborting login due to incompatibility with the version of the BIM service. The application plugin requires the BIM service version {bimServerCapabilitiesMinimalCompatibleVersion} or later.";
                    _applicationLoggingService.LogInformation(message);
                    _bimApiService.LogoutUser();

                    throw new BimVersionIncompatibleException(bimServerCapabilitiesMinimalCompatibleVersion, message);
                }

                CheckCancellationToken(cancellationToken);
                var projects = await _bimApiService.GetProjects(cancellationToken);
                _applicationLoggingService.LogDebug($"Fetched '{projects?.Count}' BIM enabled project(s)");

                string message2;
                // An empty project list logs the user out and throws
                // MissingBimEnabledProjectsException, so sign-in succeeds only when the user has
                // at least one project.
                if (projects.Count == 0)
                {
                    message2 = "Unable to locate projects for user.";
                    _applicationLoggingService.LogInformation(message2);
                    _bimApiService.LogoutUser();

                    throw new MissingBimEnabledProjectsException(message2);
                }

                // Retrieve project names since the event handler needs them
                CheckCancellationToken(cancellationToken);
                // This call uses the shared linked source's token rather than the caller's token,
                // but because the source is linked, cancelling the caller still cancels it.
                _uiConnectionStateController.AllProjects =
                    await _bimApiService.GetAllProjectsForRibbonProjectList(_bimApiService.CancellationTokenSource.Token);
                CheckCancellationToken(cancellationToken);

                _applicationLoggingService.LogInformation(
                    $"Calvarix instance: '{_bimApiService?.ResourceServerUri}'. BIM API version: '{_bimServerInfoService?.FullVersion}'");
                _applicationLoggingService.LogInformation($"User with id '{userInfo.userId}' signed in successfully");

                // After success, the linked source is cancelled and replaced with an unlinked one,
                // so later service calls no longer follow the caller's sign-in token.
                _bimApiService.CancellationTokenSource?.Cancel();
                _bimApiService.CancellationTokenSource = new CancellationTokenSource();

                return true;
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex.InnerException is OperationCanceledException)
            {
                // The filter also matches TaskCanceledException, which derives from
                // OperationCanceledException, and cancellations wrapped one level deep as the
                // inner exception; nothing here logs the user out.
                _applicationLoggingService.LogDebug(
                    $"{nameof(SignInManager)}.{nameof(InitiateLogin)}: sign in was canceled.\nException:\n{ex}");
                return false;
            }
        }

        /// <summary>
        /// Returns true when the service accepts the URL; otherwise it shows a message box and
        /// returns false. Cancellation and other errors also give false and are never rethrown.
        /// </summary>
        public async Task<bool> IsCalvarixHost(string url, CancellationToken cancellationToken)
        {
            try
            {
                // The shared source is replaced before validation, but the validation itself
                // receives the caller's token.
                _bimApiService.CancellationTokenSource = new CancellationTokenSource();
                var result = await _bimApiService.ValidateIsCalvarixHost(url, cancellationToken);
                if (result)
                {
                    return true;
                }

                _applicationLoggingService.LogInformation($"Invalid address entered: {url}");

                var parameters = new DialogParameters();
                // IntPtr.Zero passes no owner window handle to the dialog.
                parameters.Add("OwnerWindowHandle", IntPtr.Zero);
                parameters.Add(MessageBoxViewModel.TitleParameter, Resources.LOGIN_OTHER_NOT_CALVARIX_HOST_TITLE);
                parameters.Add(MessageBoxViewModel.MessageParameter, Resources.LOGIN_OTHER_NOT_CALVARIX_HOST_MESSAGE);

                _designIssueDialogService.ShowManagedDialog("MessageBoxView", parameters, null);
                return false;
            }
            catch (TaskCanceledException)
            {
                // Only TaskCanceledException is caught here; a plain OperationCanceledException
                // goes to the general error handler below instead.
                _bimApiService.CancellationTokenSource?.Cancel();
                _bimApiService.CancellationTokenSource = new CancellationTokenSource();
                return false;
            }
            catch (Exception ex)
            {
                _errorHandingService.HandleError(ex);
                return false;
            }
        }

        /// <summary>
        /// Throws UserInfoException when no URI scheme handler is registered (a null path) or when
        /// the registered executable file does not exist; otherwise it returns without doing
        /// anything.
        /// </summary>
        private void CheckLoginProxyRegistration()
        {
            string registeredExecutableFilePath = URISchemeUtils.GetRegisteredUriSchemeApplicationPath(_applicationLoggingService);
            if (registeredExecutableFilePath == null)
            {
                throw new UserInfoException(string.Format(Resources.ERROR_INSTALLATION_CORRUPTED_LOGIN_PROXY_REGISTRY_INVALID_TEMPLATE, "Calvarix Login Proxy"), Resources.ERROR_INSTALLATION_CORRUPTED_TITLE);
            }
            if (!File.Exists(registeredExecutableFilePath))
            {
                _applicationLoggingService?.LogError(null, $"Calvarix Login Proxy executable is not found: {registeredExecutableFilePath}");
                throw new UserInfoException(string.Format(Resources.ERROR_INSTALLATION_CORRUPTED_LOGIN_PROXY_CORRUPTED_TEMPLATE, "Calvarix Login Proxy"), Resources.ERROR_INSTALLATION_CORRUPTED_TITLE);
            }
        }

        /// <summary>
        /// Makes one repair attempt: if the registration check fails and the executable exists at
        /// the default path, that path is registered and checked again. Any failure of that second
        /// check goes to the caller. If the default file is also missing, the first exception is
        /// rethrown.
        /// </summary>
        private void CheckAndTryFixLoginProxyRegistration()
        {
            UserInfoException savedException = null;
            try
            {
                CheckLoginProxyRegistration();
            }
            catch (UserInfoException ex)
            {
                _applicationLoggingService?.LogWarning($"Error: '{ex.UserMessageTitle}. {ex.UserMessageText}'. Trying to recover...\nException: {ex}");
                savedException = ex;
            }
            if (savedException != null)
            {
                string defaultUriSchemeApplicationPath = URISchemeUtils.GetDefaultUriSchemeApplicationPath();
                if (!File.Exists(defaultUriSchemeApplicationPath))
                {
                    _applicationLoggingService?.LogError(null, $"Calvarix Login Proxy is not found in default path '{defaultUriSchemeApplicationPath}' and no registry entry");
                    // Throwing the saved exception object restarts its stack trace at this line.
                    throw savedException;
                }
                URISchemeUtils.RegisterUriScheme(defaultUriSchemeApplicationPath, _applicationLoggingService);
                CheckLoginProxyRegistration();
            }
        }

        /// <summary>
        /// Does nothing while the token is not cancelled. Otherwise it logs the user out through
        /// the BIM API service and throws OperationCanceledException, which InitiateLogin turns
        /// into a false result.
        /// </summary>
        private void CheckCancellationToken(CancellationToken cancellationToken)
        {
            if (!cancellationToken.IsCancellationRequested)
            {
                return;
            }

            _bimApiService.LogoutUser();

            cancellationToken.ThrowIfCancellationRequested();
        }
    }
}
