/*
 * Connects the shared BIM API service to DocumentsApiClient. GetDocumentsApiClient builds a client
 * for the resource server's host with the current token, a logger and RefreshAccessTokenInfoAsync
 * as its refresher, so the client can get a new token through the service's OAuth2 authenticator.
 * Token details are turned into AccessTokenInfo by serializing and deserializing through JSON.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.OpenCde.Core;
using CalsaTo.Integrations.OpenCde.Dto;
using Newtonsoft.Json;
using Prism.Ioc;
using System;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.OpenCde.Workflows
{
  using static Common.Extensions.BimApiServiceExtension;
  
  public class DocumentsApiHelper
  {
    private readonly IContainerProvider _containerProvider;

    private readonly IBimApiService _bimApiService;
    private readonly IApplicationLoggingService _logger;

    public DocumentsApiHelper(IContainerProvider containerProvider)
    {
      _containerProvider = containerProvider;

      _bimApiService = containerProvider.Resolve<IBimApiService>();
      _logger = containerProvider.Resolve<IApplicationLoggingService>();
    }

    /// <summary>
    /// Passing the details through JSON maps the service's token object onto the snake_case keys
    /// AccessTokenInfo expects; it reads the service's current details on each call.
    /// </summary>
    private AccessTokenInfo GetAccessTokenInfo()
    {
      var jsonString = JsonConvert.SerializeObject(_bimApiService.GetAccessTokenDetails());
      var accessTokenNode = JsonConvert.DeserializeObject<AccessTokenInfo>(jsonString);
      return accessTokenNode;
    }

    /// <summary>
    /// The passed-in info is not read: the token is refreshed through the authenticator and read
    /// again from the service. Throws ArgumentException when no CalvarixOAuth2Authenticator is set.
    /// </summary>
    public async Task<AccessTokenInfo> RefreshAccessTokenInfoAsync(AccessTokenInfo accessTokenInfo)
    {
      var authenticator = _bimApiService?.RestClient?.Options.Authenticator as CalvarixOAuth2Authenticator;
      if (authenticator == null)
        throw new ArgumentException("Can't refresh access token");

      try
      {
        await authenticator.RefreshAccessTokenAsync().ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        // A failure the extension accepts for retry is swallowed and the current token is still
        // returned; any other failure is rethrown.
        var shouldRetry = CheckIgnoreAccessTokenRefreshFailureForRetry(ex, _logger);
        if (!shouldRetry)
          throw;
      }
      return GetAccessTokenInfo();
    }

    public DocumentsApiClient GetDocumentsApiClient()
    {
      // The client gets only the host name of ResourceServerUri; the scheme, port and path are
      // dropped.
      var docApiClient = new DocumentsApiClient(new Uri(_bimApiService.ResourceServerUri).Host)
      {
        AccessTokenInfo = GetAccessTokenInfo(),
        AccessTokenRefresherAsync = RefreshAccessTokenInfoAsync,
        Logger = _containerProvider.Resolve<IApplicationLoggingService>()
      };

      return docApiClient;
    }

    /// <summary>
    /// Reads the selected project id from app settings on each call; the importer uses it as the
    /// starting server context.
    /// </summary>
    public long GetCurrentProjectId()
    {
      var appSettings = _containerProvider.Resolve<IAppSettings>();

      return appSettings.SelectedProjectId;
    }
  }
}
