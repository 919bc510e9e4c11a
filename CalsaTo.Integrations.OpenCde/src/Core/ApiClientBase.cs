/*
 * Sends HTTP requests and turns their JSON responses into objects. The typed helpers (GetDtoAsync,
 * PostDtoAsync and their User* variants) go through SendAsync, which packs the content into a
 * BinarySendParameters. PolyBinarySendAsync wraps the send in a Polly retry policy, and
 * BinarySendAsync makes one WebClient-based attempt. Shared mutable state is the volatile
 * AccessTokenInfo, which is read on each attempt and replaced by AccessTokenRefresherAsync when a
 * retry follows a 401 or 403. The retry wrapper records the request and response stream positions
 * before the first attempt and rewinds both before every retry. Responses outside 200–399 end in
 * OpenCdeException, and cancellation aborts the request and surfaces as
 * OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.IO;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.OpenCde.Dto;
using CalsaTo.Integrations.OpenCde.Dto.Documents;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;


namespace CalsaTo.Integrations.OpenCde.Core
{
    public class ApiClientBase
    {
        /// <summary>
        /// Field initializers below format both local URLs with this port before the constructor
        /// body runs.
        /// </summary>
        protected const int _callbackHttpPort = 8087;
        protected readonly string _host;
        /// <summary>
        /// Volatile so that a token replaced by the retry callback is seen by the next attempt; the
        /// whole object is swapped, never edited in place.
        /// </summary>
        private volatile AccessTokenInfo _accessTokenInfo;
        
        /// <summary>
        /// 81920 bytes, used as the copy buffer for both the request upload and the response
        /// download.
        /// </summary>
        private const int _streamBufferSize = 81920;
        /// <summary>
        /// 60 000 ms, handed to IOUtils.CopyStreamAsync together with a callback that aborts the
        /// request.
        /// </summary>
        private const int _maxBufferTransmissionTime = 60 * 1000; // 1 min
        
        protected static readonly string _oAuthRedirectTemplate = @"http://localhost:{0}/3rdparty/oauth/redirect";
        protected static readonly string _cdeCallbackUrlTemplate = @"http://localhost:{0}/3rdparty/oauth/redirect";
        
        protected string _oAuthRedirectUrl = string.Format(_oAuthRedirectTemplate, _callbackHttpPort);
        protected string _cdeCallbackUrl = string.Format(_cdeCallbackUrlTemplate, _callbackHttpPort);

        /// <summary>
        /// BinarySendAsync compares header names to this value case-insensitively and routes a
        /// match to HttpWebRequest.ContentLength instead of the header collection.
        /// </summary>
        private readonly string _contentLengthHeaderName = "Content-Length";
        protected Uri GetBaseUri()
        {
            return _host != null ? new Uri(@"https://" + _host) : null;
        }

        /// <summary>
        /// Read by BinarySendAsync on each attempt when SendAccessToken is set. The retry callback
        /// overwrites it after a 401 or 403.
        /// </summary>
        public AccessTokenInfo AccessTokenInfo
        {
            get => _accessTokenInfo;
            set => _accessTokenInfo = value;
        }

        /// <summary>
        /// When true after construction, the constructor swaps _oAuthRedirectUrl and
        /// _cdeCallbackUrl to fixed local addresses.
        /// </summary>
        public bool UseHackDevLocalEnvironment { get; }

        /// <summary>
        /// Receives the current token and returns its replacement during a retry after 401/403.
        /// When this is null, retries resend the same token.
        /// </summary>
        public Func<AccessTokenInfo, Task<AccessTokenInfo>> AccessTokenRefresherAsync { get; set; }

        // Logging
        public virtual IApplicationLoggingService Logger { get; set; }
        
        /// <summary>
        /// Gates DiagnosticsLog. The constructor turns it on when the OpenCDEProto development
        /// feature is enabled.
        /// </summary>
        public bool DiagnosticsLogEnabled { get; set; }
        
        /// <summary>
        /// Counts retries after the first attempt. The default 5 allows up to six sends, waiting 2,
        /// 4, 8, 16 and 32 seconds between them (62 s in total).
        /// </summary>
        public int SendDataRetryCount { get; set; } = 5;

        /// <summary>
        /// One instance is passed through every retry attempt. Callers fill the request fields, and
        /// BinarySendAsync writes the output fields, which therefore describe the last attempt that
        /// got a response.
        /// </summary>
        protected class BinarySendParameters
        {
            public string RequestUri;                     // Request domain relative URI
            public HttpMethod HttpMethod;                 // Request HTTP method name
            public bool                 SendAccessToken;  // Send access token or not

            // Input data
            public Stream UserRequestStream;              // Stream to get request body data from

            // Output data
            public Stream UserResponseStream;             // Stream to put response body data into
            /// <summary>
            /// Passed through to IOUtils.CopyStreamAsync while the response body is copied.
            /// </summary>
            public Action<long> UserResponseStreamTransferredDataHandler;
            /// <summary>
            /// When set and the status is 3xx, the body is not copied into UserResponseStream; only
            /// a debug message is logged.
            /// </summary>
            public Boolean IgnoreResponseStreamOnRedirectResponse;

            // Additional options
            public Headers AdditionalRequestHeaders;     // Additional request headers (not 'Accept' and 'Content-Type', 
            // which are managed via other properties)
            public string SendDataCancelMessage;          // Cancel message to throw WebException on sending data cancellation 

            // Output only, valid for completed only - not canceled and not failed requests:
            public HttpStatusCode ResponseStatusCode;     // Http status code parsed from response ("Status" header)
            /// <summary>
            /// SendAsync uses this to pick the decoder; null or empty falls back to StreamReader's
            /// default.
            /// </summary>
            public string ResponseCharacterSet;           // Response character set
            public Headers ResponseHeaders;              // Response headers (all)
        }
     
        public ApiClientBase(string host)
        {
            // An empty host is rejected here so that GetBaseUri and relative request URIs always
            // have a base.
            if (string.IsNullOrEmpty(host))
            {
                throw new ArgumentException(@"Host is not specified", nameof(host));
            }
            _host = host;
            
            // Local URLs are switched only when this is set and the host is exactly
            // "calvarix.localhost".
            UseHackDevLocalEnvironment = UseHackDevLocalEnvironment && host == "calvarix.localhost";            
            if (UseHackDevLocalEnvironment)
            {
                _oAuthRedirectUrl = @"https://localhost:8087/3rdparty/oauth/redirect";
                _cdeCallbackUrl = @"http://localhost:10445/Callback";
            }

            // The OpenCDEProto development feature forces verbose request logging on.
            if (DevelopmentFeaturesEnabledState.IsFeatureEnabled(DevelopmentFeatures.OpenCDEProto))
            {
                DiagnosticsLogEnabled = true;
            }
        }
        
        protected void DiagnosticsLog(string message)
        {
            // Messages go to Logger at verbose level only when the flag is on and a logger is set;
            // otherwise they are dropped.
            if (DiagnosticsLogEnabled)
            {
                Logger?.LogVerbose(message);
            }
        }

        /// <summary>
        /// Same as SendAsync but always sends the bearer token. If AccessTokenInfo has no token,
        /// BinarySendAsync throws InvalidOperationException, which the retry policy does not
        /// handle.
        /// </summary>
        protected async Task<Dto> UserSendAsync<Dto>(           string requestUri,
                                                                HttpMethod httpMethod,
                                                                HttpContent content = null,
                                                                CancellationToken cancellationToken = default(CancellationToken))
        {
            return await SendAsync<Dto>(requestUri, httpMethod, content, sendAccessToken: true, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        
        // Note: last parameter was added to be backward compatible with existing calls of the method
        protected async Task<Dto> SendAsync<Dto>(               string requestUri,
                                                                HttpMethod httpMethod,
                                                                HttpContent content = null,
                                                                bool sendAccessToken = false,
                                                                CancellationToken cancellationToken = default(CancellationToken))
        {
            // SendAsync checks this first, so a GET with a body fails before any network work. It
            // then copies the content headers, adds Content-Length, buffers the response in
            // memory, decodes it with the response charset and deserializes it.
            if (httpMethod == HttpMethod.Get && content != null)
            {
                throw new ArgumentException(
                    $@"{nameof(content)} should be null for {HttpMethod.Get} HTTP method");
            }

            var parameters = new BinarySendParameters
            {
                RequestUri = requestUri,
                SendAccessToken = sendAccessToken,
                HttpMethod = httpMethod,
                AdditionalRequestHeaders = new Headers {Values = new List<HeaderValue>()}
            };

            HeaderValue contentLengthHeader;
            
            if (content != null)
            {
                // Each content header, such as Content-Type, is copied, and multiple values are
                // joined with ", ". BinarySendAsync adds them to the WebClient headers.
                foreach (var httpHeader in content.Headers)
                {
                    var name = httpHeader.Key;
                    var value = string.Join(@", ", httpHeader.Value);
                    
                    var header = new HeaderValue(name, value);
                    parameters.AdditionalRequestHeaders.Values.Add(header);
                }
                
                // If the content cannot compute its length, ContentLength is null and the value
                // becomes an empty string. BinarySendAsync then rejects it with
                // InvalidOperationException.
                contentLengthHeader =
                    new HeaderValue(_contentLengthHeaderName, content.Headers.ContentLength.ToString());

                // This stream is what a retry rewinds; if it cannot seek, the retry callback
                // throws instead of resending.
                parameters.UserRequestStream = await content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            else
            {
                // Without content, Content-Length is still sent as 0, including on GET requests.
                contentLengthHeader =
                    new HeaderValue(_contentLengthHeaderName, @"0");
            }

            parameters.AdditionalRequestHeaders.Values.Add(contentLengthHeader);
            
            // A MemoryStream can seek, so the retry wrapper can rewind it to position 0 before
            // each new attempt.
            var responseStream = new MemoryStream();
            parameters.UserResponseStream = responseStream;

            await PolyBinarySendAsync(parameters, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            await responseStream.FlushAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // The send left the position at the end of the written body; reading starts again from
            // the start.
            responseStream.Position = 0;
            string json = null;
            // An empty body leaves json null, so the method returns default(Dto), which is null
            // for reference types.
            if (responseStream.Length != 0)
            {
                StreamReader reader;
                if (!string.IsNullOrEmpty(parameters.ResponseCharacterSet))
                {
                    // Encoding.GetEncoding throws ArgumentException for an unknown charset name,
                    // after the request has already succeeded.
                    var encoding = Encoding.GetEncoding(parameters.ResponseCharacterSet);
                    reader = new StreamReader(responseStream, encoding);
                }
                else
                {
                    // No charset: StreamReader reads as UTF-8 and detects a byte-order mark if
                    // present.
                    reader = new StreamReader(responseStream);
                }

                json = await reader.ReadToEndAsync().ConfigureAwait(continueOnCapturedContext: false);
            }

            // An empty string also yields default(Dto) rather than a deserialization attempt.
            return string.IsNullOrEmpty(json)
                ? default
                : JsonConvert.DeserializeObject<Dto>(json);
        }

        protected static bool IsHttpSuccessStatusCode(HttpStatusCode statusCode)
        {
            // Inclusive range: 200 and 299 count as success, 300 does not.
            return (int)statusCode >= 200
                   && (int)statusCode <= 299;
        }
        
        protected static bool IsHttpRedirectStatusCode(HttpStatusCode statusCode)
        {
            // BinarySendAsync accepts these like successes, so a 3xx never raises
            // OpenCdeException.
            return (int)statusCode >= 300
                   && (int)statusCode <= 399;
        }

        private static void ThrowOnBinarySendCancelled(Exception innerException, string errorMessage)
        {
            // A null cancel message falls back to a fixed text; the original exception is kept as
            // the inner exception.
            errorMessage = errorMessage ?? "Sending data canceled";
            throw new OperationCanceledException(errorMessage, innerException);
        }

        /// <summary>
        /// True only for a ProtocolError whose response is 401 or 403. This both triggers a token
        /// refresh on retry and keeps these codes out of the 4xx pass-through in BinarySendAsync,
        /// so they surface as WebException and are retried.
        /// </summary>
        private bool IsAccessTokenInfoRefreshSuggestedOnRetry(WebException ex)
        {
            // Suggest access token refresh in case of 401 and 403 access denied server errors
            if (ex.Status != WebExceptionStatus.ProtocolError)
            {
                return false;
            }
    
            var httpResponse = ex.Response as HttpWebResponse;
            if (httpResponse?.StatusCode != HttpStatusCode.Unauthorized 
                && httpResponse?.StatusCode != HttpStatusCode.Forbidden)
            {
                return false;
            }

            return true;
        }
        
        protected async Task PolyBinarySendAsync(BinarySendParameters args,
                                                                CancellationToken cancellationToken = default(CancellationToken))
        {
            // Positions are captured once, before the first attempt; non-seekable streams get null
            // and cannot be rewound later.
            var requestStreamPos = args.UserRequestStream?.CanSeek == true
                ? (long?)args.UserRequestStream.Position
                : null;
            var responseStreamPos = args.UserResponseStream?.CanSeek == true
                ? (long?)args.UserResponseStream.Position
                : null;


            // Only WebException and IOException are retried. OpenCdeException,
            // InvalidOperationException and OperationCanceledException end the call on the first
            // occurrence.
            var retryPolicy = Policy
                .Handle<WebException>()
                .Or<IOException>()
                .WaitAndRetryAsync(
                    SendDataRetryCount,
                    retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                    async (exception, duration, attempt, context) =>
                    {
                        Logger?.LogInformation($@"Retry failed request to '{args.RequestUri}', {nameof(attempt)}: {attempt}");

                        // The refresh runs before the streams are rewound, so the next attempt
                        // reads the new token from AccessTokenInfo.
                        if (exception is WebException webException 
                            && IsAccessTokenInfoRefreshSuggestedOnRetry(webException) 
                            && AccessTokenRefresherAsync != null)
                        {
                            AccessTokenInfo = await AccessTokenRefresherAsync(AccessTokenInfo);
                        }
                        
                        if (args.UserRequestStream != null)
                        {
                            // Throwing here, inside the retry callback, stops further retries and
                            // propagates to the caller.
                            if (!args.UserRequestStream.CanSeek)
                            {
                                throw new InvalidOperationException(@"Can't retry request stream data sending");
                            }
                            // requestStreamPos is non-null here because CanSeek was true when
                            // positions were captured.
                            args.UserRequestStream.Seek(requestStreamPos!.Value, SeekOrigin.Begin);
                        }
                        
                        if (args.UserResponseStream != null)
                        {
                            if (!args.UserResponseStream.CanSeek)
                            {
                                throw new InvalidOperationException(@"Can't retry response stream data sending");
                            }
                            // Rewinding means the next attempt writes its body over the bytes left
                            // by the failed attempt.
                            args.UserResponseStream.Seek(responseStreamPos!.Value, SeekOrigin.Begin);
                        }
                    });
            
            // The token reaches each attempt and also cancels the waits between retries.
            await retryPolicy.ExecuteAsync(async cToken =>
            {
                await BinarySendAsync(args, cToken);
            }, cancellationToken);
        }
                    
        /// <summary>
        /// Makes one attempt. Headers and the access token are applied, the body is uploaded, the
        /// response is read into args, and any status outside 200–399 becomes OpenCdeException.
        /// </summary>
        private async Task BinarySendAsync(BinarySendParameters args,
                                                                CancellationToken cancellationToken = default(CancellationToken))
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            // A fresh client per attempt ensures headers from an earlier attempt, including an old
            // Authorization value, are not carried over.
            var webClient = new WebClientExtended();
            bool cancelled = false;

            // Content-Length is default behavior for .NET casting exception
            string requestContentLengthHeaderStringValue = null;
            
            if (args.AdditionalRequestHeaders?.Values != null)
            {
                foreach (var header in args.AdditionalRequestHeaders.Values)
                {
                    // Accept, Content-Type, and Content-Length headers are managed via separate WebRequest properties or internally 
                    if (string.Equals(header.Name,_contentLengthHeaderName, StringComparison.OrdinalIgnoreCase))
                    {
                        // A second Content-Length entry, in any letter case, is rejected rather
                        // than silently replacing the first.
                        if (requestContentLengthHeaderStringValue != null)
                        {
                            throw new InvalidOperationException(
                                $@"Trying to setup '{_contentLengthHeaderName}' header to value '{header.Value}' " +
                                $@"which is already setup to '{requestContentLengthHeaderStringValue}'");
                        }

                        requestContentLengthHeaderStringValue = header.Value;
                    }
                    else
                    {
                        // All other headers, including Content-Type copied from HttpContent, go
                        // into the WebClient header collection.
                        webClient.Headers.Add(header.Name, header.Value);
                    }
                }
            }

            if (args.SendAccessToken)
            {
                // Read per attempt, so a token refreshed in the retry callback is used on the next
                // try.
                var accessToken = AccessTokenInfo?.AccessToken;
                if (accessToken == null)
                {
                    throw new InvalidOperationException(@"Access token is not specified");
                }

                webClient.Headers.Add("Authorization", @"Bearer " + accessToken);
            } 
            
            var uri = GetBaseUri() != null ? new Uri(GetBaseUri(), args.RequestUri) : new Uri(args.RequestUri);
            
            DiagnosticsLog($@"Http {args.HttpMethod} request: {uri}");
            
            System.Net.HttpWebRequest request = (HttpWebRequest)webClient.GetWebRequest(uri);

            if (requestContentLengthHeaderStringValue != null)
            {
                // An empty or non-numeric value, e.g. from content with an unknown length, fails
                // here with InvalidOperationException.
                if (!long.TryParse(requestContentLengthHeaderStringValue, out var contentLength))
                {
                    throw new InvalidOperationException($@"Invalid value for Content-Length header to value {requestContentLengthHeaderStringValue}");
                }

                request.ContentLength = contentLength;
            }
            
            // Cancellation sets the flag and aborts the request, so a pending call fails with
            // WebException or ObjectDisposedException. The catch blocks below turn those into
            // OperationCanceledException. Disposing the registration stops later cancellations
            // from aborting.
            using (var cancellationTokenRegistration = cancellationToken.Register(() =>
            {
                cancelled = true;
                request.Abort();
            }))
            {
                try
                {
                    // The method must be set before GetRequestStream is called.
                    request.Method = args.HttpMethod.ToString();
                    
                    if (args.UserRequestStream != null)
                    {
                        // Disposing the request stream completes the body before the response is
                        // requested.
                        using (var requestStream = request.GetRequestStream())
                        {
                            await args.UserRequestStream.CopyToAsync(requestStream, _streamBufferSize, cancellationToken).ConfigureAwait(false);
                        }
                    }

                    // GetWebResponse blocks, so it runs on the thread pool. The token only keeps
                    // the task from starting if cancellation has already happened.
                    var response = (HttpWebResponse) await Task.Run(() =>
                    {
                        try
                        {
                            // A 4xx response other than 401/403 is returned instead of thrown, so
                            // it skips the retry policy and reaches the status check below as
                            // OpenCdeException. A 5xx response stays a WebException and is
                            // retried.
                            return webClient.GetWebResponse(request);
                        }
                        catch (WebException ex) when (ex.Status == WebExceptionStatus.ProtocolError
                                                      && ex.Response is HttpWebResponse errorResponse
                                                      && (int)errorResponse.StatusCode >= 400
                                                      && (int)errorResponse.StatusCode <= 499
                                                      && !IsAccessTokenInfoRefreshSuggestedOnRetry(ex))
                        {
                            // Client errors other than 401 and 403 are handled by the status check below.
                            return ex.Response;
                        }
                    }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                    using (response)
                    {
                        if (args.UserResponseStream != null)
                        {
                            // This branch leaves UserResponseStream untouched for a 3xx response,
                            // so SendAsync sees an empty body and returns default.
                            if (IsHttpRedirectStatusCode(response.StatusCode) && args.IgnoreResponseStreamOnRedirectResponse)
                            {
                                Logger?.LogDebug($"Non-empty response body returned for redirect URI, ignored.\n" +
                                                 $"HTTP response status code: {(int)response.StatusCode}\n" +
                                                 $"URI: {uri}");
                            }
                            else
                            {
                                using (var responseStream = response.GetResponseStream())
                                {
                                    // Error bodies are copied too, since this runs before the
                                    // status check.
                                    await IOUtils.CopyStreamAsync(responseStream, args.UserResponseStream,
                                        args.UserResponseStreamTransferredDataHandler, cancellationToken,
                                        _streamBufferSize,
                                        _maxBufferTransmissionTime, () => request.Abort()).ConfigureAwait(continueOnCapturedContext: false);
                                }
                            }
                        }

                        // Output fields are written only after the body copy succeeds; an
                        // exception earlier leaves the values from any previous attempt.
                        args.ResponseStatusCode = response.StatusCode;
                        args.ResponseCharacterSet = response.CharacterSet;
                        args.ResponseHeaders = new Headers {Values = new List<HeaderValue>()};
                        var webHeaders = response.Headers;
                        // WebHeaderCollection enumerates header names as strings, and its indexer
                        // returns all values for a name as one comma-separated string.
                        foreach (var key in webHeaders)    
                        {
                            var value = webHeaders[(string)key];
                            var header = new HeaderValue((string)key, value);
                            args.ResponseHeaders.Values.Add(header);
                        }

                        // OpenCdeException is outside the retry policy's handled types, so a 4xx
                        // ends the whole send at once.
                        if (!IsHttpSuccessStatusCode(response.StatusCode) && !IsHttpRedirectStatusCode(response.StatusCode))
                        {
                            throw new OpenCdeException($@"Error handling {args.HttpMethod}-request {args.RequestUri}: " + 
                                                       $@"{(int)response.StatusCode} {response.StatusCode}");
                        }
                    }
                }
                catch (WebException ex) when (cancelled)
                {
                    // Only WebExceptions caused by the abort are converted; other WebExceptions
                    // propagate to the retry policy.
                    ThrowOnBinarySendCancelled(ex, args.SendDataCancelMessage);
                }
                catch (ObjectDisposedException ex)
                {
                    // Without cancellation the exception is rethrown as is;
                    // ObjectDisposedException is not in the retry policy, so it is not retried.
                    if (cancelled)
                    {
                        ThrowOnBinarySendCancelled(ex, args.SendDataCancelMessage);
                    }
                
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Make an HTTP GET
        /// </summary>
        protected async Task<Dto> GetDtoAsync<Dto>(string requestUri, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Sends no Authorization header.
            return await SendAsync<Dto>(requestUri, HttpMethod.Get, null, false, cancellationToken).ConfigureAwait(continueOnCapturedContext:false);
        }
        
        /// <summary>
        /// Make an HTTP POST
        /// </summary>
        protected async Task<Dto> PostDtoAsync<Dto>(string requestUri, HttpContent content, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Sends no Authorization header; the content's own headers and length are sent with
            // the request.
            return await SendAsync<Dto>(requestUri, HttpMethod.Post, content, false, cancellationToken).ConfigureAwait(continueOnCapturedContext:false);
        }

        protected async Task<Dto> UserGetDtoAsync<Dto>(string requestUri, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Requires AccessTokenInfo to hold a token, otherwise InvalidOperationException.
            return await UserSendAsync<Dto>(requestUri, HttpMethod.Get, null, cancellationToken).ConfigureAwait(continueOnCapturedContext:false);
        }
        
        protected async Task<Dto> UserPostDtoAsync<Dto>(string requestUri, HttpContent content, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Requires AccessTokenInfo to hold a token, otherwise InvalidOperationException.
            return await UserSendAsync<Dto>(requestUri, HttpMethod.Post, content, cancellationToken).ConfigureAwait(continueOnCapturedContext:false);
        }
        
        protected static StringContent ConvertObjectToJsonContent<T>(T obj)
        {
            // UTF-8 JSON content whose length is known up front, so SendAsync can set a numeric
            // Content-Length.
            return new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, @"application/json");
        }
        
        protected async Task<HttpListenerContext> OpenWebBrowserAndListenAsync(
            string openUrl,
            string listenUrlPrefix,
            string callbackResponseMessageToBrowser,
            CancellationToken cancellationToken)
        {
            // Delegates to NetworkUtils, passing this client's Logger.
            var context = await NetworkUtils.OpenWebBrowserAndListenAsync(
                openUrl,
                listenUrlPrefix,
                callbackResponseMessageToBrowser,
                Logger,
                cancellationToken);
            
            return context;
        }
    }
}
