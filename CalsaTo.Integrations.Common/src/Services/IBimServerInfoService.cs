/*
 * Exposes the server's version string and the asynchronous call that fills it in.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Common.Services
{
    public interface IBimServerInfoService
    {
        string FullVersion { get; }
        Task FillVersionInfo(CancellationToken cancellationToken);
    }
}
