/*
 * Contract that builds schema documentation from a docs directory path.
 */
namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    public interface ISchemaDocumentationFactory
    {
        SchemaDocumentation Create (string dbDocsDirectory);
    }
}
