/*
 * Wraps a non-null connection to a database that already exists, so it can be used wherever an
 * IDatabase is expected.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    public class ExistingDatabase : IDatabase
    {
        public DatabaseConnection DatabaseConnection { get; }

        public ExistingDatabase(DatabaseConnection databaseConnection)
        {
            Guard.ArgumentNotNull(databaseConnection, nameof(databaseConnection));
            DatabaseConnection = databaseConnection;
        }
        /// <summary>
        /// Disposing does nothing, so the underlying database is left in place.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
