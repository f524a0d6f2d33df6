/*
 * Exception raised by the API client, carrying an ErrorType that classifies the failure. The
 * shorter constructors pass null for the message and inner exception to the full constructor,
 * which sets Error.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System;

    public class ApiClientException : Exception
    {
        public ApiClientException(ErrorType error) : this(error, null, null)
        {
        }

        public ApiClientException(ErrorType error, string message) : this(error, message, null)
        {
        }

        public ApiClientException(ErrorType error, string message, Exception innerException)
            : base(message, innerException)
        {
            Error = error;
        }

        /// <summary>
        /// Error is set only at construction and never changes afterwards.
        /// </summary>
        public ErrorType Error { get; private set; }

        public enum ErrorType
        {
            BadClientRequest,
            InternalServerError,
            DlmDashboardUnavailable,
            ServiceTemporarilyUnavailable,
            SchemaTooLarge,
            Unexpected,
            UriNotFoundOnServer,
            UnsupportedRequestVersion,
            RequestTimeout
        }
    }
}
