/*
 * Builds the HTTP request for a schema declaration from the dashboard address, identifiers, extra
 * key-value metadata and the zipped scripts stream.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;

    public interface IMessageCreator
    {
        HttpRequestMessage CreateRequest(Uri dashboardUri, Guid schemaId, string clientApplicationName, IDictionary<string, string> additionalSchemaInformation, Stream zippedScriptsFolderStream);
    }
}
