/*
 * Represents one database as a schema source and holds only a sanitized connection string. The
 * server, database and credential are derived again from that string on each property access. Both
 * constructors normalize their input through ConnectionStringHelper, so an unparsable string
 * raises ArgumentException, which TryGetConnection turns into a false result. ConnectionString
 * returns the string in a GuardedString whose masked form hides the password, and Accept hands the
 * instance to the visitor's database branch.
 */
using System;
using System.Data.SqlClient;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Security;
using ZalriLio.DLMAutomation.Shared.Sql;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    [Serializable]
    public sealed class DatabaseConnection : ISchemaSource, IHaveConnectionString
    {
        /// <summary>
        /// The only state; every property reparses it.
        /// </summary>
        private readonly string _connectionString;

        public string ServerInstance
        {
            get { return ConnectionStringHelper.GetDataSource(_connectionString); }
        }

        public string Database
        {
            get { return ConnectionStringHelper.GetInitialCatalog(_connectionString); }
        }

        public SQLCredential SQLServerCredential
        {
            get { return ConnectionStringHelper.GetSQLServerCredential(_connectionString); }
        }

        /// <summary>
        /// Null arguments are rejected, but an empty database passes the guard and is then built as
        /// a server-level string with no catalog.
        /// </summary>
        public DatabaseConnection(string serverInstance, string database, SQLCredential sqlServerCredential = null)
        {
            Guard.ArgumentNotNull(serverInstance, "serverInstance");
            Guard.ArgumentNotNull(database, "database");
            
            _connectionString = ConnectionStringHelper.Build(serverInstance, database, sqlServerCredential);
        }

        public DatabaseConnection(string connectionString)
        {
            Guard.ArgumentNotNull(connectionString, "connectionString");

            _connectionString = ConnectionStringHelper.SanitizeDatabaseConnectionString(connectionString);
        }

        /// <summary>
        /// Returns false instead of throwing only for ArgumentException, such as the one Sanitize
        /// raises for an unparsable string.
        /// </summary>
        public static bool TryGetConnection(string connectionString, out DatabaseConnection connection)
        {
            try
            {
                connection = new DatabaseConnection(connectionString);
                return true;
            }
            catch (ArgumentException)
            {
                connection = null;
                return false;
            }
        }

        public GuardedString ConnectionString
        {
            get
            {
                // With no SQL credential there is no password to hide, so the masked and unmasked
                // values are the same string.
                if(SQLServerCredential == null)
                    return new GuardedString(_connectionString);

                // Only the password is replaced in the masked copy; the unmasked value still holds
                // the real one.
                var maskedBuilder = new SqlConnectionStringBuilder(_connectionString) {Password = "********"};
                return new GuardedString(_connectionString, maskedBuilder.ToString());

            }
        }

        /// <summary>
        /// Explicit implementation, reached through the interface, as SchemaSourceVisitor.Visit
        /// does.
        /// </summary>
        T ISchemaSource.Accept<T>(SchemaSourceVisitor<T> visitor)
        {
            Guard.ArgumentNotNull(visitor, "visitor");
            return visitor.VisitDatabaseConnection(this);
        }

        public SchemaSourceDescription Description
        {
            get { return SchemaSourceDescription.ForDatabase(ServerInstance, Database); }
        }

        public override string ToString()
        {
            return Description.ToString();
        }
    }
}
