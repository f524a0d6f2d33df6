/*
 * Declares the server queries that are run for an IProject. They return whether the server is
 * Azure, dictionaries of basic properties and of basic and advanced settings, information about a
 * database or a view or table, the server version and the trusted assemblies.
 */
using System.Collections.Generic;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery
{
    public interface ISQLQueryExecutor
    {
        bool IsAzure(IProject project);

        Dictionary<string, string> GetBasicServerProperties(IProject project);

        Dictionary<string, string> GetBasicServerSettings(IProject project);

        Dictionary<string, string> GetAdvancedServerSettings(IProject project);

        DatabaseInfo GetDatabaseInfo(IProject project, string databaseName);

        /// <summary>
        /// Returns the row count as a string, not as a number; the table is identified by database,
        /// table name and owner name.
        /// </summary>
        string GetTableRowCount(IProject project, string databaseName, string tableName, string ownerName);

        TableInfo GetViewTableInformation(IProject project, string databaseName, string fullyQualifiedObjectName);

        SQLServerVersion GetVersion(IProject project);

        IEnumerable<TrustedAssembly> GetTrustedAssemblies(IProject project);
    }
}
