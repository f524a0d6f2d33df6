/*
 * Sends requests synchronously through a single HttpClient owned by each handler instance.
 * Blocking on the task means failures arrive wrapped in an AggregateException.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System;
    using System.Net.Http;

    public class HttpHandler : IHttpHandler
    {
        private readonly HttpClient _httpClient;

        /// <summary>
        /// The default timeout is 100 seconds.
        /// </summary>
        public HttpHandler()
            : this(100)
        {
        }

        public HttpHandler(int timeoutInSeconds)
        {
            // UseDefaultCredentials makes requests authenticate as the current process user.
            var httpClientHandler = new HttpClientHandler { UseDefaultCredentials = true };
            this._httpClient = new HttpClient(httpClientHandler)
            {
                Timeout = TimeSpan.FromSeconds(timeoutInSeconds)
            };
        }

        public HttpResponseMessage Send(HttpRequestMessage message)
        {
            // Result blocks the calling thread until the response arrives or the timeout expires.
            return this._httpClient.SendAsync(message).Result;
        }
    }
}
