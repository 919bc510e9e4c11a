using System;
using System.Net;

namespace CalsaTo.Integrations.Common.IO
{
    /// <summary>
    /// A WebClient whose request and response steps can be called one by one. Redirects are not followed, so
    /// the caller sees them.
    /// </summary>
    public class WebClientExtended : WebClient
    {
        public new WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request is HttpWebRequest httpWebRequest)
            {
                httpWebRequest.AllowAutoRedirect = false;
            }

            return request;
        }

        public new WebResponse GetWebResponse(WebRequest request)
        {
            return base.GetWebResponse(request);
        }
    }
}
