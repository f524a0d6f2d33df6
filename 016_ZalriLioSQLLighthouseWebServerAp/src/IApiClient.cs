/*
 * Contract for declaring a schema, with its zipped scripts and extra metadata, to the dashboard at
 * the given address.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System;
    using System.IO;

    public interface IApiClient
    {
        void SchemaDeclaration(
            Guid schemaId,
            string clientApplicationName,
            Stream zippedScriptsFolderStream,
            AdditionalSchemaInformation additionalSchemaInformation,
            Uri dashboardUri);
    }
}
