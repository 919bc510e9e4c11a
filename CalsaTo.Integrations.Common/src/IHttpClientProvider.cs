using System.Net.Http;

namespace CalsaTo.Integrations.Common
{
    public interface IHttpClientProvider
    {
        HttpClient GetClient();
    }
}
