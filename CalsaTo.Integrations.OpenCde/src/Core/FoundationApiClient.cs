using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.OpenCde.Dto;

namespace CalsaTo.Integrations.OpenCde.Core
{
    /// <summary>
    /// OpenCDE Foundation API client: discovers the APIs the server offers.
    /// </summary>
    public class FoundationApiClient : ApiClientBase
    {
        public FoundationApiClient(string host) : base(host)
        {
        }

        public async Task<R30VersionsDto> GetFoundationVersionsAsync(CancellationToken cancellationToken = default)
        {
            return await GetDtoAsync<R30VersionsDto>("/foundation/versions", cancellationToken).ConfigureAwait(false);
        }
    }
}
