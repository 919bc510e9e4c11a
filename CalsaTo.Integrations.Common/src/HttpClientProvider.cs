/*
 * Every GetClient call on one provider returns the same HttpClient, created along with that
 * instance.
 */
using System.Net.Http;

namespace CalsaTo.Integrations.Common
{
    public class HttpClientProvider : IHttpClientProvider
    {
        readonly HttpClient _client = new HttpClient();

        public HttpClient GetClient()
        {
            return _client;
        }
    }
}
