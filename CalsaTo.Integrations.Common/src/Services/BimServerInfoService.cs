/*
 * Fetches the server's version endpoint through the signed-in REST client and caches the version
 * string, the parsed version and the orthographic-viewpoint flag. The compatibility and capability
 * members only read that cache, so they stay false until FillVersionInfo has completed
 * successfully.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Exceptions;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// The version and capabilities of the server the user signed in to.
    /// </summary>
    public class BimServerInfoService : IBimServerInfoService, IBimServerCapabilities
    {
        private readonly IBimApiService _bimApiService;
        private Version _version;
        private bool _orthographicViewpoints;

        public BimServerInfoService(IBimApiService bimApiService)
        {
            _bimApiService = bimApiService;
        }

        public string FullVersion { get; private set; }
        public Version MinimalCompatibleVersion { get; } = new Version(5, 0);
        /// <summary>
        /// A version string that does not parse leaves _version null, so "5.2" counts as compatible
        /// but "dev" does not.
        /// </summary>
        public bool IsCompatibleVersion => _version != null && _version >= MinimalCompatibleVersion;

        public bool OrthographicEnabled() => _orthographicViewpoints;

        public async Task FillVersionInfo(CancellationToken cancellationToken)
        {
            // A null RestClient means no one is signed in; the status code 0 marks that no request
            // was sent.
            var client = _bimApiService.RestClient ?? throw new BIMClientException("Not signed in to Calvarix", 0);
            var response = await client.ExecuteAsync(new RestRequest("api/v1/version"), cancellationToken).ConfigureAwait(false);
            // Checked again after the await, so a cancelled call throws before any cached value is
            // replaced.
            cancellationToken.ThrowIfCancellationRequested();
            if (!response.IsSuccessful)
            {
                throw new BIMClientException($"The server version could not be read ({(int)response.StatusCode})", response.StatusCode);
            }

            var info = JObject.Parse(response.Content);
            FullVersion = (string)info["version"];
            _version = Version.TryParse(FullVersion, out var version) ? version : null;
            // A missing capabilities object, a missing flag or a null value all count as false.
            _orthographicViewpoints = (bool?)info["capabilities"]?["orthographicViewpoints"] == true;
        }
    }
}
