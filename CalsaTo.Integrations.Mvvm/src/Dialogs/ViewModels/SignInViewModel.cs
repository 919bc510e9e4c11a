using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Dialogs.ViewModels;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;

/// <summary>
/// The "SignInView" dialog: signs in through the "ISignInManager" parameter to a configured server
/// address or a typed one (checked first to be a Calvarix host), by SSO when an e-mail is given.
/// It closes with OK once signed in; a failed sign-in leaves it open.
/// </summary>
public class SignInViewModel : DialogViewModel
{
    private readonly ErrorHandingService _errorHandingService;
    private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
    private ISignInManager _signInManager;
    private string _serverAddress;
    private string _email;
    private bool _isBusy;

    public SignInViewModel(IAppSettings appSettings, ErrorHandingService errorHandingService) : base("Sign in")
    {
        _errorHandingService = errorHandingService;
        ServerAddresses = appSettings.PluginDataSources.Select(s => s.InstanceUrl).ToList();
        ServerAddress = appSettings.PluginDataSources
            .FirstOrDefault(s => s.Name == appSettings.SelectedPluginDataSourceName)?.InstanceUrl;
        SignInCommand = new DelegateCommand(SignIn, () => !IsBusy && !string.IsNullOrWhiteSpace(ServerAddress))
            .ObservesProperty(() => IsBusy).ObservesProperty(() => ServerAddress);
    }

    public List<string> ServerAddresses { get; }

    public string ServerAddress
    {
        get => _serverAddress;
        set => SetProperty(ref _serverAddress, value);
    }

    /// <summary>
    /// Optional; given, the sign-in goes through SSO.
    /// </summary>
    public string Email
    {
        get => _email;
        set => SetProperty(ref _email, value);
    }

    public bool IsBusy
    {
        get => _isBusy;
        private set => SetProperty(ref _isBusy, value);
    }

    public DelegateCommand SignInCommand { get; }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        _signInManager = parameters.GetValue<ISignInManager>("ISignInManager");
    }

    /// <summary>
    /// Closing, by Cancel or the window, cancels a sign-in in progress.
    /// </summary>
    public override void OnDialogClosed()
    {
        _cancellation.Cancel();
    }

    private async void SignIn()
    {
        IsBusy = true;
        try
        {
            var url = ServerAddress.Trim();
            var token = _cancellation.Token;
            // Only an address the user typed is checked first.
            if (!ServerAddresses.Contains(url) && !await _signInManager.IsCalvarixHost(url, token))
            {
                return;
            }

            var signedIn = string.IsNullOrWhiteSpace(Email)
                ? await _signInManager.SignInAsync(url, token)
                : await _signInManager.SsoSignInAsync(Email.Trim(), url, token);
            if (signedIn)
            {
                Close(new DialogResult(ButtonResult.OK));
            }
        }
        catch (Exception ex)
        {
            _errorHandingService.HandleError(ex);
        }
        finally
        {
            IsBusy = false;
        }
    }
}
