/*
 * Maps a schema source to a readable type label by running a visitor that has one fixed string for
 * each concrete kind.
 */
using System;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;


namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    public static class SchemaSourceExtensions
    {
        public static string GetSchemaSourceTypeName(this ISchemaSource schemaSource)
        {
            var schemaSourceTypeRetriever = new SchemaSourceVisitor<string>
            (
                database => "Database",
                scriptsFolder => "Scripts Folder Object",
                scriptsFolderPath =>  "Scripts Folder",
                packageFilePath =>  "Package",
                (dbPackage, visitor) => dbPackage.AcceptToProxy(visitor)
            );
            // Database packages get no label of their own; they forward the visitor through
            // AcceptToProxy, and the label comes from what that call dispatches to.
            return schemaSourceTypeRetriever.Visit(schemaSource);
        }
    }
}
