/*
 * Contract to get a database from creation parameters alone, with no project argument.
 */
using ZalriLio.DLMAutomation.Compare.SchemaValidation;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    internal interface IZalrilioDatabaseProjectDatabaseProvider
    {
        IDatabase GetDatabase (CreateDatabaseParameters createDatabaseParameters);
    }
}
