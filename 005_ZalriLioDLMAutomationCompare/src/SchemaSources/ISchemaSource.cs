/*
 * Schema source with a description, dispatching to a visitor that returns T.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    public interface ISchemaSource
    {
        T Accept<T> (SchemaSourceVisitor<T> visitor);

        SchemaSourceDescription Description { get; }
    }
}
