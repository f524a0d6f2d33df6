/*
 * Contract that takes a schema source and returns a string from ZalriLioInfoXmlExists.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.ZalriLioDbInfo
{
    public interface IZalriLioDatabaseInfoLocator
    {
        string ZalriLioInfoXmlExists (ISchemaSource schemaSource);
    }
}
