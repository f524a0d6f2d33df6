/*
 * Kinds of schema source: database, scripts folder, package file, package.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    public enum SchemaSourceType
    {
        Database,
        ScriptsFolder,
        PackageFile,
        Package
    }
}
