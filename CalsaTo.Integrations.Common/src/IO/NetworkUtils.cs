using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;

namespace CalsaTo.Integrations.Common.IO
{
    public static class NetworkUtils
    {
        /// <summary>
        /// Opens URLs in the user's browser.
        /// </summary>
        public static IProcessService BrowserProcessService { get; set; } = new ProcessService();

        /// <summary>
        /// Listens on listenPrefix, opens openUrl in the browser and waits for the browser's request to the
        /// prefix, which is answered with browserResponseText. Returns that request's context.
        /// </summary>
        public static async Task<HttpListenerContext> OpenWebBrowserAndListenAsync(string openUrl, string listenPrefix,
            string browserResponseText, IApplicationLoggingService logger, CancellationToken cancellationToken)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(listenPrefix);
            listener.Start();
            try
            {
                using (cancellationToken.Register(() => listener.Close()))
                {
                    logger?.LogInformation($"Opening the browser at {openUrl}, waiting for its answer on {listenPrefix}");
                    BrowserProcessService.LaunchUrl(openUrl);

                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync().ConfigureAwait(false);
                    }
                    catch (Exception ex) when (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException("Waiting for the browser canceled", ex, cancellationToken);
                    }

                    logger?.LogDebug($"Browser answered: {context.Request.Url}");
                    var bytes = Encoding.UTF8.GetBytes(browserResponseText ?? string.Empty);
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return context;
                }
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>
        /// The value of the query parameter, or null when the URI has none of that name.
        /// </summary>
        public static string GetQueryParameterValue(Uri uri, string name)
        {
            return HttpUtility.ParseQueryString(uri.Query)[name];
        }

        /// <summary>
        /// The value of the query parameter; throws ArgumentException with errorMessage when it is missing.
        /// </summary>
        public static string GetQueryParameterValue(Uri uri, string name, string errorMessage)
        {
            return GetQueryParameterValue(uri, name) ?? throw new ArgumentException(errorMessage, nameof(uri));
        }
    }
}
