/*
 * Builds a POST request whose body is the zipped scripts stream. The metadata travels as
 * parameters of a form-data Content-Disposition header on that body, not inside it. CreateRequest
 * creates the bare request first, then attaches the content and an Api-Version header.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Net.Http.Headers;

    public class MessageCreator : IMessageCreator
    {
        public HttpRequestMessage CreateRequest(Uri dashboardUri, Guid schemaId, string clientApplicationName, IDictionary<string, string> additionalSchemaInformation, Stream zippedScriptsFolderStream)
        {
            var request = CreateBasicRequestMessage(dashboardUri);
            AddContentToRequest(request, zippedScriptsFolderStream, schemaId, clientApplicationName, additionalSchemaInformation);

            return request;
        }

        private HttpRequestMessage CreateBasicRequestMessage(Uri dashboardUri)
        {
            // The relative path is resolved against the base address. A base path /dash/ gives
            // /dash/api/schemadeclaration, but /dash without a trailing slash gives
            // /api/schemadeclaration.
            return new HttpRequestMessage
            {
                RequestUri = new Uri(dashboardUri, "api/schemadeclaration"),
                Method = new HttpMethod("POST")
            };
        }

        private void AddContentToRequest(HttpRequestMessage request, Stream scriptsFolderZipContent, Guid schemaId, string clientApplicationName, IDictionary<string, string> additionalSchemaInformation)
        {
            // Stream is used for the parameter rather than a byte array to enable using a temporary filesystem file
            var streamContent = new StreamContent(scriptsFolderZipContent);
            streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            streamContent.Headers.ContentDisposition = CreateContentDispositionHeader(schemaId, clientApplicationName, additionalSchemaInformation);

            // StreamContent reads the stream from its current position when the request is sent,
            // so the caller's stream must stay open and unread until then.
            request.Content = streamContent;
            // The version header is fixed and goes on every request.
            request.Headers.Add("Api-Version", "1.0.0");
        }

        private static ContentDispositionHeaderValue CreateContentDispositionHeader(Guid schemaId, string clientApplicationName, IDictionary<string, string> additionalSchemaInformation)
        {
            var contentDispositionHeader = new ContentDispositionHeaderValue("form-data");
            // AddParameter escapes each value with Uri.EscapeDataString, so the receiving side
            // must unescape it.
            contentDispositionHeader.AddParameter("schemaId", schemaId.ToString());
            contentDispositionHeader.AddParameter("clientApplicationName", clientApplicationName);

            AddAdditionalSchemaInformationToRequest(contentDispositionHeader, additionalSchemaInformation);

            return contentDispositionHeader;
        }

        private static void AddAdditionalSchemaInformationToRequest(ContentDispositionHeaderValue contentDispositionHeader,
            IDictionary<string, string> additionalSchemaInformation)
        {
            // Keys are added as parameter names without escaping. A key named schemaId or
            // clientApplicationName adds a second parameter with the same name.
            foreach (var pair in additionalSchemaInformation)
            {
                contentDispositionHeader.AddParameter(pair.Key, pair.Value);
            }
        }
    }
}
