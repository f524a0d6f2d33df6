/*
 * Sends a schema declaration to a dashboard over HTTP and turns every failure into an
 * ApiClientException. SchemaDeclaration checks its arguments first. It then asks the injected
 * message creator to build the request, passes that request to the injected HTTP handler, and
 * finally maps the response status code to an error or a normal return. Transport failures that
 * arrive wrapped in an AggregateException, as they do when blocking on a task's Result, are
 * classified by their base exception. Any other exception raised while building or sending becomes
 * an Unexpected error.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class ApiClient : IApiClient
    {
        private readonly IMessageCreator _messageCreator;

        private readonly IHttpHandler _httpHandler;

        /// <summary>
        /// Neither collaborator is null-checked here, so a null one fails only on the first call,
        /// inside the try, and surfaces as an Unexpected ApiClientException.
        /// </summary>
        public ApiClient(IHttpHandler httpHandler, IMessageCreator messageCreator)
        {
            _httpHandler = httpHandler;
            _messageCreator = messageCreator;
        }

        public void SchemaDeclaration(
            Guid schemaId,
            string clientApplicationName,
            Stream zippedScriptsFolderStream,
            AdditionalSchemaInformation additionalSchemaInformation,
            Uri dashboardUri)
        {
            // Validation runs outside the try, so argument exceptions reach the caller as they are
            // instead of being wrapped as Unexpected.
            CheckParameters(schemaId, clientApplicationName, zippedScriptsFolderStream, additionalSchemaInformation, dashboardUri);

            HttpResponseMessage result;

            try
            {
                var request = this._messageCreator.CreateRequest(dashboardUri, schemaId, clientApplicationName, additionalSchemaInformation.ToDictionary(), zippedScriptsFolderStream);
                result = this._httpHandler.Send(request);
            }
            catch (AggregateException ex)
            {
                // This catch sits before the general one so that wrapped transport errors get a
                // specific ErrorType instead of Unexpected.
                throw CreateApiClientException(ex, dashboardUri);
            }
            catch (Exception e)
            {
                // Catches any other failure, including one thrown while the request is built. It
                // keeps the original exception as the inner exception.
                throw new ApiClientException(
                    ApiClientException.ErrorType.Unexpected,
                    "Unexpected error in ApiClient",
                    e);
            }

            // The status is checked outside the try, so the ApiClientExceptions thrown there are
            // not caught again and rewrapped as Unexpected.
            CheckResult(result);
        }

        [ExcludeFromCodeCoverage]
        private static Exception CreateApiClientException(AggregateException aggregateException, Uri dashboardUri)
        {
            // GetBaseException unwraps nested AggregateExceptions to the root cause, so an
            // HttpRequestException wrapped two levels deep is still recognised.
            var exception = aggregateException.GetBaseException();

            var httpRequestException = exception as HttpRequestException;
            if (httpRequestException != null)
            {
                return new ApiClientException(ApiClientException.ErrorType.DlmDashboardUnavailable, "Could not reach host", httpRequestException);
            }

            // HttpClient reports an elapsed Timeout as a TaskCanceledException, which is why this
            // case maps to RequestTimeout.
            var taskCanceledException = exception as TaskCanceledException;
            if (taskCanceledException != null)
            {
                return new ApiClientException(ApiClientException.ErrorType.RequestTimeout,
                    $"The HTTP request to {dashboardUri} has timed out.", taskCanceledException);
            }

            return new ApiClientException(ApiClientException.ErrorType.Unexpected, $"Unexpected error: {exception.Message}", exception);
        }

        private static void CheckParameters(
            Guid schemaId,
            string clientApplicationName,
            Stream zippedScriptsFolderStream,
            AdditionalSchemaInformation additionalSchemaInformation,
            Uri dashboardUri)
        {
            // Only null is rejected for the string and object arguments. An empty
            // clientApplicationName passes and is sent as is.
            if (schemaId == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("schemaId", "schemaId cannot be empty");
            }

            if (clientApplicationName == null)
            {
                throw new ArgumentNullException("clientApplicationName");
            }

            if (zippedScriptsFolderStream == null)
            {
                throw new ArgumentNullException("zippedScriptsFolderStream");
            }

            if (additionalSchemaInformation == null)
            {
                throw new ArgumentNullException("additionalSchemaInformation");
            }

            if (dashboardUri == null)
            {
                throw new ArgumentNullException("dashboardUri");
            }
        }

        /// <summary>
        /// Each listed status maps to its own ErrorType, with the reason phrase as the message.
        /// NotImplemented is the exception, since it carries no message.
        /// </summary>
        private static void CheckResult(HttpResponseMessage result)
        {
            var statusCode = result.StatusCode;
            var reasonPhrase = result.ReasonPhrase;
            switch (statusCode)
            {
                case HttpStatusCode.BadRequest:
                    throw new ApiClientException(ApiClientException.ErrorType.BadClientRequest, reasonPhrase);
                case HttpStatusCode.InternalServerError:
                    throw new ApiClientException(ApiClientException.ErrorType.InternalServerError, reasonPhrase);
                case HttpStatusCode.NotFound:
                    throw new ApiClientException(ApiClientException.ErrorType.UriNotFoundOnServer, reasonPhrase);
                case HttpStatusCode.RequestEntityTooLarge:
                    throw new ApiClientException(ApiClientException.ErrorType.SchemaTooLarge, reasonPhrase);
                case HttpStatusCode.ServiceUnavailable:
                    throw new ApiClientException(ApiClientException.ErrorType.ServiceTemporarilyUnavailable, reasonPhrase);
                case HttpStatusCode.NotImplemented:
                    throw new ApiClientException(ApiClientException.ErrorType.UnsupportedRequestVersion);

                default:
                    // For example, 302 or 403 (both at or above 300) and 100 Continue throw an
                    // ApiClientUnexpectedErrorException with the raw status. Every 2xx status and
                    // the 1xx codes other than 100 fall through, and the call returns normally.
                    if (statusCode >= HttpStatusCode.MultipleChoices || statusCode == HttpStatusCode.Continue)
                    {
                        throw new ApiClientUnexpectedErrorException(statusCode, reasonPhrase);
                    }
                    break;
            }
        }
    }
}
