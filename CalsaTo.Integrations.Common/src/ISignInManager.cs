using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Signs the user in to a Calvarix instance by one of the login routes, and checks that an
    /// address is a Calvarix host.
    /// </summary>
    public interface ISignInManager
    {
        Task<bool> SignInAsync(string instanceUrl, CancellationToken cancellationToken);

        Task<bool> SsoSignInAsync(string email, string instanceUrl, CancellationToken cancellationToken);

        Task<bool> ScpLobbySignInAsync(string resourceServerUri, string scpLobbyAuthenticationServerUri, CancellationToken cancellationToken);

        Task<bool> IsCalvarixHost(string url, CancellationToken cancellationToken);
    }
}
