/*
 * Supplies connections to a LocalDB instance with a fixed name, creating and starting that
 * instance on demand. Both public methods go through the same private lookup. That lookup first
 * checks that LocalDB is installed, then turns any LocalDB API failure into a terminating error.
 * The instance's named pipe serves as the server address. One method adds a database name from the
 * name provider, and the other returns just the server connection.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using System.Data.SqlLocalDb;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal class LocalDbConnector : ILocalDbConnector
    {
        private const string ZalriLioTempLocalDbInstanceName = "ZalriLioTemp";

        private readonly IDatabaseNameProvider _databaseNameProvider;
        private readonly ISqlLocalDbApi _localDbApi;
        private readonly ISqlLocalDbProvider _localDbProvider;

        public LocalDbConnector(ISqlLocalDbProvider localDbProvider, ISqlLocalDbApi localDbApi, IDatabaseNameProvider databaseNameProvider)
        {
            Guard.ArgumentNotNull(localDbProvider, nameof(localDbProvider));
            Guard.ArgumentNotNull(localDbApi, nameof(localDbApi));
            Guard.ArgumentNotNull(databaseNameProvider, nameof(databaseNameProvider));

            _localDbProvider = localDbProvider;
            _localDbApi = localDbApi;
            _databaseNameProvider = databaseNameProvider;

        }

        public DatabaseConnection GetTempLocalDbConnection()
        {
            var serverConnection = new DatabaseServerConnection(GetLocalDbInstance().NamedPipe);
            // Only the connection describing the database is built here; no database is created.
            string databaseName = _databaseNameProvider.GetName();

            return new DatabaseConnection(serverConnection.ServerInstance, databaseName, serverConnection.SQLServerCredential);
        }

        public DatabaseServerConnection GetLocalDbServerConnection()
        {
            return new DatabaseServerConnection(GetLocalDbInstance().NamedPipe);
        }

        private ISqlLocalDbInstance GetLocalDbInstance()
        {
            if (!_localDbApi.IsLocalDBInstalled())
            {
                throw TerminatingException.New(CoreErrors.LocalDbNotInstalled);
            }
            try
            {
                // Start is called on every lookup, whether the instance was just created or
                // already existed.
                ISqlLocalDbInstance tempLocalDbInstance = _localDbProvider.GetOrCreateInstance(ZalriLioTempLocalDbInstanceName);
                tempLocalDbInstance.Start();
                return tempLocalDbInstance;
            }
            catch (SqlLocalDbException exception)
            {
                // The LocalDB error message is passed on as an argument to the terminating error.
                throw TerminatingException.New(CoreErrors.LocalDbCorrupt, exception, null, exception.Message);
            }
        }
    }
}
