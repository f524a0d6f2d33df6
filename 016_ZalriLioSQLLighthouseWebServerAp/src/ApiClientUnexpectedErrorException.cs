/*
 * Used for HTTP statuses that have no dedicated ErrorType. Error is always Unexpected, and the raw
 * status code is kept for callers.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System.Net;

    public class ApiClientUnexpectedErrorException : ApiClientException
    {
        public ApiClientUnexpectedErrorException(HttpStatusCode httpStatusCode, string message = null)
            : base(ErrorType.Unexpected, message)
        {
            HttpStatusCode = httpStatusCode;
        }

        public HttpStatusCode HttpStatusCode { get; private set; }
    }
}
