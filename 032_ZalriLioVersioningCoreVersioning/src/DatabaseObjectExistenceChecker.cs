/*
 * Answers whether a named table or view exists in a SQL Server database by counting the
 * sys.objects rows that match the object's id and type code. Both public checks go through one
 * query builder. That builder first confirms the database exists, so a missing database yields
 * false without running the query.
 */
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.SqlExecution;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal sealed class DatabaseObjectExistenceChecker : IDatabaseObjectExistenceChecker
    {
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly ISqlExecutor _sqlExecutor;

        public DatabaseObjectExistenceChecker(IDatabaseExistenceChecker databaseExistenceChecker,
            ISqlExecutor sqlExecutor)
        {
            _databaseExistenceChecker = databaseExistenceChecker;
            _sqlExecutor = sqlExecutor;
        }

        public bool DoesTableExist(DatabaseConnectionInfo connProperties,
            string schemaName, string tableName)
        {
            return DoesObjectExist(connProperties, schemaName, tableName, "U");
        }

        public bool DoesViewExist(DatabaseConnectionInfo connProperties,
            string schemaName, string tableName)
        {
            return DoesObjectExist(connProperties, schemaName, tableName, "V");
        }

        /// <summary>
        /// Escaping is layered because the schema and name are bracket-quoted inside an N'' literal
        /// passed to OBJECT_ID. OBJECT_ID returns NULL for an unknown name, so the count is then 0.
        /// </summary>
        private bool DoesObjectExist(DatabaseConnectionInfo connProperties,
            string schemaName, string tableName, string type)
        {
            if (!_databaseExistenceChecker.DatabaseExists(connProperties))
                return false;

            var objectExistsSql = $"SELECT COUNT(*) FROM sys.objects "
                + $"WHERE [object_id] = OBJECT_ID(N'[{SqlEscaping.IdentifierInLiteral(schemaName)}].[{SqlEscaping.IdentifierInLiteral(tableName)}]') "
                + $"AND [type]='{SqlEscaping.Literal(type)}'";

            // Any nonzero count means the object was found; object ids are unique, so a match
            // counts 1.
            return _sqlExecutor.ExecuteScalarReturnInt32("DoesObjectExist",
                objectExistsSql, connProperties.ConnectionString) != 0;
        }
    }
}
