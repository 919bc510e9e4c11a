using System;
using System.Net;

namespace CalsaTo.Integrations.Common.Exceptions
{
    /// <summary>
    /// A Calvarix API request that failed: the server's status (0 when none came back) and message.
    /// </summary>
    public class BIMClientException : Exception
    {
        public BIMClientException(string message, HttpStatusCode statusCode, Exception innerException = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
